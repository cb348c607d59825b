// UI Element Manging Localization of Object
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allow for the localizing of game objects, has 2 modes. String Sheet or Fonts
/// </summary>
public class LocalizeTextObject : MonoBehaviour
{
    [SerializeField]
    private string _LocalizationTagOverride = string.Empty;

    /// <summary>
    /// We will first check if there is a text component on the object, if there is one we hope to use the "text" property
    /// of the text component, this ill be the placeholder.
    /// Next we swap the font of the component to correctly display the language. We do this to allow for designer
    /// flexability.
    /// Finally, Check if we have an override tag, if its used, we will see if we have a string binded to it with our strings.csv
    /// OR we will can grab the text and translate it in the strings.csv
    /// </summary>
    private void Start()
    {
        Text textComponent = GetComponent<Text>();

        if (textComponent == null)
        {
            Debug.LogError("Cannot find needed text component on object: " + gameObject.name);
            return;
        }

        // Swap Fonts
        switch (Application.systemLanguage)
        {
            case SystemLanguage.ChineseTraditional:

                textComponent.font = ChangeFont.Instance.FontManager.ChineseFont;

                break;
            case SystemLanguage.Russian:

                textComponent.font = ChangeFont.Instance.FontManager.RussianFont;

                break;
            case SystemLanguage.Korean:

                textComponent.font = ChangeFont.Instance.FontManager.KoreanFont;

                break;
        }

        // The override wins over the placeholder; an empty placeholder with no override leaves the
        // text untouched.
        if (_LocalizationTagOverride != string.Empty)
        {
            textComponent.text = LocalizationManager.Instance.Get(_LocalizationTagOverride);
        }
        else if (textComponent.text != string.Empty)
        {
            // The placeholder text itself is used as the lookup key, so Start turns it into the
            // localized string once.
            textComponent.text = LocalizationManager.Instance.Get(textComponent.text);
        }
    }

    /// <summary>
    /// Sets up an override for certain objects
    /// </summary>
    /// <param name="newTag"></param>
    public void SetTag(string newTag)
    {
        _LocalizationTagOverride = newTag;

        // No null check here, unlike Start; this throws if the object has no Text component.
        Text textComponent = GetComponent<Text>();

        // With an empty tag this localizes the current text, which may already have been localized
        // by Start, so the lookup key becomes a translated string.
        string textToLocalize = _LocalizationTagOverride != string.Empty ? _LocalizationTagOverride : textComponent.text;
        textComponent.text = LocalizationManager.Instance.Get(textToLocalize);
    }

    /// <summary>
    /// Method just sets the string but doesnt change the text...
    /// </summary>
    /// <param name="newTag"></param>
    public void SetString(string newTag)
    {
        // Takes effect only if called before Start runs, since nothing else reads the tag
        // afterwards.
        _LocalizationTagOverride = newTag;
    }
}
