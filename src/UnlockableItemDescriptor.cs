/*
 * Named, described attribute asset that items reference through their attributes list.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Desc_",
menuName = "Scriptable Objects/Unlockables/Item Descriptor"
,order = 1)]

public class UnlockableItemDescriptor :ScriptableObject
{
    public string attributeName;
    [TextArea()]
    public string attributeDesc;


    public string GetAttributeName()
    {
        return attributeName;
    }

    public string GetDescription()
    {
        return attributeDesc;
    }
}
