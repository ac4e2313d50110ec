// Job: 3D room puzzles, paintings, matches, printer and piano: the piano, restored at its
// unfolded paper, takes each four-key tune in turn and shows the next code; a wrong key restarts it.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests MusicPuzzle restored at step 2. A whole tune advances it one step and shows a code. The
/// expected results also show that a wrong key drops the notes played so far.
/// </summary>
public class PaintingPianoTest : EngineTest
{
    [Fact]
    public void TheRestoredPianoAdvancesOnlyOnAWholeTune()
    {
        // These locals start as null and are assigned inside the Build lambda, so the assertions
        // after Build can reach the built objects.
        MusicPuzzle piano = null; TMP_Text screen = null; MeshRenderer paper = null;
        Material butterflyPaper = new Material(Shader.Find("Standard")) { color = Color.red };
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = 1;
            // There are twelve keys at x = i - 5.5, from -5.5 to 5.5 and one unit apart, so their
            // 0.8 colliders never overlap. Their list index is the note number that the sequences
            // and Play use.
            var keys = Enumerable.Range(0, 12).Select(i =>
                (InteractableBase)Rooms.Box("Key" + i, new Vector3(i - 5.5f, 0, 0), 0.8f).AddComponent<PlaySoundInteractable>()).ToList();
            // The paper slot is index 12 and the roll is index 13, so the first twelve entries
            // stay the keys that pianoKeys takes.
            keys.Add(Rooms.Box("PaperSlot", new Vector3(0, 2, 0)).AddComponent<PlaceInteractable>());
            var roll = Rooms.Box("PaperRoll", new Vector3(2, 2, 0)).AddComponent<RotateInteractable>();
            Set(roll, "rotationAxis", Vector3.forward);
            Set(roll, "targetRotation", new Vector3(0, 0, 90));
            Set(roll, "maximumRotation", new Vector3(0, 0, 90));
            keys.Add(roll);
            screen = new GameObject("Screen").AddComponent<TextMeshPro>();
            paper = Rooms.Box("PianoPaper", new Vector3(0, 3, 0)).GetComponent<MeshRenderer>();
            piano = new GameObject("Piano", typeof(Animator), typeof(AudioSource)).AddComponent<MusicPuzzle>();
            piano.interactables = keys;
            Set(piano, "pianoKeys", keys.Take(12).Select(k => k.GetComponent<AudioSource>()).ToList());
            // The sequence entries are indices into interactables, and Play clicks
            // interactables[n].
            Set(piano, "sequence1", new List<int> { 0, 4, 7, 11 });
            Set(piano, "sequence2", new List<int> { 2, 2, 9, 5 });
            Set(piano, "sequenceScroll", Enumerable.Repeat(1, 16).ToList());
            Set(piano, "text", screen);
            Set(piano, "pianoPaper", paper);
            Set(piano, "altMaterial", butterflyPaper);
            Set(piano, "paperTurn", Rooms.Sound());
            Set(piano, "myNode", new GameObject("PianoNode").AddComponent<CameraNode>());
        });
        Host.Frame();
        // The Box material starts white, so red here means the piano has put altMaterial on the
        // paper.
        Assert.Equal(Color.red, paper.material.color);

        piano.CurrentPuzzleStep = 2;
        piano.Initialize();
        Host.Run(2f);
        Assert.False(piano.interactables[13].gameObject.activeSelf);

        void Play(params int[] notes)
        {
            foreach (int n in notes) Rooms.Click(piano.interactables[n].transform.position);
        }

        // Key 6 breaks the tune after 0 and 4, so even though 7 and 11 follow, the step stays 2.
        Play(0, 4, 6, 7, 11);
        Assert.Equal(2, piano.CurrentPuzzleStep);
        // The second 0 is wrong after the first, yet the step still advances. That shows the wrong
        // key starts a new attempt, which 4, 7 and 11 then complete.
        Play(0, 0, 4, 7, 11);
        Assert.Equal(3, piano.CurrentPuzzleStep);
        Assert.Equal("72.0", screen.text);

        // A repeated key (2, 2) counts as two notes in a row.
        Play(2, 2, 9, 5);
        Assert.Equal(4, piano.CurrentPuzzleStep);
        Assert.Equal("85.3", screen.text);
    }
}
