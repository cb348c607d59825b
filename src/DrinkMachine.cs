/*
 * Pours drink into the cup it holds while its handle is tilted past a threshold or its button
 * reports filling, and tints the stream with the flavour last chosen. It holds one cup at a time:
 * Start takes the cup the spawn point has already made, the cup's first pickup clears it, and a
 * new cup is spawned after _CupRespawnTimer seconds. Flavour choices and changes in whether a cup
 * is present are broadcast through two events.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class DrinkMachine : MonoBehaviour
{
    [SerializeField] private ParticleSystem _DrinkParticle;
    private DrinkCup _DrinkCup;

    [SerializeField] private EquipmentSpawnPoint _DrinkCupSpawnPoint;

    [Header("SFX")]
    [SerializeField] private AudioSource _DrinkButtonSFX;
    [SerializeField] private AudioSource _MachineHandleSFX;
    [SerializeField] private AudioSource _SodaPourLoopSFX;
    [SerializeField] private AudioSource _SodaPourStopSFX;

    [Header("Handle")]
    [SerializeField] private GameObject _DrinkHandle;
    [SerializeField] private DrinkMachineButton _DrinkButton;

    /// <summary>
    /// Handle pitch, in degrees of local x rotation, above which the machine pours.
    /// </summary>
    [SerializeField] private float _DrinkPourThreshold = 35f;
    /// <summary>
    /// Fill added per second; it also sets how long one button press pours.
    /// </summary>
    [SerializeField] private float _FillPerSecond = .25f;
    [SerializeField] private float _CupRespawnTimer = 2f;
    private string _CurrentDrinkType;
    private Color _CurrentDrinkColor = Color.white;

    public Action<string, Color> OnFlavorSelected;
    public Action OnDrinkOccupiedStatusChanged;

    public DrinkCup DrinkCup
    {
        get { return _DrinkCup; }
    }

    public bool HasDrinkCup
    {
        get
        {
            return _DrinkCup != null;
        }
    }

    private bool _IsPouring;

    public bool IsPouring
    {
        get { return _IsPouring; }
    }

    public void SpawnCup()
    {
        _DrinkCupSpawnPoint.SpawnItem();
        // The cup is wired to this machine and unparented from the spawn point, the same steps
        // Start takes for the first cup.
        _DrinkCup = _DrinkCupSpawnPoint.SpawnedEquipment.GetComponent<DrinkCup>();
        _DrinkCup.CurrentDrinkMachine = this;

        _DrinkCup.OnCupPickedUp += OnCupPickedUp;
        _DrinkCup.transform.parent = null;

        if (OnDrinkOccupiedStatusChanged != null)
        {
            OnDrinkOccupiedStatusChanged();
        }
    }

    IEnumerator SpawnCupDelayed(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        SpawnCup();
    }

    private void OnCupPickedUp()
    {
        _DrinkCup = null;

        // A respawn delay of 0 or less leaves the machine empty after its cup is taken.
        if (_CupRespawnTimer > 0f)
        {
            StartCoroutine(SpawnCupDelayed(_CupRespawnTimer));
        }

        if (OnDrinkOccupiedStatusChanged != null)
        {
            OnDrinkOccupiedStatusChanged();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Expects the spawn point to have spawned its cup already; SpawnedEquipment is read
        // without a check.
        _DrinkCup = _DrinkCupSpawnPoint.SpawnedEquipment.GetComponent<DrinkCup>();
        _DrinkCup.CurrentDrinkMachine = this;

        _DrinkCup.OnCupPickedUp += OnCupPickedUp;
        _DrinkCup.transform.parent = null;

        _DrinkParticle.Stop(true);

        if (_DrinkButton != null)
        {
            // Tells the button how long one press should pour at this rate.
            _DrinkButton.DrinkMachineSpeed(_FillPerSecond);
        }
    }

    public void HandleFlavorSelected(string inDrinkType)
    {
        _CurrentDrinkType = inDrinkType;

        // The type must match the ItemID of a drink in ItemData to get a colour.
        Drink drink = ItemData.Instance.Drinks.Find(d => d.ItemID == _CurrentDrinkType);
        _CurrentDrinkColor = drink.UnityColor;

        var mainModule = _DrinkParticle.main;
        mainModule.startColor = _CurrentDrinkColor;

        if (OnFlavorSelected != null)
        {
            OnFlavorSelected(inDrinkType, _CurrentDrinkColor);
        }
        _DrinkButtonSFX.Play();
    }

    private void OnDestroy()
    {
        if (_DrinkCup != null)
        {
            Destroy(_DrinkCup.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if ((_DrinkHandle != null && _DrinkHandle.transform.localEulerAngles.x > _DrinkPourThreshold) ||
            (_DrinkButton != null && _DrinkButton.ReturnCurrentlyFilling() == true))
        {
            // The stream and sounds start only on the first pouring frame.
            if (_IsPouring == false)
            {
                _DrinkParticle.Play(true);
                _SodaPourLoopSFX.Play();
                _IsPouring = true;
                _MachineHandleSFX.Play();
            }
            if (HasDrinkCup)
            {
                // The stream runs with no cup in place, but fill is added only when one is held.
                _DrinkCup.UpdateFill(_FillPerSecond * Time.deltaTime, _CurrentDrinkType, _CurrentDrinkColor);
            }
        }
        else
        {
            // On the first frame after pouring ends, the stop sound plays and the cup clears its
            // pour effects and messages.
            if (_IsPouring == true)
            {
                _DrinkParticle.Stop(true);
                _IsPouring = false;
                _SodaPourLoopSFX.Stop();
                _SodaPourStopSFX.Play();

                if(HasDrinkCup)
                {
                    _DrinkCup.HandleFillStopped();
                }
            }
        }
    }
}
