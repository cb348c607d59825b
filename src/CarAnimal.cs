using UnityEngine;

public class CarAnimal : MonoBehaviour {
    
    [SerializeField] private Material[] _AnimalMats;
    [SerializeField] private int _MatSlot;

    private void Start () {
        int matIndex = Random.Range(0, _AnimalMats.Length);

        // Renderer.sharedMaterials hands back a copy of the array, so the changed array has to be
        // assigned back or the swap has no effect. The shared ones make no material copies.
        Material[] mats = GetComponent<Renderer>().sharedMaterials;
        mats[_MatSlot] = _AnimalMats[matIndex];
        GetComponent<Renderer>().sharedMaterials = mats;
    }
}
