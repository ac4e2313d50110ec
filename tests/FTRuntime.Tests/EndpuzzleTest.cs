// Job: finale, the rotating sequences (Endpuzzle): each right button in the order turns the dials to
// the next sequence and lights a mark, a wrong one starts over; solved, zooming out fades to black.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndpuzzleTest : EngineTest
{
    [Fact]
    public void TheRightOrderLightsEveryMarkAndZoomingOutFades()
    {
        Endpuzzle puzzle = null; CameraManager3D rig = null; CameraNode baseNode = null;
        List<ButtonInteractable> buttons = null; List<SpriteRenderer> marks = null;
        Transform[] dials = null; Image fade = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            // The rig starts at the panel node two units out. Zooming out has to return it to the
            // base node at z = -5.
            baseNode = Rooms.Node("Base", new Vector3(0, 0, -5));
            CameraNode panelNode = Rooms.Node("PanelNode", new Vector3(0, 0, -2));
            rig = Rooms.Cameras3D(baseNode);
            rig.currentNode = panelNode;
            fade = new GameObject("Fade", typeof(Image)).GetComponent<Image>();
            fade.gameObject.AddComponent<FadeImage>();

            // Ten buttons in a row from x = -4.5 to 4.5, one unit apart.
            buttons = Enumerable.Range(0, 10).Select(i => Rooms.Box("Button" + i, new Vector3(i - 4.5f, 0, 0)).AddComponent<ButtonInteractable>()).ToList();
            marks = Enumerable.Range(0, 5).Select(i => new GameObject("Mark" + i).AddComponent<SpriteRenderer>()).ToList();
            dials = Enumerable.Range(0, 4).Select(i => new GameObject("Dial" + i).transform).ToArray();
            puzzle = new GameObject("Endpuzzle").AddComponent<Endpuzzle>();
            puzzle.interactables = buttons.Cast<InteractableBase>().ToList();
            Set(puzzle, "cameraNodes", new List<CameraNode>());
            Set(puzzle, "firstRotate", dials[0]);
            Set(puzzle, "secondRotate", dials[1]);
            Set(puzzle, "thirdRotate", dials[2]);
            Set(puzzle, "fourthRotate", dials[3]);
            Set(puzzle, "correct", marks);
        });
        // Three seconds let the puzzle turn the four dials to the first sequence before any click.
        Host.Run(3f);

        // The first sequence {0, 1, 2, 1} shows 60, 0, 120, 0 degrees; after button 4 the second shows 120, 60, 0, 60.
        Assert.Equal(new[] { 60f, 0f, 120f, 0f }, dials.Select(d => Mathf.Round(d.localEulerAngles.z)));
        // Button 4 is the first right press. The dials turn to the second sequence and the first
        // mark lights.
        Rooms.Click(buttons[4].transform.position);
        Host.Run(1f);
        Assert.Equal(new[] { 120f, 60f, 0f, 60f }, dials.Select(d => Mathf.Round(d.localEulerAngles.z)));
        Assert.True(marks[0].enabled);

        // Button 9 is wrong. The dials go back to the first sequence and every mark goes dark,
        // even with button 3 clicked after it.
        Rooms.Click(buttons[9].transform.position);
        Rooms.Click(buttons[3].transform.position);
        Host.Run(1f);
        Assert.Equal(new[] { 60f, 0f, 120f, 0f }, dials.Select(d => Mathf.Round(d.localEulerAngles.z)));
        Assert.DoesNotContain(marks, m => m.enabled);

        // The full order 4, 1, 5, 6, 0 lights all five marks, and the screen is not yet black.
        foreach (int i in new[] { 4, 1, 5, 6, 0 }) Rooms.Click(buttons[i].transform.position);
        Host.Run(1f);
        Assert.All(marks, m => Assert.True(m.enabled));
        Assert.NotEqual(Color.black, fade.color);

        // Scrolling down zooms the rig out to the base node. Within 2.5 seconds the fade image is
        // black and its alpha is above 0.9.
        Host.Scroll(-1);
        Host.Run(2.5f);
        Assert.Same(baseNode, rig.currentNode);
        Assert.Equal(Color.black, fade.color);
        Assert.True(fade.canvasRenderer.GetAlpha() > 0.9f);
    }
}
