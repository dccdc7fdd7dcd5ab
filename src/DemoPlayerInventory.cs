/*
 * Keeps a serialized list of photos; SavePhoto appends each one given, with no duplicate check.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoPlayerInventory : MonoBehaviour
{
    public List<PhotoData> photoDatas = new List<PhotoData>();
    public void SavePhoto(PhotoData mPhotoData)
    {
        photoDatas.Add(mPhotoData);
    }
}
