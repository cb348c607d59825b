/*
 * Each time it is enabled, shows the stored rank with a "#" prefix, using this object's Text if
 * none is assigned.
 */
using UnityEngine;

public class UITabletBlogSetRank : MonoBehaviour 
{
	[SerializeField] UnityEngine.UI.Text _RankLabel;
	
	// Use this for initialization
	void OnEnable () 
	{
		if(_RankLabel == null)
		{
			_RankLabel = GetComponent<UnityEngine.UI.Text>();
		}
		
		_RankLabel.text = "#" + PersistentData.Instance.Rank.ToString();
	}
}
