/*
 * Names the object shown along with a printed text: PrinterPaperBehaviour enables childToEnable
 * on each printout once the paper has come far enough out of the printer.
 */
using UnityEngine;

public class LinkedChild : MonoBehaviour
{
    public GameObject childToEnable;
}
