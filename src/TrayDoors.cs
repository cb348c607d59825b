/*
 * Opens the tray doors when an order completes. It closes them by playing the same clip backward
 * after the clip length plus _DoorCloseDelay.
 */
using UnityEngine;
using System.Collections;

public class TrayDoors : MonoBehaviour {
    [SerializeField]
    private Animation _DoorOpenAnimation;
    [SerializeField]
    private float _DoorCloseDelay = 2.0f;

    void Start () {
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;

	}
    private void HandleOrderComplete(Order inOrder) {
        _DoorOpenAnimation [_DoorOpenAnimation.clip.name].speed = 1;
        _DoorOpenAnimation.Play();

        StartCoroutine(CloseDoors());
    }

    private IEnumerator CloseDoors() {
        // Example: a 1 s clip with the default 2 s delay closes the doors 3 s after they start
        // opening.
        yield return new WaitForSeconds(_DoorOpenAnimation.clip.length + _DoorCloseDelay);
        _DoorOpenAnimation[_DoorOpenAnimation.clip.name].speed = -1.0f;
        _DoorOpenAnimation[_DoorOpenAnimation.clip.name].time = _DoorOpenAnimation.clip.length;
        _DoorOpenAnimation.Play();

    }

    private void OnDestroy() {
        GameInstance.Instance.HandleOrderComplete -= HandleOrderComplete;

    }
}
