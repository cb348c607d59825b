/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class DrinkItem : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
