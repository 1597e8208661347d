/*
 * Closes SerializableDictionary over TimePeriode keys and bool values as a concrete [Serializable]
 * class that adds no members.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public class SerializableTimePeriodBoolDictionary : SerializableDictionary<TimePeriode, bool>
{
}
