using UnityEngine;

/// <summary>
/// A spot in the truck where a won decoration, such as a postcard, is put up. The decoration's
/// model is loaded from Resources/Decorations/&lt;ID&gt;.
/// </summary>
public class DecorationSpawnPoint : MonoBehaviour
{
    private GameObject _SpawnedDecoration;

    /// <summary>
    /// Replaces whatever decoration was shown here. Works while this object is inactive, so the
    /// caller may activate it afterwards.
    /// </summary>
    public void SetDecorationID(string inDecorationID)
    {
        if (_SpawnedDecoration != null)
        {
            Destroy(_SpawnedDecoration);
        }

        GameObject decorationPrefab = Resources.Load("Decorations/" + inDecorationID) as GameObject;
        _SpawnedDecoration = Instantiate(decorationPrefab, transform.position, transform.rotation);
        _SpawnedDecoration.transform.parent = transform;
    }
}
