// Job: interactable controls, the switches family: a flick switch toggles on a press (a one-way
// switch only once), a valve held long enough turns fully and completes, a push snap reports its snap.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SwitchControlsTest : EngineTest
{
    /// <summary>
    /// One entry per onInteractableComplete, in firing order, as "name:done", e.g. "Valve:True".
    /// </summary>
    readonly List<string> reports = new List<string>();

    T Control<T>(string name, Vector3 at) where T : InteractableBase
    {
        T c = Rooms.Box(name, at).AddComponent<T>();
        c.onInteractableComplete += (done, i) => reports.Add(i.name + ":" + done);
        return c;
    }

    static Vector3 Screen(Vector3 worldPoint) { return Camera.main.WorldToScreenPoint(worldPoint); }

    [Fact]
    public void SwitchesToggleAndValvesCompleteByTheirRules()
    {
        FlickSwitchInteractable once = null, multi = null;
        WaterValveInteractable valve = null;
        PushSnapInteractable push = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            once = Control<FlickSwitchInteractable>("Once", new Vector3(-3, 0, 0));
            multi = Control<FlickSwitchInteractable>("Multi", new Vector3(-1.5f, 0, 0));
            // Only multi has onlyOnce cleared. once keeps the component's default, and the asserts
            // expect just one report from its two presses.
            Set(multi, "onlyOnce", false);
            valve = Control<WaterValveInteractable>("Valve", new Vector3(0, 0, 0));
            Set(valve, "faucetOpen", Rooms.Sound());
            push = Control<PushSnapInteractable>("Push", new Vector3(2, 0, 0));
            // The push snap starts at its minimal displacement (2, 0, 0) and may move at most 1
            // unit up, along moveDirection.
            push.minimalDisplacement = push.currentDisplacement = new Vector3(2, 0, 0);
            push.maximumDisplacement = new Vector3(2, 1, 0);
            push.moveDirection = Vector2.up;
        });
        Host.Frame();

        Rooms.Click(once.transform.position);
        Rooms.Click(once.transform.position);
        Rooms.Click(multi.transform.position);
        Rooms.Click(multi.transform.position);
        Host.Run(0.5f);
        // multi reports each press and ends false after two toggles, while once stays true, tilted
        // 30° on x.
        Assert.Equal(new[] { "Once:True", "Multi:True", "Multi:True" }, reports);
        Assert.True(once.CurrentState);
        Assert.Equal(30f, once.transform.localEulerAngles.x, 1);
        Assert.False(multi.CurrentState);

        reports.Clear();
        Vector3 p = Screen(valve.transform.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        // Holding the valve for 1 s is enough for a full 360° turn and a single true report.
        Host.Run(1f);
        Host.Release();
        Host.Frame();
        Assert.Equal(new[] { "Valve:True" }, reports);
        Assert.Equal(360f, valve.rotation);

        reports.Clear();
        p = Screen(push.transform.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        // Ten steps of 2% of the screen height move the pointer 20% of the height upward in all.
        // The snap reports false during the drag.
        for (int i = 1; i <= 10; i++) { Host.Pointer(p.x, p.y + UnityEngine.Screen.height * 0.02f * i); Host.Frame(); }
        Assert.Equal(new[] { "Push:False" }, reports);
        Host.Release();
        Host.Run(1f);
        // After release the snap returns to localPosition.y = 0.
        Assert.Equal(0f, push.transform.localPosition.y, 2);
    }
}
