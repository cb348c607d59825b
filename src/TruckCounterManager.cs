/*
 * Swaps the specialty cooking station on the truck counter when an environment loads. Each load
 * runs a coroutine. If a station is out, the coroutine plays its animation in reverse, clears its
 * equipment and hides it, then picks a station for the new environment from owned equipment.
 * _LoadedEnviron and _SpecialtySpawned carry state between loads, so loading the same environment
 * again does nothing.
 */
using UnityEngine;
using System.Collections;

public class TruckCounterManager : MonoBehaviour
{

    [SerializeField] private EquipmentSpawnPoint[] _SpecialtyCookingStations;
    [SerializeField] private MeshFilter _BoxLid;
    [SerializeField] private ParticleSystem _BoxLidVFX;
    [SerializeField] private Mesh[] _SpecialtyBoxLids;
    [SerializeField] private Animation _PlayStationAnimation;
    [SerializeField] private UITabletSetSkin _SetSkinButton;

    private bool _SpecialtySpawned = false;


    private string _LoadedEnviron;
    /// <summary>
    /// Index into _SpecialtyCookingStations; starts at -1 and is only read while _SpecialtySpawned
    /// is true, which is set together with a valid index.
    /// </summary>
    private int _LoadedStation = -1;


    void Start()
    {
        GameInstance.Instance.HandleEnvironmentLoaded += HandleEnvironmentLoaded;
    }

    public void HandleEnvironmentLoaded(string environ)
    {
        StartCoroutine(AnimateStationLoading(environ));
    }

    IEnumerator AnimateStationLoading(string NewEnviron)
    {
        // Loading the environment already shown skips both the retract and the load.
        if (_LoadedEnviron != NewEnviron)
        {
			_LoadedEnviron = NewEnviron;

            if (_SpecialtySpawned == true)
            {
				_BoxLidVFX.gameObject.SetActive(false);

				// play the station retract animation
                _PlayStationAnimation[_PlayStationAnimation.clip.name].time = _PlayStationAnimation.clip.length;
				// Starting at the clip end with speed -1 plays the raise animation backward as a
				// retract.
				_PlayStationAnimation[_PlayStationAnimation.clip.name].speed = -1;
                _PlayStationAnimation.Play();

				// Waits the full clip length so the station has retracted before its equipment is
				// destroyed.
				yield return new WaitForSeconds(_PlayStationAnimation.clip.length);

				_SpecialtyCookingStations[_LoadedStation].DestroyOldEquipment();

				_SpecialtyCookingStations[_LoadedStation].gameObject.SetActive(false);

				yield return new WaitForSeconds(0.5f);
            }

            LoadNewStation();
        }

    }

	/// <summary>
	/// Loads the new station if player owns piece of equipment
	/// </summary>
    private void LoadNewStation()
    {
        // Cleared first so an environment with no owned station leaves nothing marked as spawned.
        _SpecialtySpawned = false;

		// load new station
        switch (_LoadedEnviron)
        {
            case "Baja":
                if (PersistentData.Instance.ReturnItemAvailability("DeepFryer", "DeepFryer00") == (int)ItemIndicator.OWNED)
                {
                    _LoadedStation = 0;
                    // Station and lid indices differ per environment: Baja uses station 0 with lid
                    // 1, MexicoCity station 1 with lid 0, Oaxaca station 2 with lid 2.
                    _BoxLid.mesh = _SpecialtyBoxLids[1];
                    _SpecialtySpawned = true;
                }

                break;
            case "MexicoCity":
                if (PersistentData.Instance.ReturnItemAvailability("Trompo", "Trompo00") == (int)ItemIndicator.OWNED)
                {
                    _LoadedStation = 1;
                    _BoxLid.mesh = _SpecialtyBoxLids[0];
                    _SpecialtySpawned = true;
                }

                break;
            case "Oaxaca":
                if (PersistentData.Instance.ReturnItemAvailability("MoleStation", "MoleStation00") == (int)ItemIndicator.OWNED)
                {
                    _LoadedStation = 2;
                    _BoxLid.mesh = _SpecialtyBoxLids[2];
                    _SpecialtySpawned = true;
                }

                break;
            default:

                break;
        }

        if (_SpecialtySpawned == true) // play station animation
        {
            _SpecialtyCookingStations[_LoadedStation].gameObject.SetActive(true);
            
            _PlayStationAnimation[_PlayStationAnimation.clip.name].time = 0;
			_PlayStationAnimation[_PlayStationAnimation.clip.name].speed = 1;
            _PlayStationAnimation.Play();

			_BoxLidVFX.gameObject.SetActive(true);
        }
        else
        {
            // Without a specialty station the lid falls back to mesh 0.
            _BoxLid.mesh = _SpecialtyBoxLids[0];
        }

    }


}
