/*
 * Drives the truck shutter from game session events: pause and end play the close clip, unpause
 * and start play the open clip. On session end it also waits out the close clip, then unloads the
 * environment.
 */
using UnityEngine;
using System.Collections;

public class TruckShutter : MonoBehaviour
{

    [SerializeField] private Animation _Animation;
    [SerializeField] private AnimationClip _OpenClip;
    [SerializeField] private AnimationClip _CloseClip;

    [SerializeField] private AdditiveAsyncLevelLoader _LevelLoader;

    void Start()
    {
        GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;
        GameInstance.Instance.HandleGameSessionStarted += HandleGameSessionStarted;
        GameInstance.Instance.HandleGameSessionPaused += HandleGameSessionPaused;
        GameInstance.Instance.HandleGameSessionUnPaused += HandleGameSessionUnPaused;
    }

    void HandleGameSessionPaused()
    {
        _Animation.clip = _CloseClip;
        _Animation.Play();
    }

    void HandleGameSessionUnPaused()
    {
        _Animation.clip = _OpenClip;
        _Animation.Play();
    }

    void HandleGameSessionStarted(GameSession inGameSession)
    {
        _Animation.clip = _OpenClip;
        _Animation.Play();
    }

    void HandleGameSessionEnded(GameSession inGameSession)
    {
		// start shutter animation that closes wall
		_Animation.clip = _CloseClip;
		// The clip was just set to _CloseClip, so the delay below is the close clip's length.
		_Animation.Play();

		// when animation is about to end, call to unload
		StartCoroutine(OnShutterFinish(_Animation.clip.length));

    }

	IEnumerator OnShutterFinish(float inDelay)
	{
		// Unloading after the wait keeps the environment in place until the shutter has covered
		// it.
		yield return new WaitForSeconds(inDelay);
		_LevelLoader.UnloadEnvironment();
	}


    void Update()
    {
    }

}
