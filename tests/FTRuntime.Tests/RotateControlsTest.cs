// Job: interactable controls, the rotations family: a dial turned by the pointer past its target
// angle completes once and one turned short does not; a crank adds up its turn over several grabs.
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
        Host.Build(() =>
        {
            Rooms.Camera3D();
            past = Rotate("Past", new Vector3(-2, 0, 0));
            shortOne = Rotate("Short", new Vector3(0, 0, 0));
            crank = Dial<RotateReleaseInteractable>("Crank", new Vector3(2, 0, 0));
        });
        Host.Frame();

        Turn(past.transform, 130);
        Turn(shortOne.transform, 45);
        Assert.Equal(new[] { "Past:True" }, reports);
        Assert.Equal(90f, past.transform.localEulerAngles.z, 1);
        Assert.InRange(shortOne.GetCurrentRotation(), 40f, 50f);

        for (int grab = 0; grab < 8; grab++) Turn(crank.transform, 100);
        Assert.Equal(new[] { "Past:True", "Crank:True" }, reports);
    }
}
