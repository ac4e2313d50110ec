/*
 * A PuzzleBase with a single empty step. Start builds the step list and starts ActivateSave.
 * ActivateSave polls every 0.1 s until build index 8 is active, waits one frame, marks step 1 as
 * reached and autosaves to the AutoSave folder when a Serializer exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EmptyPuzzle : PuzzleBase {

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        base.Start();
        puzzleStepMethods = new List<System.Action>();

        puzzleStepMethods.Add(LoadStep1);

        StartCoroutine(ActivateSave());
    }

    private void LoadStep1() {
    }

    private IEnumerator ActivateSave() {

        while (SceneManager.GetActiveScene().buildIndex != 8) {
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;

        CurrentPuzzleStep = 1;

        if (Serializer.instance != null) {
            Serializer.instance.FolderName = "AutoSave";
            Serializer.instance.SaveAllData();
        }
    }

    public override void Initialize() {
        base.Initialize();
        // Replays the steps up to CurrentPuzzleStep, so it needs the list that Start builds and a
        // step no greater than 1.
        for (int i = 0; i < CurrentPuzzleStep; i++) {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
    }
}
