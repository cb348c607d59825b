/*
 * Lets Unity save dictionaries by copying entries into parallel key and value lists before
 * serialization and rebuilding the dictionary from them afterward; the two subclasses give
 * concrete string-keyed types, one nesting the other.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StringIntDictionary : SerializableDictionary<string, int> { }

[System.Serializable]
public class AchievementDictionary: SerializableDictionary<string, StringIntDictionary> { }

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<TKey> _Keys = new List<TKey>();
	[SerializeField]
	private List<TValue> _Values = new List<TValue>();

	// save the dictionary to lists
	public void OnBeforeSerialize()
	{
		// Clearing first keeps entries from an earlier save from being duplicated.
		_Keys.Clear();
		_Values.Clear();
		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			_Keys.Add(pair.Key);
			_Values.Add(pair.Value);
		}
	}

	// load dictionary from lists
	public void OnAfterDeserialize()
	{
		this.Clear();

		// Unequal counts mean one side failed to serialize, so pairing by index would be wrong.
		if(_Keys.Count != _Values.Count)
			throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", _Keys.Count, _Values.Count));

		// Add throws if the lists contain a duplicate key.
		for (int i = 0; i < _Keys.Count; i++) 
			this.Add(_Keys[i], _Values[i]);
	}
}
