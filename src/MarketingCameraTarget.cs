/*
 * Empty marker component; MarketingCamera follows the first one it finds when enabled.
 */
using UnityEngine;

public class MarketingCameraTarget : MonoBehaviour
{

}
