/*
 * A Dictionary that Unity can serialize. Before saving it copies its pairs into two parallel
 * lists, and after loading it rebuilds itself from them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {

    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    // save the dictionary to lists
    public void OnBeforeSerialize() {
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this) {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize() {
        this.Clear();

        // Keys and values are paired by position and cut to the length of the shorter list. A
        // duplicate or null key in the lists makes Add throw.
        for(int i = 0; i < Mathf.Min(keys.Count, values.Count); i++)
            this.Add(keys[i], values[i]);
    }
}
