/*
 * Holds only a serialized list reference and has no behaviour of its own.
 */
using UnityEngine;

public class Menu_PlayerProfileDisplay : MonoBehaviour
{
    [SerializeField]
    private UIList DisplayList;

}
