/*
 * When destroyed, re-enables the parent's Animation component if the parent has one.
 */
using UnityEngine;

public class ShopPreviewNoRotation : MonoBehaviour
{

	private void OnDestroy()
    {
        if(this.transform.parent.GetComponent<Animation>() != null)
        { 
            this.transform.parent.GetComponent<Animation>().enabled = true;
        }
    }
}
