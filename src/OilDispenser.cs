/*
 * An empty component; its Start and Update callbacks contain no code.
 */
using UnityEngine;

public class OilDispenser : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
