/// <summary>
/// Holds the scene's FontManager so LocalizeTextObject can swap in a font for languages the
/// default font cannot show. The FontManager registers itself in its Awake.
/// </summary>
public class ChangeFont
{
    private static ChangeFont _Instance = null;

    public static ChangeFont Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new ChangeFont();
            }

            return _Instance;
        }
    }

    public FontManager FontManager { get; set; }
}
