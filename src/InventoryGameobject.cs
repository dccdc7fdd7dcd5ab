/*
 * Tags a GameObject with a string identifier, ObjectReferenceID; no behaviour.
 */
using UnityEngine;

public class InventoryGameobject : MonoBehaviour
{
    public string ObjectReferenceID;
}
