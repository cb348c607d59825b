using UnityEngine;

public class CarManager : MonoBehaviour {
    [SerializeField] private CarMovement[] _CarPrefabs;
    [SerializeField] private BezierCurve[] _Paths;
    [SerializeField] private GameObject[] _Drivers;

    private CarMovement[] _SpawnedCars;
    private float timer;
    private float spawnDelay;

    private void Update() {
        timer += Time.deltaTime;

        // spawnDelay starts at zero, so the first car spawns on the first frame; after that every
        // gap is a random 3 to 8 seconds.
        if (timer > spawnDelay) {
            timer = 0;
            spawnDelay = Random.Range(3f, 8f);

            GameObject car = Instantiate(_CarPrefabs[Random.Range(0, _CarPrefabs.Length)].gameObject);
            BezierCurve path = _Paths[Random.Range(0, _Paths.Length)];
            car.transform.position = path.GetPointAt(0);
            // The duration is in seconds, so each car takes 10 to 14 seconds to cover the whole
            // path.
            car.GetComponent<CarMovement>().SetCurve(path, Random.Range(10f, 14f));

            GameObject driver = Instantiate(_Drivers[Random.Range(0, _Drivers.Length)].gameObject);
            // Parenting the driver to the car means it moves with the car and is destroyed along
            // with it.
            driver.transform.parent = car.transform;
            driver.transform.localPosition = Vector3.zero;
        }
    }
}
