/*
 * Stores an EndCracks reference and an integer index.
 */
using UnityEngine;

public class CrackTrigger : MonoBehaviour
{
    [SerializeField] private EndCracks endCracks;
    public int myIndex;
}
