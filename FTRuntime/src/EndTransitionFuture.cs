/*
 * When its animator state exits, hands the loop over to EndLoop's past half.
 */
using UnityEngine;

public class EndTransitionFuture : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        FindObjectOfType<EndLoop>().EnablePast();
    }

}
