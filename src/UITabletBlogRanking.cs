/*
 * Fills the blog ranking labels with localized truck names and puts the player's entry at its
 * stored rank. It reshuffles the names each time a game session ends, and unsubscribes from that
 * event when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabletBlogRanking : MonoBehaviour 
{
	[SerializeField] UnityEngine.UI.Text[] _TextObjs;
	[SerializeField] UnityEngine.UI.Text _TSRankNum ;
	private List<string> _FoodTruckNames = new List<string>();
	// Use this for initialization
	void Start () 
	{
		GameInstance.Instance.HandleGameSessionEnded += HandleGameSessionEnded;

		// The keys are numbered 1 to 15 with two digits, so i = 3 gives TacoTruck03 and i = 12
		// gives TacoTruck12. _TextObjs can have at most 15 entries.
		for(int i = 1; (i <= 15) ; i++)
		{
			string truckName;
			if(i < 10)
				truckName = "TacoTruck0" + i.ToString();
			else
				truckName = "TacoTruck" + i.ToString();
			
			_FoodTruckNames.Add( LocalizationManager.Instance.Get(truckName) );
		}
		
		for(int i = 0; i < _TextObjs.Length; i++)
		{
			_TextObjs[i].text = (i+1).ToString() + ". " + _FoodTruckNames[i];
		}

		// A stored rank from 1 to 10 replaces the name in that slot; rank 4 writes "4. Taco Sloth"
		// into the fourth label.
		if(PersistentData.Instance.Rank <= 10)
		{
			_TextObjs[PersistentData.Instance.Rank - 1].text = PersistentData.Instance.Rank.ToString() + ". Taco Sloth";
		}
	}

	void OnDestroy()
	{
		GameInstance.Instance.HandleGameSessionEnded -= HandleGameSessionEnded;
	}

	public void HandleGameSessionEnded(GameSession inGameSession)
	{
		ShuffleList();
	}

	void ShuffleList()
	{
		int count = _FoodTruckNames.Count;
		int last = count - 1;
		// Index 0 is never swapped, so the first name stays on top. With 15 names, i runs from 1
		// to 13 and r from 1 to 14, since the integer Random.Range excludes its upper bound.
		for (int i = 1; i < last; ++i)
		{
			int r = Random.Range(1, count);
			string tmp = _FoodTruckNames[i];
			_FoodTruckNames[i] = _FoodTruckNames[r];
			_FoodTruckNames[r] = tmp;
		}
		for(int i = 0; i < _TextObjs.Length; i++)
		{
			_TextObjs[i].text = (i+1).ToString() + ". " + _FoodTruckNames[i];
		}

		if(PersistentData.Instance.Rank <= 10)
		{
			_TextObjs[PersistentData.Instance.Rank - 1].text = PersistentData.Instance.Rank.ToString() + ". Taco Sloth";
		}
	}

}
