/*
 * Converts this asset to a DB_Postcard created with its parameterless constructor, copying nothing
 * from the asset.
 */
using UnityEngine;

public class PostCard : ScriptableObject {
    public DB_Postcard AS_DB_Postcard() 
    { 
        return new DB_Postcard(); }


}
