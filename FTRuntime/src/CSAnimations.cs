/*
 * Holds an inspector-assigned chess node Transform and defines no behaviour.
 */
using UnityEngine;

public class CSAnimations : MonoBehaviour
{
    [SerializeField] Transform chessNode;
}
