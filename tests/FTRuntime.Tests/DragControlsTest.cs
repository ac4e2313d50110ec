// Job: interactable controls, the drags family: a displacement follows the pointer along its
// direction inside its limits and completes once at its goal; an index slider rests on its notches;
// a slide-out moves to its end on a press.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DragControlsTest : EngineTest
{
    /// <summary>
    /// Collects one "name:done" entry per onInteractableComplete event from both displacements and
    /// the slider; the slider part clears it first so that its checks see only the slider's own
    /// reports.
    /// </summary>
    readonly List<string> reports = new List<string>();

    /// <summary>
    /// Builds a box at x = -2 that can travel one unit along +x, from its lower limit at -2 to -1.
    /// It sets the private goalValue to 1 and logs every completion into reports.
    /// </summary>
    DisplaceInteractable Displace(string name, float y)
    {
        var d = Rooms.Box(name, new Vector3(-2, y, 0)).AddComponent<DisplaceInteractable>();
        // Minimum and current are the same point, so every drag starts from the lower limit.
        d.minimalDisplacement = d.currentDisplacement = new Vector3(-2, y, 0);
        d.maximumDisplacement = new Vector3(-1, y, 0);
        d.moveDirection = Vector2.right;
        Set(d, "goalValue", 1f);
        d.onInteractableComplete += (done, i) => reports.Add(i.name + ":" + done);
        return d;
    }

    [Fact]
    public void DragsMoveInsideTheirLimitsAndCompleteAtTheGoal()
    {
        DisplaceInteractable full = null, shortOne = null;
        SlideOutInteractable slide = null;
        IndexSliderInteractable slider = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            full = Displace("Full", 1);
            shortOne = Displace("Short", -1);
            slide = Rooms.Box("Slide", new Vector3(2, 0, 0)).AddComponent<SlideOutInteractable>();
            Set(slide, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(slide, "endPosition", new Vector3(2, 2, 0));
            slider = Rooms.Box("Slider", new Vector3(0, -3, 0)).AddComponent<IndexSliderInteractable>();
            slider.minimalDisplacement = slider.currentDisplacement = new Vector3(0, -3, 0);
            slider.maximumDisplacement = new Vector3(1, -3, 0);
            slider.moveDirection = Vector2.right;
            Set(slider, "moveWhenTap", true);
            slider.onInteractableComplete += (done, i) => reports.Add(i.name + ":" + done);
        });
        // One frame runs the components' start-up before any pointer input arrives.
        Host.Frame();

        // A drag of 30% of the screen width goes well past the one-unit range. The box must stop
        // at -1 and report completion exactly once.
        Rooms.Drag(full.transform, Screen.width * 0.3f);
        Assert.Equal(new[] { "Full:True" }, reports);
        Assert.Equal(-1f, full.transform.localPosition.x, 3);

        // A 5% drag leaves the box between -1.8 and -1.4, short of the goal, so nothing is
        // reported. Dragging back by 30% stops at the lower limit, and reports still holds only
        // Full's entry.
        Rooms.Drag(shortOne.transform, Screen.width * 0.05f);
        Assert.InRange(shortOne.transform.localPosition.x, -1.8f, -1.4f);
        Rooms.Drag(shortOne.transform, -Screen.width * 0.3f);
        Assert.Equal(-2f, shortOne.transform.localPosition.x, 3);
        Assert.Equal(new[] { "Full:True" }, reports);

        // A slider rests on the nearest of its six notches, and a tap moves it one notch on.
        reports.Clear();
        // The range is 0 to 1 with notches 0.2 apart. A 4.5% drag settles on index 2, which is 2 ×
        // 0.2 = 0.4. The tap then gives index 3 at 0.6. Running for half a second lets the slider
        // snap to the notch.
        Rooms.Drag(slider.transform, Screen.width * 0.045f);
        Host.Run(0.5f);
        Assert.Equal(2, slider.CurrentIndex);
        Assert.Equal(0.4f, slider.transform.localPosition.x, 2);
        Rooms.Click(slider.transform.position);
        Host.Run(0.5f);
        Assert.Equal(3, slider.CurrentIndex);
        Assert.Equal(0.6f, slider.transform.localPosition.x, 2);
        // The slider reports while it moves, but with done false, because an index slider never
        // reports done.
        Assert.NotEmpty(reports);
        Assert.All(reports, r => Assert.Equal("Slider:False", r));

        // A click runs the slide-out along its linear curve to y = 2 within 1.5 seconds, and its
        // collider is disabled once it is out.
        Rooms.Click(slide.transform.position);
        Host.Run(1.5f);
        Assert.InRange(slide.transform.localPosition.y, 1.9f, 2f);
        Assert.False(slide.GetComponent<BoxCollider>().enabled);
    }
}
