/*
 * Turns a drag on the Daydream controller touchpad into a single swipe event sent through
 * GameInstance. The first frame of a touch records the start position. Later frames compare the
 * current position with it, and once it has moved at least 0.1 they fire Left, Right, Up or Down
 * and reset, so the touch starts over.
 */
using UnityEngine;



public class ControllerSwipe : MonoBehaviour
{

	private enum TouchState
	{
		NotTouching,
		HasTouched
	}

	Vector2 FirstTouchPos;
	TouchState _State = TouchState.NotTouching;

	void ResetState()
	{
		FirstTouchPos = Vector2.zero;
		_State = TouchState.NotTouching;
	}

	void Update ()
	{
		if (GvrControllerInput.IsTouching && GameInstance.Instance.ControllerSwipeEvent != null) {
				
				if(_State == TouchState.HasTouched){
					Vector2 touchPosition = GvrControllerInput.TouchPos;

					Vector2 delta = touchPosition - FirstTouchPos;

					if(delta.magnitude < .1f){
						return;
					}

					// The larger axis of the movement decides the direction, and a tie goes to the
					// vertical branch.
					if (Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) {
						float sign = Mathf.Sign (delta.x);
						if (sign > 0) {
							GameInstance.Instance.ControllerSwipeEvent (SwipeType.Right);
							ResetState ();
						} else {
							GameInstance.Instance.ControllerSwipeEvent (SwipeType.Left);
							ResetState ();
						}
						
					} else {
						float sign = Mathf.Sign (delta.y);
						if (sign > 0) {
							GameInstance.Instance.ControllerSwipeEvent (SwipeType.Up);
							ResetState ();
						} else {
							GameInstance.Instance.ControllerSwipeEvent (SwipeType.Down);
							ResetState ();
						}
					}
				}
				else{
					FirstTouchPos = GvrController.TouchPos;
					_State = TouchState.HasTouched;
				}
		} else {
			ResetState ();

		}
	}
}
