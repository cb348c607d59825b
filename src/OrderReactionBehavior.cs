/*
 * Passes the animator to GameInstance's handlers, if they are set, when this state is entered and
 * when it is exited, so listeners can tell when the reaction starts and ends.
 */
using UnityEngine;

public class OrderReactionBehavior : StateMachineBehaviour {

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (GameInstance.Instance.HandleOrderReactionAnimationComplete != null) {
			GameInstance.Instance.HandleOrderReactionAnimationComplete (animator);
		}
	}

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (GameInstance.Instance.HandleOrderReactionAnimationEntered != null) {
			GameInstance.Instance.HandleOrderReactionAnimationEntered (animator);
		}
	}
}
