/*
 * Registers this GameObject as GameInstance's UICanvas during Awake.
 */
using UnityEngine;

public class MapCanvas : MonoBehaviour
{
	void Awake()
    {
        GameInstance.Instance.UICanvas = gameObject;
	}
}
