/*
 * Shows a customer's order in a speech bubble and types its Spanish text out letter by letter.
 * GenerateNewOrder builds a new Order for a character, prepares the drink text, moves the bubble
 * beside that character and starts the TypeOutOrder coroutine. When the typing ends, the coroutine
 * raises GameInstance's HandleNewOrder with the order. GameInstance's HandleOrderComplete event
 * stops any typing, clears the text buffers and hides the bubble. _OrderName and _DrinkName are
 * shared between GenerateNewOrder, the coroutine and ResetDisplay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrderDisplay : MonoBehaviour
{
    [System.Serializable]
    private class OrderSpeechBubblePosition
    {
        public Transform SpeechBubbleTransform;
        public string CharacterName = "Armadillo";
    }

    [SerializeField]
    private List<OrderSpeechBubblePosition> _OrderSpeechBubblePositions = new List<OrderSpeechBubblePosition>();

    [SerializeField]
    private GameObject _SuccessfulOrder;

    [SerializeField]
    private GameObject _FailedOrder;

    [SerializeField]
    private GameObject _VisualParent;

    [SerializeField]
    private Text _OrderLabel;

    [SerializeField]
    private AudioSource _NewOrderSFX;

    [SerializeField]
    private Animation _SpeechAnim;

    [SerializeField]
    private AudioSource _SpeechSFX;

    [SerializeField]
    private AudioClip[] _SpeechClips;

    private List<GameObject> _PlatedItems = new List<GameObject>();
    private GameObject _TacoBase;
    private GameObject _DrinkBase;
    /// <summary>
    /// The order being shown. It is replaced on each GenerateNewOrder and exposed through
    /// CurrentOrder.
    /// </summary>
    private Order _Order;
    private bool _IsShowingResult;
    private string _OrderName;
    private string _DrinkName;
    private string _DrinkColor;

    private Character _CurrentCharacter;
    

    
    public bool IsShowingResult
    {
        get { return _IsShowingResult; }
    }

    public Order CurrentOrder
    {
        get { return _Order; }
    }

    private void Start()
    {
        // Subscribed in Start, so ResetDisplay runs whenever GameInstance reports any order
        // complete.
        GameInstance.Instance.HandleOrderComplete += HandleOrderComplete;
    }
    
    public void GenerateNewOrder(Character inCharacter)
    {
        
        _Order = new Order();
        _NewOrderSFX.Play();
        _CurrentCharacter = inCharacter;
        _Order.GenerateOrder(_CurrentCharacter);
        // _DrinkName stays null when the order has no drink, and TypeOutOrder uses that to choose
        // its ending. The coroutine and ResetDisplay null it again, so a previous order's drink
        // cannot carry over.
        if(_Order.Drink != null)
        {
            Drink drinkData = ItemData.Instance.Drinks.Find( d => d.ItemID == _Order.Drink);
            // Opens a bold colour tag with the drink's colour value. TypeOutOrder appends the
            // matching closing tags after each partial drink name.
            _DrinkColor = "<b><color=" + drinkData.Color + ">";
            _DrinkName = "\"" + LocalizationManager.Instance.GetSpanish(_Order.Drink) + "\"";
            
        }
        // The coroutine runs here only up to its first one-second wait, so the label is cleared on
        // the next line before any text is typed.
        StartCoroutine(TypeOutOrder());
        _OrderLabel.text = string.Empty;
        // If several entries match the character, the last one wins. With no match, the bubble
        // keeps its previous position.
        foreach (OrderSpeechBubblePosition orderPosition in _OrderSpeechBubblePositions)
        {
            if (orderPosition.CharacterName == _CurrentCharacter.UniqueName)
            {
                _VisualParent.transform.position = orderPosition.SpeechBubbleTransform.position;
            }
        }
    }

    IEnumerator TypeOutOrder()
    {
        // counter is the number of characters revealed so far in the part being typed. speed is
        // the delay in seconds between characters.
        int counter = 0;
        string and = " y ";
        string please = ", por favor. ";
        float speed = .08f;
        // One second passes before the bubble appears, and another before the talking animation
        // and voice start.
        yield return new WaitForSeconds(1.0f);
        _VisualParent.SetActive(true);
        
        yield return new WaitForSeconds(1.0f);
        _SpeechAnim.Play("UI_OrderBubbleTalking");
        
        // The voice clip is chosen by character: index 0 for Armadillo or Rabbit, 1 for Eagle or
        // Fox and 2 for anyone else, so _SpeechClips needs at least three entries.
        if (_CurrentCharacter.UniqueName == "Armadillo" || _CurrentCharacter.UniqueName == "Rabbit")
        {
            _SpeechSFX.clip = _SpeechClips[0];
            _SpeechSFX.Play();
        }
        else if (_CurrentCharacter.UniqueName == "Eagle" || _CurrentCharacter.UniqueName == "Fox")
        {
            _SpeechSFX.clip = _SpeechClips[1];
            _SpeechSFX.Play();
        }
        else
        {
            _SpeechSFX.clip = _SpeechClips[2];
            _SpeechSFX.Play();
        }
        
        // Taco names are joined with " y ", and each is quoted and followed by its SinCon text.
        for (int i = 0; i < _Order.Tacos.Count; i++)
        {
            if (i > 0)
            {
                _OrderName += and;
            }

            _OrderName += "\"" + LocalizationManager.Instance.Get(_Order.Tacos[i].TacoName) + "\"" + _Order.Tacos[i].SinCon;
          
            // counter is not reset between tacos, so typing resumes at the end of the text already
            // shown. Each step wraps the partial text in its own tags, so the label never holds an
            // unclosed tag. For "ab" the loop shows "" then "a", and the whole name first appears
            // in the next stage.
            while (counter < _OrderName.Length)
            {
                _OrderLabel.text = "<b><color=green>" + _OrderName.Substring(0, counter) + "</color></b>";
                counter++;
                yield return new WaitForSeconds(speed);
            }            
        }
        // Reset so each following stage reveals its own string from the start.
        counter = 0;
       if(_DrinkName != null)
        {
            // With a drink, the text grows in stages: the order, then " y ", then the coloured
            // drink name, then ", por favor. ". Earlier parts are shown whole while the next one
            // is revealed.
            while (counter < and.Length)
            {
                _OrderLabel.text = "<b><color=green>" + _OrderName + "</color></b>"  + and.Substring(0, counter);
                counter++;
                yield return new WaitForSeconds(speed);
            }

            counter = 0;
            while (counter < _DrinkName.Length)
            {
                _OrderLabel.text = "<b><color=green>" + _OrderName + "</color></b>" + and + _DrinkColor + _DrinkName.Substring(0, counter) + "</color></b>";
                counter++;
                yield return new WaitForSeconds(speed);
            }
            counter = 0;
            while (counter < please.Length)
            {
                _OrderLabel.text = "<b><color=green>" + _OrderName + "</color></b>" + and + _DrinkColor + _DrinkName + "</color></b>" + please.Substring(0, counter);
                counter++;
                yield return new WaitForSeconds(speed);
            }        
        }       
        else
        {
            // Without a drink, only the closing phrase is typed after the tacos.
            while (counter < please.Length)
            {
                _OrderLabel.text = "<b><color=green>" + _OrderName + "</color></b>" + please.Substring(0, counter);
                counter++;
                yield return new WaitForSeconds(speed);
            }          
        }

        // Clears the buffers so the next order's text starts empty instead of appending to this
        // one.
        _DrinkName = null;
        _OrderName = null;
        _SpeechSFX.Stop();
        // Setting the talking clip's state to play once stops it from repeating after its current
        // cycle.
        _SpeechAnim["UI_OrderBubbleTalking"].wrapMode = WrapMode.Once;

        // The null check skips the raise when nothing subscribes to HandleNewOrder.
        if (GameInstance.Instance.HandleNewOrder != null)
        {
            GameInstance.Instance.HandleNewOrder(_Order);
        }
    }

    void SpawnTacoPlatedItems(string inItemName)
    {
        UnityEngine.Object platedResource = Resources.Load("PlatedItems/" + inItemName + "Plated");
        GameObject spawnedPlatedItem = Instantiate(platedResource, _TacoBase.transform) as GameObject;
        _PlatedItems.Add(spawnedPlatedItem);
        spawnedPlatedItem.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, spawnedPlatedItem.transform.localRotation.eulerAngles.z));
    }

    void HandleOrderComplete(Order inOrder)
    {
        // ResetDisplay stops all coroutines, so an order that is still being typed never raises
        // HandleNewOrder.
        ResetDisplay();
        _VisualParent.SetActive(false);
    }

    void ResetDisplay()
    {
        _DrinkName = null;
        _OrderName = null;
        _SpeechSFX.Stop();
        StopAllCoroutines();
        _IsShowingResult = false;
        _FailedOrder.SetActive(false);
        _SuccessfulOrder.SetActive(false);

    }
}
