// Job: interactable controls, the buttons family: a hold button reports true while pressed and
// false on release, a plain button reports each click, a one-way toggle swaps its objects once.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ButtonControlsTest : EngineTest
{
    /// <summary>
    /// Each completion event adds an entry of the form "name:done" here, so the asserts can compare
    /// the exact order of reports.
    /// </summary>
    readonly List<string> reports = new List<string>();

    /// <summary>
    /// Control creates a box with the component, gives it a short interact sound, and subscribes it
    /// to the shared report list.
    /// </summary>
    T Control<T>(string name, Vector3 at) where T : InteractableBase
    {
        T c = Rooms.Box(name, at).AddComponent<T>();
        Set(c, "myInteractAudio", Rooms.Sound());
        c.onInteractableComplete += (done, i) => reports.Add(i.name + ":" + done);
        return c;
    }

    /// <summary>
    /// Hold moves the pointer to the point's screen position, presses, and runs one frame without
    /// releasing, so the caller must call Host.Release itself.
    /// </summary>
    static void Hold(Vector3 worldPoint)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(worldPoint);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
    }

    [Fact]
    public void HoldPlainAndToggleButtonsReportByTheirRules()
    {
        ButtonHoldInteractable hold = null;
        ButtonInteractable plain = null;
        ToggleActive toggle = null;
        GameObject before = null, after = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            hold = Control<ButtonHoldInteractable>("Hold", new Vector3(-2, 0, 0));
            // The hold button travels from z 0 to z 0.2. While held, the asserts expect z above
            // 0.15; after release, below 0.05.
            Set(hold, "startPosition", new Vector3(-2, 0, 0));
            Set(hold, "inPosition", new Vector3(-2, 0, 0.2f));
            plain = Control<ButtonInteractable>("Plain", Vector3.zero);
            toggle = Control<ToggleActive>("Toggle", new Vector3(2, 0, 0));
            before = new GameObject("Before");
            after = new GameObject("After");
            after.SetActive(false);
            Set(toggle, "initialStateRenderers", new List<SpriteRenderer>());
            Set(toggle, "initialStateColliders", new List<Collider>());
            Set(toggle, "initialStateObjects", new List<GameObject> { before });
            Set(toggle, "initialStateInteractables", new List<InteractableBase>());
            Set(toggle, "newStateRenderers", new List<SpriteRenderer>());
            Set(toggle, "newStateColliders", new List<Collider>());
            Set(toggle, "newStateObjects", new List<GameObject> { after });
            Set(toggle, "newStateInteractables", new List<InteractableBase>());
        });
        Host.Frame();

        Hold(hold.transform.position);
        Host.Run(0.5f);
        // Holding reports true once, and releasing adds a single false.
        Assert.Equal(new[] { "Hold:True" }, reports);
        Assert.True(hold.transform.localPosition.z > 0.15f);
        Host.Release();
        Host.Run(0.5f);
        Assert.Equal(new[] { "Hold:True", "Hold:False" }, reports);
        Assert.True(hold.transform.localPosition.z < 0.05f);

        reports.Clear();
        Rooms.Click(plain.transform.position);
        Rooms.Click(plain.transform.position);
        // The plain button reports false on each click, so two clicks give two reports.
        Assert.Equal(new[] { "Plain:False", "Plain:False" }, reports);

        reports.Clear();
        Rooms.Click(toggle.transform.position);
        Rooms.Click(toggle.transform.position);
        // The toggle reports only on its first click. After the second click, Before stays off and
        // After stays on.
        Assert.Equal(new[] { "Toggle:False" }, reports);
        Assert.False(before.activeSelf);
        Assert.True(after.activeSelf);
    }
}
