/*
 * Darkens an item's renderers over time while burning is on, then marks it burnt, turns on its
 * smoke objects and swaps in the burnt material when one is set. Callers start it with
 * SetIsBurning(true), which resamples the current base color and resets the timer, and Update then
 * runs UpdateBurning each frame. Items typed as Filling wait an extra delay first, and when they
 * burn they report it to the session achievements and to the game instance.
 */
using UnityEngine;

public class BurntItem : MonoBehaviour
    {
    private float timer = 0.0f;
    private float time = 2.0f;
    /// <summary>
    /// Seconds a filling item must burn before it starts darkening; non-filling items skip this
    /// wait.
    /// </summary>
    private float fillingDelay = 4.0f;
    private bool delayComplete = false;

    bool _IsFilling = false;

    [SerializeField] Renderer[] _Renderer;
    [SerializeField] GameObject[] _SmokingParticles;

    public Material _BurntMat;
    public Material _BurntHighlightMat;
    public bool _IsBurnt = false;

    bool _IsBurning = false;

    private Color _MaterialColor = Color.white;
    private Color _BurntColor = new Color(0.13f, 0.13f, 0.13f);

    // Start is called before the first frame update
    void Start()
    {
        if(GetComponent<ItemInfo>() != null
            && GetComponent<ItemInfo>().TypeOfItem == ItemType.Filling)
            {
            _IsFilling = true;
            }
        _MaterialColor = _Renderer[0].material.GetColor("_BaseColor");
        }

    public bool IsBurning()
        {
        return _IsBurning;
        }
    public bool IsBurnt
        {
        get { return _IsBurnt; }
        }

    public void SetIsBurning(bool setThis)
        {
        _IsBurning = setThis;
        _MaterialColor = _Renderer[0].material.GetColor("_BaseColor");
        timer = 0.0f;
        delayComplete = false;
        }

    // Update is called once per frame
    void Update()
        {
        if (_IsBurning)
            {
            UpdateBurning();
            }
        }

    public void UpdateBurning()
        {
        timer += Time.deltaTime;

        // For fillings the timer is reused: once it passes the delay it restarts at zero so the
        // fade starts from the original color, e.g. with defaults a 4s wait then a 2s fade.
        if(_IsFilling && !delayComplete 
            && timer > fillingDelay)
            {
            delayComplete = true;
            timer = 0.0f;
        }
        if (!_IsFilling 
            ||  _IsFilling && delayComplete)
            {
            for (int i = 0; i < _Renderer.Length; i++)
                {
                // timer / time climbs from 0 past 1 and Lerp clamps above 1, so with the default
                // 2s the color reaches the dark tint at 2s and holds it.
                _Renderer[i].material.SetColor("_BaseColor", Color.Lerp(_MaterialColor, _BurntColor, timer / time));
                }

            if (timer > time)
                {
                SetBurnt();
                }
            }
        }

    public void SetBurningTime(float newTime)
        {
        time = newTime;
        }

    void SetBurnt()
        {
        _IsBurnt = true;
        _IsBurning = false;

        for (int i = 0; i < _SmokingParticles.Length; i++)
            {
            _SmokingParticles[i].SetActive(true);
            }

        for (int i = 0; i < _Renderer.Length; i++)
            {
            if(_BurntMat != null)
                {
                _Renderer[i].material = _BurntMat;
                }
            }

        if(_IsFilling)
            {
            SessionAchievementManager.Instance.UpdateAchievementValue("Filling", "Burned", 1);
            SessionAchievementManager.Instance.UpdateAchievementValue(GetComponent<ItemInfo>().UniqueName, "Burned", 1);
            if(GameInstance.Instance.HandleObjectBurnt != null)
                {
                GameInstance.Instance.HandleObjectBurnt();
                }
            }
        }
    }
