/*
 * Implements the list element interface for photos with empty members, so SetData, ClearData and
 * UpdateVisuals change nothing.
 */
using System;
using UnityEngine;

public class Display_PhotoDetail : MonoBehaviour, IUIListElement<PhotoData>
{
    public void ClearData()
    {
        
    }

    public void SetData(PhotoData data, Action<PhotoData> onClick = null)
    {
        
    }

    public void UpdateVisuals()
    {
        
    }
}
