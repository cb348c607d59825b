/*
 * Fills a recipe card from a list of strings. Index 2 is the header, 3 the filling, 4 the salsa, 5
 * the first topping and an optional 6 the second topping. Each ingredient name loads a sprite from
 * the Resources folder RecipeIngredients and goes to that image's ShowSpanishSub label. An empty
 * name hides its image. Two toppings use slots 1 and 2, and a single topping uses slot 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UITabletRecipeListing : MonoBehaviour {

	[SerializeField] Text _HeaderLabel;
	[SerializeField] Text _IngredientLabel;

	[SerializeField] Image _FillingImg;
	[SerializeField] Image[] _ToppingImg;
	[SerializeField] Image _SalsaImg;

	List<string> _CurrentRecipe;
	List<GameObject> _IngredientObjs = new List<GameObject>();

	public void SetRecipe(List<string> newRecipe)
	{
		_CurrentRecipe = newRecipe;
		// The list needs at least six entries, because indices 2 to 5 are read with no count
		// check. Only index 6 is guarded.
		_HeaderLabel.text = newRecipe[2];

		Sprite tempImg;

		//clean up all this shit first
		if(_IngredientObjs != null)
		{
			foreach(GameObject g in _IngredientObjs)
			{
				Destroy(g);
			}
			_IngredientObjs = null;
			_IngredientObjs = new List<GameObject>();
		}
		
		//Filling 
		if(newRecipe[3].Length > 0)
		{
			tempImg = Resources.Load<Sprite>("RecipeIngredients/" + newRecipe[3]);

			// A missing sprite is only logged, and the image is still shown with a null sprite.
			if(tempImg == null)
			{
				print("Oops. Load " + newRecipe[3] + " Image Fail.");
			}
			
			_FillingImg.gameObject.SetActive(true);
			_FillingImg.sprite = tempImg;
			_FillingImg.GetComponent<ShowSpanishSub>().SetLabel(newRecipe[3]);
		}
		else
		{
			_FillingImg.gameObject.SetActive(false);
		}

		//Salsa
		if(newRecipe[4].Length > 0)
		{
			tempImg = Resources.Load<Sprite>("RecipeIngredients/" + newRecipe[4]);

			if(tempImg == null)
			{
				print("Oops. Load " + newRecipe[4] + " Image Fail.");
			}

			_SalsaImg.gameObject.SetActive(true);
			_SalsaImg.GetComponent<ShowSpanishSub>().SetLabel(newRecipe[4]);
			_SalsaImg.sprite = tempImg;
		}
		else
		{
			_SalsaImg.gameObject.SetActive(false);
		}
		

		//Toppings
		if(newRecipe[5].Length > 0)
		{
			tempImg = Resources.Load<Sprite>("RecipeIngredients/" + newRecipe[5]);
			if(tempImg == null)
			{
				print("Oops. Load " + newRecipe[5] + " Image Fail.");
			}

			// With a second topping, the first goes in slot 1 and slot 0 is hidden. Slot 2 is
			// turned on here, and its sprite and label are set further down.
			if(newRecipe.Count > 6 && newRecipe[6].Length > 0)
			{
				_ToppingImg[1].GetComponent<ShowSpanishSub>().SetLabel(newRecipe[5]);
				_ToppingImg[1].sprite = tempImg;
				_ToppingImg[1].gameObject.SetActive(true);
				_ToppingImg[2].gameObject.SetActive(true);
				_ToppingImg[0].gameObject.SetActive(false);
				_ToppingImg[0].sprite = null;
			}
			else
			{
				_ToppingImg[0].GetComponent<ShowSpanishSub>().SetLabel(newRecipe[5]);
				_ToppingImg[0].sprite = tempImg;
				_ToppingImg[0].gameObject.SetActive(true);
				_ToppingImg[1].gameObject.SetActive(false);
				_ToppingImg[2].gameObject.SetActive(false);
				_ToppingImg[1].sprite = null;
				_ToppingImg[2].sprite = null;
			}


			

			if(newRecipe.Count > 6 && newRecipe[6].Length > 0 )
			{
				print ("LENGTH OF RECIPE: " + newRecipe[6].Length + " WHAT THIS: " + newRecipe[6]);
				// A trailing carriage return is cut so the resource path matches: "Ham\r" becomes
				// "Ham". _CurrentRecipe is the same list as newRecipe, so both lengths agree.
				string secondTopping = newRecipe[6].Substring(newRecipe[6].Length - 1);
				if(secondTopping == "\r")
				{
					secondTopping = newRecipe[6].Substring(0, _CurrentRecipe[6].Length - 1);
				}
				else
				{
					secondTopping = newRecipe[6];
				}
				print ("LOADING THIS: " + secondTopping);
				tempImg = Resources.Load<Sprite>("RecipeIngredients/" + secondTopping);
				if(tempImg == null)
				{
					print("Oops. Load " + newRecipe[6] + " Image Fail.");
				}
				_ToppingImg[2].GetComponent<ShowSpanishSub>().SetLabel(secondTopping);
				_ToppingImg[2].sprite = tempImg;

			}


		}
		else
		{
			// With no first topping, all three slots are hidden, even if index 6 holds a name.
			for(int i = 0; i < _ToppingImg.Length; ++i)
			{
				_ToppingImg[i].gameObject.SetActive(false);
			}
		}



		
	}



}
