/*
 * Fills a container with one element per data item and reuses element objects instead of
 * destroying them. Awake takes the container's first child as a hidden template. PopulateList then
 * binds items to active elements in order, takes any extra elements from a pool or instantiates
 * the prefab, and clears, hides and pools elements left over from a longer earlier list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIList : MonoBehaviour
{
    [SerializeField] Transform contentParent;
    GameObject _cachedPrefab;

    private void Awake()
    {
        if (contentParent == null)
        {
            contentParent = transform;
        }

        if (contentParent.childCount > 0)
        {
            // The template stays in the hierarchy but hidden, and the overload without a prefab
            // clones it.
            _cachedPrefab = contentParent.GetChild(0).gameObject;
            _cachedPrefab.SetActive(false);
        }
    }

    public void PopulateList<T, TComponent>(List<T> data, GameObject prefab, Action<T> onClick = null)
        where TComponent : MonoBehaviour, IUIListElement<T>
    {
        PopulateInternal<T, TComponent>(data, prefab, onClick);
    }

    public void PopulateList<T, TComponent>(List<T> data, Action<T> onClick = null)
        where TComponent : MonoBehaviour, IUIListElement<T>
    {
        if (_cachedPrefab == null)
        {
            Debug.LogError($"[UIList] No prefab reference was provided and no child template was found under {contentParent.name}.");
            return;
        }

        PopulateInternal<T, TComponent>(data, _cachedPrefab, onClick);
    }

    public List<GameObject> activeInstances = new List<GameObject>();
    public Queue<GameObject> pooled = new Queue<GameObject>();
    
    private void PopulateInternal<T, TComponent>(List<T> data, GameObject prefab, Action<T> onClick)
        where TComponent : MonoBehaviour, IUIListElement<T>
    {
        // Loops over the larger of the two counts so each item gets an element and each surplus
        // element is released; for example, 3 items with 5 active elements runs 5 times and pools
        // elements 3 and 4.
        int total = Mathf.Max(data.Count, activeInstances.Count);


        for (int i = 0; i < total; i++)
        {
            if (i < data.Count)
            {
                if (i >= activeInstances.Count)
                {
                    GameObject pooledInstance = pooled.Count > 0 ? pooled.Dequeue() : Instantiate(prefab, contentParent);
                    // Pooled elements were hidden when released, and a copy of the inactive
                    // template is inactive too, so each one must be activated.
                    pooledInstance.SetActive(true);
                    activeInstances.Add(pooledInstance);
                }

                GameObject instance = activeInstances[i];
                TComponent listElement = instance.GetComponent<TComponent>();
                // onClick may be null and is passed to the element as given.
                listElement.SetData(data[i], onClick);
            }
            else
            {
                GameObject instance = activeInstances[i];
                TComponent listElement = instance.GetComponent<TComponent>();
                listElement.ClearData();
                instance.SetActive(false);
                pooled.Enqueue(instance);
            }
        }

        // The released elements were queued in the loop, so trimming them here keeps
        // activeInstances matched to data; for example, 5 active elements and 3 items removes 2
        // starting at index 3.
        if (activeInstances.Count > data.Count)
        {
            activeInstances.RemoveRange(data.Count, activeInstances.Count - data.Count);
        }
    }
}
