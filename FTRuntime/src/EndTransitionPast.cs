/*
 * When its animator state exits, hands the loop back to EndLoop's future half.
 */
using UnityEngine;

public class EndTransitionPast : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        FindObjectOfType<EndLoop>().EnableFuture();
    }

}
