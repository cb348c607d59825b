using UnityEngine;

public class CarAnimal : MonoBehaviour {
    
    [SerializeField] private Material[] _AnimalMats;
    [SerializeField] private int _MatSlot;

    private void Start () {
        int mat = Random.Range(0, _AnimalMats.Length);

        // Renderer.materials hands back a copy, so the changed array has to be assigned back or
        // the swap has no effect.
        Material[] mats = GetComponent<Renderer>().materials;
        mats[_MatSlot] = _AnimalMats[mat];
        GetComponent<Renderer>().materials = mats;
    }
}
