/*
 * Applies and saves truck cosmetics by index. Start reads the saved wall, lighting and counter
 * indices and passes them to SetDecoration. SetDecoration shows one option per category and writes
 * the index back to persistent data.
 */
using UnityEngine;

public class TruckDecoration : MonoBehaviour 
{
	[SerializeField] GameObject[] _WallOptions;

    [SerializeField] private Material[] _WallMaterials;

	[SerializeField] Material[] _ShelfMaterials;

	[SerializeField] Material[] _FloorMaterials;

	[SerializeField] GameObject[] _LightingOptions;
	
	[SerializeField] GameObject[] _CounterOptions;

	[SerializeField] Renderer[] _WallRenderers;
	
	[SerializeField] Renderer[] _ShelfRenderers;
	
	[SerializeField] Renderer _FloorRenderer;

	private int _CurrentWall;

	private int _CurrentLight;

	private int _CurrentCounter;

    void Start()
    {
        // set skins supplied by persistent data
        _CurrentWall = PersistentData.Instance.TruckWall;
		_CurrentLight = PersistentData.Instance.Lighting;
		_CurrentCounter = PersistentData.Instance.CounterSpecial;
		
		SetDecoration("Wall", _CurrentWall);
		SetDecoration("Lighting", _CurrentLight);
		SetDecoration("CounterSpecial", _CurrentCounter);
    }

	/// <summary>
	/// An unknown skinType falls through to default and changes nothing, including saved data.
	/// </summary>
	public void SetDecoration(string skinType, int skinNum)
	{
		switch(skinType)
		{
			case "Wall": // change wall interior, floor and shelf textures

				// A saved -1 maps to the first wall, so a wall option is always shown.
				if (skinNum == -1)
				{
					skinNum = 0;
				}

				PersistentData.Instance.TruckWall = skinNum;

				for (int i = 0; i < _WallOptions.Length; i++)
				{
					_WallOptions[i].SetActive(false);
				}

				// skinNum indexes four parallel arrays, so skin 2 uses _WallOptions[2],
				// _WallMaterials[2], _ShelfMaterials[2] and _FloorMaterials[2]; each needs that
				// many entries.
				_WallOptions[skinNum].SetActive(true);

				for (int i = 0; i < _WallRenderers.Length; i++)
				{
					_WallRenderers[i].material = _WallMaterials[skinNum];
				}

				for (int i = 0; i < _ShelfRenderers.Length; i++)
				{
					_ShelfRenderers[i].material = _ShelfMaterials[skinNum];
				}

				_FloorRenderer.material = _FloorMaterials[skinNum];

				break;

			case "Lighting": // change "lighting tech" and truck exterior lights

				if (skinNum == -1)
				{
					skinNum = 0;
				}

				for (int i = 0; i < _LightingOptions.Length; i++)
				{
					_LightingOptions[i].SetActive(false);
				}

				PersistentData.Instance.Lighting = skinNum;
				_LightingOptions[skinNum].SetActive(true);

				break;
			
			case "CounterSpecial": // activate special equipment for counter if owned


				for (int i = 0; i < _CounterOptions.Length; i++)
				{
					_CounterOptions[i].SetActive(false);
				}

				// Unlike wall and lighting, -1 is saved as is and leaves every counter option
				// hidden.
				PersistentData.Instance.CounterSpecial = skinNum;

				if (skinNum != -1)
				{
					_CounterOptions[skinNum].SetActive(true);
				}

				break;

			default:
				break;


		}

	}
}
