/*
 * Notifies GameInstance's idle handler, if one is set, with the animator whenever this state is
 * entered.
 */
using UnityEngine;

public class IdleBehavior : StateMachineBehaviour {

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (GameInstance.Instance.HandleIdleAnimationEntered != null) {
			GameInstance.Instance.HandleIdleAnimationEntered (animator);
		}
	}
}
