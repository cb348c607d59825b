/*
 * Plays a random giggle clip on the doll's audio source. It plays once at Start when the doll's
 * parent is named "DollSpawnPoint2", and with a 30% chance whenever GameInstance reports that this
 * object was chosen. It subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class SpoopyDollObject : MonoBehaviour
{
	[SerializeField]
	private AudioClip[] _DollGiggleClips;
	[SerializeField]
	private AudioSource _AudioSource;
	private void Start()
	{
		GameInstance.Instance.HandleChoosableItemSelected += HandleChoosableItemSelected;
		if (transform.parent.name == "DollSpawnPoint2")
		{
			// The integer Random.Range excludes its upper bound, so any clip index can be picked.
			_AudioSource.clip = _DollGiggleClips[Random.Range(0, _DollGiggleClips.Length)];
			_AudioSource.Play();
		}
	}
	public void HandleChoosableItemSelected(ChoosableItem inChoosable)
	{
		if (inChoosable.gameObject == gameObject)
		{
			if (Random.Range(0f, 1f) < 0.3f)
			{
				_AudioSource.clip = _DollGiggleClips[Random.Range(0, _DollGiggleClips.Length)];
				_AudioSource.Play();
			}
		}

	}
	private void OnDestroy()
	{
		GameInstance.Instance.HandleChoosableItemSelected -= HandleChoosableItemSelected;
	}
}
