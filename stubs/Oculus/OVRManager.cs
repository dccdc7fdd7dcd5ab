// Stand-in for the Meta XR SDK's OVRManager, the headset's manager component: there is no headset, and the game only holds a field of it.
using UnityEngine;

public class OVRManager : MonoBehaviour
{
}
