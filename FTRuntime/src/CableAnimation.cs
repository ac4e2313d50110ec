/*
 * Makes the cable fall by enabling its Animator in FallCable.
 */
using UnityEngine;

public class CableAnimation : MonoBehaviour
{
    [SerializeField] Animator cableAnim;
    [SerializeField] Animator brokenCableAnim;

    public void FallCable(){
        cableAnim.enabled = true;
    }
}
