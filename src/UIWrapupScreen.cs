/*
 * Fills the end-of-round summary for a finished game session. HandleGameSession stores the
 * session, writes the customer counts from SessionAchievementManager, and chooses between the
 * continue button and the achievements button. StartTally must come after it, because TallyMoney
 * reads the stored session. The tally counts up pesos, tips and the achievement bonus one after
 * another over 1.2 seconds each, then the total over one second, with every amount formatted as
 * currency.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIWrapupScreen : MonoBehaviour {
	
		[SerializeField]
		private Text _PesosEarned;

		[SerializeField]
		private Text _Tips;

		[SerializeField]
		private Text _SessionAchievementBonus;

		[SerializeField]
		private Text _TotalEarnings;
		
		[SerializeField]
		private Text _CustomersServed;
		
		[SerializeField]
		private Text _HappyCustomersServed;
		
		[SerializeField]
		private Text _UnhappyCustomersServed;

		[SerializeField]
		private Text _NormalCustomersServed;

		[SerializeField]
		private GameObject _UIContinueButton;

		[SerializeField]
		private GameObject _UIAchievementButton;

		[SerializeField]
		private UITabletUnlockedAchievements _UnlockedAchievementPage;
		
		private GameSession _LastGameSession;

		public void HandleGameSession(GameSession inGameSession)
		{
				_LastGameSession = inGameSession;

				// Lay out the values. Allow tallying to look with the animation functions used.
				_PesosEarned.text = 0.0f.ToString("C");
				_Tips.text = 0.0f.ToString("C");
			

				// Any new achievements decide which button shows below and go on to the
				// unlocked-achievements page.
				List<string> newAchievements = AchievementManager.Instance.ReturnNewAchievements();

				int unhappyCustomers = SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "Unhappy");
				int happyCustomers = SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "Happy");
				int totalCustomers = SessionAchievementManager.Instance.TryGetAchievementValue("Stats", "NumCustomers");
				_UnhappyCustomersServed.text = unhappyCustomers.ToString();
				_HappyCustomersServed.text =  happyCustomers.ToString();
				// Normal customers are those counted neither happy nor unhappy: 10 total, 2
				// unhappy and 3 happy give 5.
				_NormalCustomersServed.text = (totalCustomers - (unhappyCustomers + happyCustomers)).ToString();
				_CustomersServed.text = totalCustomers.ToString();

				if(newAchievements.Count > 0)
				{
					_UIContinueButton.SetActive(false);
					_UIAchievementButton.SetActive(true);

					_UIAchievementButton.GetComponent<UITabletButton>().ButtonReset();

					// Home is passed as the destination that page's back button leads to.
					_UnlockedAchievementPage.SetNewAchievements(newAchievements, UITabletManager.State.Home);

				}
				else
				{
					_UIContinueButton.SetActive(true);
					_UIAchievementButton.SetActive(false);
				}


		}

		public void StartTally()
		{
				// Turns on the shared UI canvas before the count-up starts.
				GameInstance.Instance.UICanvas.SetActive(true);
				StartCoroutine( TallyMoney() );
		}
		
		IEnumerator TallyMoney()
		{
				float elapsedTime = 0.0f;
				const float unitDuration = 1.2f;


				// All four labels are cleared first, so each stays empty until its turn in the
				// sequence.
				_PesosEarned.text = string.Empty;
				_Tips.text = string.Empty;
				_SessionAchievementBonus.text = string.Empty;
				_TotalEarnings.text = string.Empty;


				while(elapsedTime < unitDuration)
				{
						// The fraction runs from 0 to just under 1, so the exact value is written
						// after the loop. With 50 pesos and 0.6 of 1.2 seconds gone, the label
						// shows 25.
						_PesosEarned.text = Mathf.Lerp( 0.0f, _LastGameSession.MoneyEarned, elapsedTime / unitDuration).ToString("C");
						elapsedTime += Time.deltaTime;
						yield return null;
				}
			
				_PesosEarned.text = _LastGameSession.MoneyEarned.ToString("C");


				elapsedTime = 0.0f;
				while(elapsedTime < unitDuration)
				{
						// Starts only after the pesos line has finished, so the tips line begins
						// about 1.2 seconds in.
						_Tips.text = Mathf.Lerp(0.0f, _LastGameSession.TipsEarned, elapsedTime / unitDuration).ToString("C");
						elapsedTime += Time.deltaTime;
						yield return null;
				}
			
				_Tips.text = _LastGameSession.TipsEarned.ToString("C");



				elapsedTime = 0.0f;
				while(elapsedTime < unitDuration)
				{
						// The bonus line follows the tips the same way, about 2.4 seconds after
						// the tally starts.
						_SessionAchievementBonus.text = Mathf.Lerp(0.0f, _LastGameSession.AchievementBonusEarned, elapsedTime / unitDuration).ToString("C");
						elapsedTime += Time.deltaTime;
						yield return null;
				}
			
				_SessionAchievementBonus.text = _LastGameSession.AchievementBonusEarned.ToString("C");


				elapsedTime = 0.0f;
				while(elapsedTime < 1.0f)
				{
						// The running total counts money, tips and the bonus, as the final line shows.
						// Money 100, tips 20 and bonus 30 count up to 150.
						_TotalEarnings.text = Mathf.Lerp(0.0f, _LastGameSession.MoneyEarned + _LastGameSession.TipsEarned + _LastGameSession.AchievementBonusEarned, elapsedTime / 1.0f).ToString("C");
						elapsedTime += Time.deltaTime;
						yield return null;
				}
			
				// Writes the exact sum, because the loop stops before the fraction reaches 1.
				_TotalEarnings.text = (_LastGameSession.MoneyEarned + _LastGameSession.TipsEarned + _LastGameSession.AchievementBonusEarned).ToString("C"); 


		}
}
