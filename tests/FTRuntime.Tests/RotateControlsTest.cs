// Job: interactable controls, the rotations family: a dial turned by the pointer past its target
// angle completes once and one turned short does not; a crank adds up its turn over several grabs,
// a snapping dial rests on its stops, a key must be turned twice round in one grab. A crank starts at
// its own angle, and a long frame turns it forward.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RotateControlsTest : EngineTest
{
    readonly List<string> reports = new List<string>();

    T Dial<T>(string name, Vector3 at) where T : InteractableBase
    {
        T d = Rooms.Box(name, at).AddComponent<T>();
        Set(d, "rotationAxis", Vector3.forward);
        d.onInteractableComplete += (done, i) => reports.Add(i.name + ":" + done);
        return d;
    }

    RotateInteractable Rotate(string name, Vector3 at)
    {
        var r = Dial<RotateInteractable>(name, at);
        Set(r, "targetRotation", new Vector3(0, 0, 90));
        Set(r, "maximumRotation", new Vector3(0, 0, 180));
        return r;
    }

    /// Grabs the object right of its centre and turns the pointer around it by the given degrees.
    static void Turn(Transform t, float degrees)
    {
        Vector3 c = Camera.main.WorldToScreenPoint(t.position);
        float r = Camera.main.WorldToScreenPoint(t.position + Vector3.right * 0.2f).x - c.x;
        Host.Pointer(c.x + r, c.y);
        Host.Press();
        Host.Frame();
        int steps = Mathf.CeilToInt(Mathf.Abs(degrees) / 5f);
        for (int i = 1; i <= steps; i++)
        {
            float a = degrees * i / steps * Mathf.Deg2Rad;
            Host.Pointer(c.x + r * Mathf.Cos(a), c.y + r * Mathf.Sin(a));
            Host.Frame();
        }
        Host.Run(0.5f);
        Host.Release();
        Host.Frame();
    }

    [Fact]
    public void TurnsPastTheTargetCompleteAndShortOnesDoNot()
    {
        RotateInteractable past = null, shortOne = null;
        RotateReleaseInteractable crank = null;
        KeyRotateInteractable key = null;
        RotateSnapInteractable snap = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            past = Rotate("Past", new Vector3(-2, 0, 0));
            shortOne = Rotate("Short", new Vector3(0, 0, 0));
            crank = Dial<RotateReleaseInteractable>("Crank", new Vector3(2, 0, 0));
            key = Dial<KeyRotateInteractable>("Key", new Vector3(0, -2, 0));
            Set(key, "hinge", new GameObject("Hinge").transform);
            snap = Dial<RotateSnapInteractable>("Snap", new Vector3(-2, -2, 0));
            Set(snap, "maximumRotation", new Vector3(0, 0, 180));
            Set(snap, "amountOptions", 5);
            snap.targetIndex = 2;
        });
        Host.Frame();

        Turn(past.transform, 130);
        Turn(shortOne.transform, 45);
        Assert.Equal(new[] { "Past:True" }, reports);
        Assert.Equal(90f, past.transform.localEulerAngles.z, 1);
        Assert.InRange(shortOne.GetCurrentRotation(), 40f, 50f);

        // A snapping dial rests on the nearest of its five stops and is right only on its target stop.
        Turn(snap.transform, 30);
        Host.Run(0.5f);
        Assert.False(snap.isCorrect);
        Assert.Equal(45f, snap.transform.localEulerAngles.z, 0);
        Turn(snap.transform, 50);
        Host.Run(0.5f);
        Assert.True(snap.isCorrect);
        Assert.Equal(90f, snap.transform.localEulerAngles.z, 0);

        // A crank turned in short grabs adds them up to its two full turns.
        for (int grab = 0; grab < 8; grab++) Turn(crank.transform, 100);
        Assert.Equal(new[] { "Past:True", "Crank:True" }, reports);

        // A key turned one and a half times springs back; turned twice round in one grab, it opens.
        Turn(key.transform, 540);
        Host.Run(1f);
        Assert.Equal(0f, key.transform.localEulerAngles.z, 1);
        Turn(key.transform, 760);
        Assert.Equal(new[] { "Past:True", "Crank:True", "Key:True" }, reports);
    }

    [Fact]
    public void ACrankStartsAtItsOwnAngleAndALongFrameStillTurnsItForward()
    {
        RotateReleaseInteractable crank = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            crank = Dial<RotateReleaseInteractable>("Crank", Vector3.zero);
            crank.transform.localRotation = Quaternion.Euler(0, 0, 30);
        });
        Host.Frame();
        Host.Frame();
        Assert.Equal(30f, crank.transform.localEulerAngles.z, 1);

        // Grabbed at 30 degrees, the pointer moves to 90 in one frame of a twentieth of a second.
        Vector3 c = Camera.main.WorldToScreenPoint(crank.transform.position);
        float r = Camera.main.WorldToScreenPoint(crank.transform.position + Vector3.right * 0.2f).x - c.x;
        Host.Pointer(c.x + r * Mathf.Cos(30 * Mathf.Deg2Rad), c.y + r * Mathf.Sin(30 * Mathf.Deg2Rad));
        Host.Press();
        Host.Frame();
        Host.Pointer(c.x, c.y + r);
        Host.Frame(1f / 20);
        Assert.InRange(crank.transform.localEulerAngles.z, 60f, 70f);
    }
}
