/*
 * When its animation finishes, enables the screwdriver's Animator.
 */
using UnityEngine;

public class MugBehaviour : MonoBehaviour
{
    [SerializeField] private GameObject newMug;
    [SerializeField] private GameObject screwDriver;

    public void DoneAnimating()
    {
        screwDriver.GetComponent<Animator>().enabled = true;
    }
}
