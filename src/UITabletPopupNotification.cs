/*
 * Shows a list of localized notification strings one at a time in a popup on a tablet button. A
 * caller starts a run with SetNotification or SetNotifications, which reset the index and show the
 * first entry at once. Each later press through TriggerButton shows the next entry until the list
 * runs out, then hides the popup. The colliders in _DisableColliders are off while entries are
 * showing and come back on only when the popup hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UITabletPopupNotification: UITabletButton
{
 
	  [SerializeField]
	  private Text _Label;
	  [SerializeField]
	  private Animation _PopupAnim;

	  [SerializeField]
	  private Collider[] _DisableColliders;

	  int _NotificationIndex;
	  string _NotificationTitle;
	  List<string> _Notifications = new List<string>();



	  #region BaseButton
		public override void TriggerButton()
		{
				// The index already points past the entry on screen, because NextNotificationAnim
				// advances it: with one entry, the first press finds 1 == Count and closes the
				// popup.
				if(_NotificationIndex < _Notifications.Count)
				{
					StartCoroutine(NextNotificationAnim());
				}
				else
				{
					this.gameObject.SetActive(false);
					for(int i = 0; i < _DisableColliders.Length; ++i)
					{
						_DisableColliders[i].enabled = true;
					}
				}
		}
		#endregion


	  #region Animation
	  IEnumerator NextNotificationAnim()
	  {
				for(int i = 0; i < _DisableColliders.Length; ++i)
				{
					_DisableColliders[i].enabled = false;
				}
				_Label.text = LocalizationManager.Instance.Get(_NotificationTitle) + " \n\"" + LocalizationManager.Instance.Get(_Notifications[_NotificationIndex]) + "\"";
				// Rewinding to zero restarts the clip from the start even if it is still playing
				// for the previous entry.
				_PopupAnim["UITablet_NewRecipePopup"].time = 0;
				_PopupAnim.Play("UITablet_NewRecipePopup");

				++_NotificationIndex;

				// This button's own collider is off for half a second, so a fast second press
				// can't move to the next entry before this one has started animating.
				this.GetComponent<Collider>().enabled = false;
				
				yield return new WaitForSeconds(0.5f);

				this.GetComponent<Collider>().enabled = true;
	  }
	  #endregion

	  #region To be Called Externally
	  public void SetNotification(string inTitle, string inNotification)
	  {
				_NotificationIndex = 0;
				_NotificationTitle = inTitle;
				_Notifications.Clear();
				_Notifications.Add(inNotification);
				StartCoroutine(NextNotificationAnim());

	  }

	  public void SetNotifications(List<string> inNotifications)
	  {
				SetNotifications(string.Empty, inNotifications);
	  }
	  
	  public void SetNotifications(string inTitle, List<string> inNotifications)
	  {
				_NotificationIndex = 0;
				_NotificationTitle = inTitle;
				// The caller's list is kept by reference, not copied, so later changes to it
				// change the queue, and a later SetNotification clears that same list. It needs at
				// least one entry, because the first is read at once.
				_Notifications = inNotifications;
				StartCoroutine(NextNotificationAnim());
	  }
	  #endregion

}
