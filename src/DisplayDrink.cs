/*
 * Tints a drink's fill mesh via its material's _Color.
 */
using UnityEngine;

public class DisplayDrink : MonoBehaviour
{
	[SerializeField]
	private Renderer _FillMeshRenderer;

	public void SetFillColor(Color inColor )
	{
		_FillMeshRenderer.material.SetColor("_Color", inColor);
	}
}
