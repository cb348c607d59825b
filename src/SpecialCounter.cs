using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counter whose specials display rises when the Special zone is entered and lowers when it is
/// left.
/// </summary>
public class SpecialCounter : MonoBehaviour, ITruckCounter {

    [SerializeField]
    private Transform _CooktopTransform;
    [SerializeField]
    private Transform _ServingPlateTransform;

    [SerializeField]
    private Transform _StartSpecialTransform;
    [SerializeField]
    private Transform _EndSpecialTransform;

    [SerializeField]
    private GameObject _SpecialGameObject;
    
    /// <summary>
    /// Shared by both coroutines; a move started while the other runs stops it and resets this to
    /// zero, so only one move runs at a time.
    /// </summary>
    private float _MoveTime;
    private Coroutine _MoveRoutine;
    [SerializeField]
    private float _TimeOfSpecialMove = 1.5f;

    // Use this for initialization
    void Start () {
        GameInstance.Instance.HandleGameplayZoneChanged += HandleGameplayZoneChanged;
    }

    void OnDestroy()
    {
        GameInstance.Instance.HandleGameplayZoneChanged -= HandleGameplayZoneChanged;
    }

    void HandleGameplayZoneChanged(GameplayZone inPreviousZone, GameplayZone inNewZone)
    {
        if(_MoveRoutine != null && (inPreviousZone == GameplayZone.Special || inNewZone == GameplayZone.Special))
        {
            StopCoroutine(_MoveRoutine);
            _MoveTime = 0.0f;
        }

        // Leaving Special takes priority; a change from Special to Special lowers the display.
        if(inPreviousZone == GameplayZone.Special)
        {
            _MoveRoutine = StartCoroutine(LowerSpecialObject());
        }
        else if(inNewZone == GameplayZone.Special)
        {
            _MoveRoutine = StartCoroutine(RaiseSpecialObject());
        }
    }

	IEnumerator LowerSpecialObject()
    {
        while (_MoveTime < _TimeOfSpecialMove)
        {
            // With the default 1.5 s, 0.75 s elapsed gives t = 0.5, halfway. The time is advanced
            // first, so the last frame reaches t = 1 and the end point.
            _MoveTime += Time.deltaTime;
            float t = Mathf.Min(1.0f, _MoveTime / _TimeOfSpecialMove);
            _SpecialGameObject.transform.position = Vector3.Lerp(_EndSpecialTransform.position, _StartSpecialTransform.position, t);
            yield return null;
        }
        _SpecialGameObject.SetActive(false);
        _MoveTime = 0.0f;
    }
	IEnumerator RaiseSpecialObject()
    {
        _SpecialGameObject.SetActive(true);
        while (_MoveTime < _TimeOfSpecialMove)
        {
            _MoveTime += Time.deltaTime;
            float t = Mathf.Min(1.0f, _MoveTime / _TimeOfSpecialMove);
            _SpecialGameObject.transform.position = Vector3.Lerp(_StartSpecialTransform.position, _EndSpecialTransform.position, t);
            yield return null;
        }
        _MoveTime = 0.0f;
    }

    public Transform GetCooktopTransform()
    {
        return _CooktopTransform;
    }
    public Transform GetServingPlateTransform()
    {
        return _ServingPlateTransform;
    }
}
