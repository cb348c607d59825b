/*
 * Runs a countdown dial. After StartTimer sets a duration, Update adds frame time each frame and
 * turns the top object through one full turn in proportion to progress. It also switches between
 * looping tick clips as progress passes set bands. At 90% progress it marks the timer Finished,
 * plays the final clip once and invokes OnTimerFinished. StartTimer leaves the elapsed time as it
 * is, while ResetTimer sets it to zero and returns the status to Unstarted.
 */
using UnityEngine;
using DaydreamElements.ObjectManipulation;
using UnityEngine.EventSystems;
using System.Linq;
using System;

public class SpinTimer : MonoBehaviour
{
	public enum Status { Unstarted, Started, Finished}

	[SerializeField]
	private GameObject _TimerTop;

	[SerializeField]
	private AudioSource _TimerBellSFX;
	/// <summary>
	/// Indices 0 to 2 are the looping clips for the early, middle and late progress bands, and
	/// index 3 is the finishing clip, so at least four entries are needed.
	/// </summary>
	[SerializeField]
	private AudioClip[] _TimerSpeedsSFX;
	float _TimeElapsed;

	float _TimerTime;
	Status _CurrentStatus;

	public Status CurrentStatus { get { return _CurrentStatus; } }

	public Action OnTimerFinished;

	public void StartTimer(float inTime)
	{
		_TimerTime = inTime;
		_CurrentStatus = Status.Started;
	}

	public void ResetTimer()
	{
		_TimeElapsed = 0;
		_TimerTime = 0;
		_CurrentStatus = Status.Unstarted;
	}	

	private void Update()
	{
		if (_CurrentStatus == Status.Started)
		{		
			//Timer Bar Rotation
			_TimeElapsed += Time.deltaTime;
			// Progress is capped at 1. For example, a 10 second timer after 4 seconds gives 0.4,
			// which turns the top to 144 degrees.
			float ratio = Mathf.Min(_TimeElapsed / _TimerTime, 1f);
			_TimerTop.transform.localRotation = Quaternion.Euler(new Vector3(0f, ratio * 360f, 0f));

			//Timer Bell SFX
            if (ratio < .3f && _TimerBellSFX.clip != _TimerSpeedsSFX[0])
            {
				_TimerBellSFX.loop = true;
				_TimerBellSFX.clip = _TimerSpeedsSFX[0];
				_TimerBellSFX.Play();
            }
            else if (ratio > .3f && ratio < .7f && _TimerBellSFX.clip != _TimerSpeedsSFX[1])
            {
				_TimerBellSFX.clip = _TimerSpeedsSFX[1];
				_TimerBellSFX.Play();
			}
            else if (ratio > .7f && ratio < 1f && _TimerBellSFX.clip != _TimerSpeedsSFX[2])
            {
				_TimerBellSFX.clip = _TimerSpeedsSFX[2];
				_TimerBellSFX.Play();
			}

			// The timer finishes at 0.9 rather than 1, so the top stops near 324 degrees. The
			// status change stops Update from doing more work, so the callback fires once per run.
			if (ratio >= .9f)
            {
				_CurrentStatus = Status.Finished;
				_TimerBellSFX.clip = _TimerSpeedsSFX[3];
				_TimerBellSFX.loop = false;
				_TimerBellSFX.Play();
				if (OnTimerFinished != null)
				{
					OnTimerFinished();
				}
            }
		}
	}
}
