/*
 * Shows an item's Spanish name in a text label while a trigger collider touches the item or a
 * pointer rests on it. Start fills the label from the item's name, turns it to face the player for
 * 3D objects and hides it. Trigger and pointer enter and exit events then show or hide the label.
 * SetLabel stores a translated name that later enter events write into the label.
 * SetTabletPickedUp switches the collider between trigger and solid and changes the layer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//handles the Spanish subtexts
public class ShowSpanishSub : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private string BaseItemName;
    private bool _IsTabletPickedUp;

    [SerializeField]
    private Text _TextLabel;
    private bool _IsHighlighted;
    private string _TranslatedName;
    private Transform _PlayerPos;

    [SerializeField]
    private bool _2DObj = false;

    private Image _Icon;

    void Start()
    { 
        if(_TextLabel == null)
        {
            // Falls back to a Text on the same object when none is assigned. Later lines use the
            // label without a null check.
            _TextLabel = GetComponent<Text>();
        }
        // An assigned BaseItemName wins. Otherwise, the nearest ItemInfo up the hierarchy supplies
        // it.
        if (string.IsNullOrEmpty(BaseItemName) && GetComponentInParent<ItemInfo>() != null)
        {
            BaseItemName = GetComponentInParent<ItemInfo>().UniqueName;
        }
        if(_TextLabel != null && BaseItemName != null)
        { 
            _TextLabel.text = LocalizationManager.Instance.GetSpanish(BaseItemName);
            _TextLabel.enabled = false;
        }
        if(!(_2DObj))
        {
            _PlayerPos = GameInstance.Instance.CurrentPlayer.transform;
            // LookAt aims the label's forward axis at the player. The half turn about Y then flips
            // it so its readable face points at the player.
            this._TextLabel.transform.LookAt(_PlayerPos);
            this._TextLabel.transform.Rotate(new Vector3(0, 180, 0));                     
        }
        _Icon = GetComponent<Image>();
        _TextLabel.enabled = false;
    }

    private void OnDisable()
    {
        _TextLabel.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        _TextLabel.gameObject.SetActive(true);
        _TextLabel.enabled = false;
    }

    void OnTriggerEnter(Collider obj)
    {
        // Uses the SetLabel name when one exists. Otherwise, it keeps the text set in Start.
        if(_TranslatedName != null)
        {
            _TextLabel.text = _TranslatedName;
        }
        _TextLabel.enabled = true;
        _IsHighlighted = true;
        if (_Icon != null)
        {
            _Icon.color = Color.white;
        }
    }

    void OnTriggerExit(Collider obj)
    {
        // Hides the label only while it shows _TranslatedName, so any other text stays visible
        // after the trigger exits.
        if(_TextLabel.text == _TranslatedName)
        { 
            _TextLabel.enabled = false;
        }
        _IsHighlighted = false;
        if (_Icon != null)
        {
            _Icon.color = new Color(.8f, .8f, .8f);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // No label appears while the player has an object selected. OnPointerExit still hides it
        // unconditionally.
        if (!GameInstance.Instance.HasObjectSelected)
        {
            if (_TranslatedName != null)
            {
                _TextLabel.text = _TranslatedName;
            }
            _TextLabel.enabled = true;
            _IsHighlighted = true;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _TextLabel.enabled = false;
        _IsHighlighted = false;
    }

    public void SetTabletPickedUp(bool setTabletBool)
    {
        _IsTabletPickedUp = setTabletBool;
        if(_IsTabletPickedUp)
        {
            // As a trigger, the collider drives OnTriggerEnter and OnTriggerExit instead of
            // blocking. Layer 5 is Unity's built-in UI layer.
            GetComponent<Collider>().isTrigger = true;
            gameObject.layer = 5;
        }
        else
        {
            GetComponent<Collider>().isTrigger = false;
            gameObject.layer = 12;
        }
    }

    public void TurnOff()
    {
        _TextLabel.enabled = false;
        _IsHighlighted = false;
    }

    public void SetLabel(string name)
    {
        BaseItemName = name;
        _TranslatedName = LocalizationManager.Instance.GetSpanish(BaseItemName);
    }
}
