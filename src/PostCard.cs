using UnityEngine;

public class PostCard : ScriptableObject {
    /// <summary>
    /// Returns a new DB_Postcard with default fields; nothing is copied from this asset.
    /// </summary>
    public DB_Postcard AS_DB_Postcard() 
    { 
        DB_Postcard dB_Postcard = new DB_Postcard();


        return dB_Postcard; }


}
