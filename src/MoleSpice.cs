/*
 * Holds the serialized spice type of a spice piece and exposes it read-only through Spice.
 */
using UnityEngine;

public class MoleSpice : MonoBehaviour
{
    public enum SpiceType
    {
        ChilePowder,
        Chocolate
    }

    public SpiceType Spice
    {
        get
        {
            return _Spice;
        }
    }

    [SerializeField]
    private SpiceType _Spice;
}
