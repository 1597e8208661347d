/*
 * Closes SerializableDictionary over string keys and int values as a concrete [Serializable] class
 * with no members of its own.
 */
using UnityEngine.Events;
using System;

[Serializable]
public class SerializableStringIntDictionary : SerializableDictionary<string, int>
{
}
