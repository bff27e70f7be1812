/*
 * Serializable key-value store of preferences; on reading, BinarySerializer's binder rejects any
 * value type outside its allowed set.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BinaryPlayerPrefs
{
    public Dictionary<string, object> PrefsDictionary = new Dictionary<string, object>();
}
