/*
 * Turns the spoon with the controller's orientation. After the spoon touches a spice bowl, it
 * pours that spice while held upside down. Touching a bowl shows the matching spice mesh at full
 * size and resets the pour timer. While the spoon is tipped over, it shows its pouring particles,
 * spawns a spice piece at the spawn point at a fixed interval and shrinks the mesh. When the pour
 * time runs out, the spoon is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using DaydreamElements.ObjectManipulation;

public class MoleSpoon : MonoBehaviour {

    [SerializeField]
    private ParticleSystem _PouringSpiceParticleSystem;
    [SerializeField]
    private Transform _SpiceSpawnPoint;

    /// <summary>
    /// Seconds spent pouring the current load, compared against _TimeUntilSpiceEmpty.
    /// </summary>
    private float _TimeOfPouring;

    [System.Serializable]
    private class SpiceInfo
    {
        public MoleSpice MoleSpice
        {
            get
            {
                return _MoleSpice;
            }
        }

        public GameObject Mesh
        {
            get
            {
                return _SpiceMesh;
            }
        }

        public MoleSpice.SpiceType SpiceType
        {
            get
            {
                return _MoleSpice.Spice;
            }
        }

        [SerializeField]
        private GameObject _SpiceMesh;
        [SerializeField]
        private MoleSpice _MoleSpice;

    }

    [Header("Visuals")]
    [SerializeField]
    private List<SpiceInfo> _SpiceMeshes = new List<SpiceInfo>();

    [Header("Pouring")]
    [SerializeField]
    private float _TimeUntilSpiceEmpty = 3;
    [SerializeField]
    private float _TimeBetweenSpiceSpawning = 0.18f;

    private Rigidbody _RigidBody;

    private SpiceInfo _CurrentlyActiveSpiceInfo;

    /// <summary>
    /// The timeSinceLevelLoad value of the last spawned piece, which serves as the clock for the
    /// spawn interval.
    /// </summary>
    private float _TimeOfLastSpiceSpawn;

    void Start () {
        _RigidBody = GetComponent<Rigidbody>();
	}
	
	void Update () 
    {
        _RigidBody.MoveRotation(Normalize(GvrControllerInput.Orientation));

        // A dot product above 0.6 means the spoon's up axis lies within about 53 degrees of
        // straight down.
        if (Vector3.Dot(transform.up, Vector3.down) > 0.6f)
        {
            if (_CurrentlyActiveSpiceInfo != null)
            {
                _TimeOfPouring += Time.deltaTime;

                _PouringSpiceParticleSystem.gameObject.SetActive(true);

                // With 0.18, pieces drop about five times a second, and never more than once per
                // frame.
                if (Time.timeSinceLevelLoad > _TimeOfLastSpiceSpawn + _TimeBetweenSpiceSpawning)
                {
                    Instantiate(_CurrentlyActiveSpiceInfo.MoleSpice, _SpiceSpawnPoint.position, _SpiceSpawnPoint.rotation);
                    _TimeOfLastSpiceSpawn = Time.timeSinceLevelLoad;
                }

                // Scale falls linearly with pour time: after 1.5 of 3 seconds it is 0.5.
                _CurrentlyActiveSpiceInfo.Mesh.transform.localScale = Vector3.one * (1.0f - (_TimeOfPouring / _TimeUntilSpiceEmpty));

                if (_TimeOfPouring >= _TimeUntilSpiceEmpty)
                {
                    _CurrentlyActiveSpiceInfo = null;
                }
            }
        }
        else
        {
            _PouringSpiceParticleSystem.gameObject.SetActive(false);
        }
	}

    private void OnTriggerEnter(Collider inOther)
    {
        MoleSpiceBowl spiceBowl = inOther.GetComponent<MoleSpiceBowl>();

        if (spiceBowl != null)
        {
            // Hides every spice mesh, then shows only the one matching the bowl, full size, and
            // refills the pour time.
            foreach (SpiceInfo mesh in _SpiceMeshes)
            {
                mesh.Mesh.SetActive(false);
                if(spiceBowl.Spice == mesh.SpiceType)
                {
                    mesh.Mesh.SetActive(true);
                    mesh.Mesh.transform.localScale = Vector3.one;
                    _CurrentlyActiveSpiceInfo = mesh;
                    _TimeOfPouring = 0;
                }
            }
        }  
    }
    private Quaternion Normalize(Quaternion q)
    {
        // A quaternion with a zero w is replaced by identity before it is used as a rotation.
        if (q.w == 0)
        {
            q = Quaternion.identity;
        }
        return q;
    }
}
