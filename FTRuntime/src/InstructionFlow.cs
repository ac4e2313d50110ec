/*
 * Exposes a TMP text reference as a public field, with no behaviour of its own.
 */
using UnityEngine;
using TMPro;

public class InstructionFlow : MonoBehaviour
{
    public TMP_Text talkText;
}
