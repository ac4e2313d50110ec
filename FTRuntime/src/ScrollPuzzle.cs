/*
 * Runs a one-step puzzle around the scroll. Picking up a coin (any PickUpInteractable) moves it to
 * step 1. On Initialize, each step already reached is replayed from puzzleStepMethods to rebuild
 * saved progress. At step 1, the scroll is set fully open and completed, and the first
 * interactable is hidden. One frame after Start, the listed text meshes get a changed stencil
 * setting on their materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScrollPuzzle : PuzzleBase
{
    [SerializeField]
    private GameObject mask;
    [SerializeField]
    private GameObject scroll;
    [SerializeField]
    private PickUpInteractable coin;
    [SerializeField]
    private ScrollDisplaceInteractable scrollInteractable;
    [SerializeField]
    private List<MeshRenderer> textRenderers;

    public override void Initialize()
    {
        base.Initialize();
        // CurrentPuzzleStep counts the steps already reached, so step 1 replays LoadStep1 at index
        // 0.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    private void LoadStep1()
    {
        scrollInteractable.SetCurrentValue(1);
        scrollInteractable.enabled = false;
        interactables[0].enabled = false;

        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        interactables[0].transform.GetChild(0).gameObject.SetActive(false);
        scroll.GetComponent<ScrollDisplaceInteractable>().Complete();
    }

    protected override void Start()
    {
        // The list is built before base.Start, so it is ready whenever Initialize replays steps.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        
        base.Start();
        StartCoroutine(DelayMaterialChanges());
    }

    private IEnumerator DelayMaterialChanges()
    {
        yield return null;
        // Only the second text has its markup-parsed text written back as plain text, before its
        // material is changed.
        textRenderers[1].GetComponent<TMP_Text>().text = textRenderers[1].GetComponent<TMP_Text>().GetParsedText();
        foreach(MeshRenderer renderer in textRenderers)
        {
            Material mate = renderer.GetComponent<TMP_Text>().fontMaterial;
            // The material's stencil comparison property is set to 6; the material is then
            // assigned back and the mesh rebuilt, so the change shows in the same frame.
            mate.SetFloat("_StencilComp", 6);
            renderer.GetComponent<TMP_Text>().material = mate;
            renderer.GetComponent<TMP_Text>().ForceMeshUpdate();
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PickUpInteractable)
        {
            CurrentPuzzleStep = 1;
        }
    }
}
