/*
 * Runs a five-step ordered button puzzle. A correct press advances currentIndex, sets four dials
 * to the pattern stored for that step and lights one more check sprite. A wrong press before
 * completion resets to the first pattern. Presses are matched by their position in the inherited
 * interactables list against sequence. After the fifth correct press the puzzle hooks the current
 * camera node, and leaving that node sends the camera to the base node and starts a fade, while
 * Update eases the dials every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Endpuzzle : PuzzleBase
{
    /// <summary>
    /// Expected interactable indices, in order; five correct presses complete the puzzle.
    /// </summary>
    int[] sequence = new int[5] { 4, 1, 5, 6, 0 };
    int[] sequence1 = new int[4] { 0, 1, 2, 1 };
    int[] sequence2 = new int[4] { 2, 0, 1, 0 };
    int[] sequence3 = new int[4] { 0, 1, 2, 2 };
    int[] sequence4 = new int[4] { 0, 1, 0, 2 };
    int[] sequence5 = new int[4] { 2, 2, 1, 0 };
    int[] sequence6 = new int[4] { 0, 1, 0, 2 };
    /// <summary>
    /// Dial patterns by step: entry k is shown after k correct presses, so six entries cover 0
    /// through 5.
    /// </summary>
    List<int[]> sequences = new List<int[]>();
    [SerializeField] private Transform firstRotate;
    [SerializeField] private Transform secondRotate;
    [SerializeField] private Transform thirdRotate;
    [SerializeField] private Transform fourthRotate;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private List<SpriteRenderer> correct;
    [SerializeField] private Transform arrow;

    int currentIndex = 0;
    float targetRotation1 = 0;
    float currentRotation1 = 0;
    float targetRotation2 = 0;
    float currentRotation2 = 0;
    float targetRotation3 = 0;
    float currentRotation3 = 0;
    float targetRotation4 = 0;
    float currentRotation4 = 0;
    bool isDone;
    bool isRotation = false;
    [SerializeField] Transform door;

    protected override void Start()
    {
        base.Start();
        sequences.Add(sequence1);
        sequences.Add(sequence2);
        sequences.Add(sequence3);
        sequences.Add(sequence4);
        sequences.Add(sequence5);
        sequences.Add(sequence6);
        SetSequence(currentIndex);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Interactables at index 9 or above neither advance nor reset the sequence.
        if (interactables.IndexOf(interactable) >= 9)
        {
            return;
        }
        // Example: with currentIndex 2, only the interactable at index 5 advances it to 3, and any
        // other resets it to 0. Once currentIndex is 5 both branches are skipped, so later presses
        // change nothing.
        if (currentIndex < sequence.Length && interactables.IndexOf(interactable) == sequence[currentIndex])
        {
            currentIndex++;
            if (currentIndex == 5 && !isDone)
            {
                isDone = true;
                // isDone guards this so it is hooked once, and ZoomedOut removes itself on its
                // first call.
                CameraManager3D.instance.currentNode.onNodeSelected += ZoomedOut;
            }
            SetSequence(currentIndex);
        }
        else if (!isDone)
        {
            currentIndex = 0;
            SetSequence(currentIndex);
        }
    }

    void ZoomedOut(bool selected, CameraNode node)
    {
        node.onNodeSelected -= ZoomedOut;
        if (!selected)
        {
            StartCoroutine(OpenDoor());
        }
    }

    IEnumerator OpenDoor()
    {
        isRotation = true;
        CameraManager3D.instance.MoveToBaseNode();
        FadeImage.instance.Fade(1f, 2f, true);
        yield return null;
    }

    void Update()
    {
        // Exponential ease: each frame closes 12·deltaTime of the remaining gap, about 20% at 60
        // fps. When deltaTime exceeds 1/12 s it overshoots the target.
        currentRotation1 += (targetRotation1 - currentRotation1)*Time.deltaTime * 12;
        currentRotation2 += (targetRotation2 - currentRotation2)*Time.deltaTime * 12;
        currentRotation3 += (targetRotation3 - currentRotation3)*Time.deltaTime * 12;
        currentRotation4 += (targetRotation4 - currentRotation4)*Time.deltaTime * 12;
        firstRotate.transform.localEulerAngles = Vector3.forward * currentRotation1;
        secondRotate.transform.localEulerAngles = Vector3.forward * currentRotation2;
        thirdRotate.transform.localEulerAngles = Vector3.forward * currentRotation3;
        fourthRotate.transform.localEulerAngles = Vector3.forward * currentRotation4;
    }

    void SetSequence(int index)
    {
        // Each digit maps to an angle about local Z: 0 gives 60°, 1 gives 0° and 2 gives 120°. Any
        // other value leaves that dial's target unchanged. Example: step 0 uses {0,1,2,1}, giving
        // 60, 0, 120, 0.
        if (sequences[index][0] == 0)
        {
            targetRotation1 = 60;
        }
        else if (sequences[index][0] == 1)
        {
            targetRotation1 = 0;
        }
        else if (sequences[index][0] == 2)
        {
            targetRotation1 = 120;
        }
        if (sequences[index][1] == 0)
        {
            targetRotation2 = 60;
        }
        else if (sequences[index][1] == 1)
        {
            targetRotation2 = 0;
        }
        else if (sequences[index][1] == 2)
        {
            targetRotation2 = 120;
        }
        if (sequences[index][2] == 0)
        {
            targetRotation3 = 60;
        }
        else if (sequences[index][2] == 1)
        {
            targetRotation3 = 0;
        }
        else if (sequences[index][2] == 2)
        {
            targetRotation3 = 120;
        }
        if (sequences[index][3] == 0)
        {
            targetRotation4 = 60;
        }
        else if (sequences[index][3] == 1)
        {
            targetRotation4 = 0;
        }
        else if (sequences[index][3] == 2)
        {
            targetRotation4 = 120;
        }
        // Shows the first currentIndex check sprites and hides the rest, so correct needs at least
        // five entries. This reads the field, not the index argument, though the two are equal at
        // every call here.
        for (int i = 0; i < 5; i++)
        {
            if (i < currentIndex)
            {
                correct[i].enabled = true;
            }
            else
            {
                correct[i].enabled = false;
            }
        }
    }
}
