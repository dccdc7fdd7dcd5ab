// Stand-in for AYellowpaper's SerializedDictionary: a Dictionary the inspector can edit; here the Dictionary itself.
using System;
using System.Collections.Generic;

namespace AYellowpaper.SerializedCollections
{
    [Serializable]
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
