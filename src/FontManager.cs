/*
 * Keeps this component across scene loads and registers it as ChangeFont's font source.
 */
using UnityEngine;


public class FontManager : MonoBehaviour
{
	public Font ChineseFont;
	public Font RussianFont;
	public Font KoreanFont;

	void Awake()
	{
		DontDestroyOnLoad ( transform.gameObject );

		ChangeFont.Instance.FontManager = this;

	}
}
