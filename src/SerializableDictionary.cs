/*
 * A generic dictionary that Unity can serialize; it takes all its behaviour from
 * SerializedDictionary.
 */
using System;
using AYellowpaper.SerializedCollections;

[Serializable]
public class SerializableDictionary<TKey, TValue> : SerializedDictionary<TKey, TValue>
{
}
