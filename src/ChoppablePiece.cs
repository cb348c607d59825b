using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cuttable section of a ChoppableItem; a knife entering its trigger swaps it for its cut
/// pieces.
/// </summary>
public class ChoppablePiece : MonoBehaviour 
{

	[SerializeField]
	ChoppableItem _ChoppableParent;

	bool		_HasBeenChopped;
	#region Pieces to display when hit

	[SerializeField]
	List<GameObject> _PiecesFromChop = new List<GameObject>(); 			//these the original choppable broken into new pieces

	[SerializeField]
	List<GameObject> _PiecesToReleaseOnChop = new List<GameObject>();		//these are things that may be contained in the original object, but after chopping we want to remove from the original object

	[SerializeField]
	List<GameObject> _ToDeactivateOnChop = new List<GameObject>();			//these are things that may be contained in the original object, but after chopping we want to turn off
	#endregion

	#region Stuff to Enable

	[SerializeField]
	List<Collider> _CollidersToEnableOnChop = new List<Collider>();

	[SerializeField]
	List<Rigidbody> _RigidBodiesToEnableOnChop = new List<Rigidbody>();
	#endregion
	
	[SerializeField]
	List<ChoppablePiece>_ChoppedThisIgnoreThat = new List<ChoppablePiece>();

	public bool HasBeenChopped
	{
	
		get{return _HasBeenChopped;}
		set{_HasBeenChopped = value;}
	}

	void Start()
	{
	 
		gameObject.AddComponent<ChoppingBlockRigidBodyLimiter>();
	}
	
	void OnTriggerEnter(Collider inCollider)
	{
		if(_ChoppableParent.CanChop)
		{
			Knife knife = inCollider.gameObject.GetComponent<Knife>();
			if(knife != null)
			{
				//turn myself off
				gameObject.SetActive(false);
				
				//turn off anyone else that should be turned off
				foreach(GameObject obj in _ToDeactivateOnChop)
					obj.SetActive(false);

				_HasBeenChopped = true; //this fellow can only be chopped once since we flag it chopped
			
				if(_ChoppableParent != null)
					_ChoppableParent.PlayChopSFX();

				if(_ChoppedThisIgnoreThat.Count > 0)
				{
					for(int i = 0; i < _ChoppedThisIgnoreThat.Count; i++)
					{
						print("Chicken chop! Ignore the other one.");
						_ChoppedThisIgnoreThat[i].HasBeenChopped = true; //By setting the other's chopped to true - this essentially "ignores" it when the player swings at it at the same time
					}
				
				}

				////register with the choppable item (Potatoes 4 As an example)
				_ChoppableParent.HandlePieceChopped();

				foreach(GameObject obj in _PiecesFromChop)
				{
					//active pieces that were tucked in the object as a child.
					obj.transform.parent = _ChoppableParent.transform;	
					obj.SetActive(true);
				}
				//some of the objects may have something that wan't to be pulled out of the original choppable and then put on the chopping block...
				foreach(GameObject obj in _PiecesToReleaseOnChop)
				{
					// Moved out for the same reason; left as children they would stay hidden along
					// with this object.
					obj.transform.parent = _ChoppableParent.transform;
				}
				//inactive colliders - turn them on.
				foreach(Collider col in _CollidersToEnableOnChop)
				{
				
					col.enabled = true;
				}
				////if there are any rigidbodies that we should turn on - like a hambrg
				foreach(Rigidbody rbody in _RigidBodiesToEnableOnChop)
				{
					// Both are needed for the body to fall: non-kinematic hands it to physics, and
					// gravity pulls it down.
					rbody.isKinematic = false;
					rbody.useGravity = true;
				}
				
				
			}
		}
	}
}
