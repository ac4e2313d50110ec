// Job: developer tools that write or record: ScreenshotMaker's capture keys, SavePosRots'
// recording of a moving transform, and MeshToSprite cutting a mesh's quads into a PNG sprite at the
// scale of its largest quad.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DevToolsTest : EngineTest
{
    static void Tap(KeyCode key)
    {
        Host.Key(key, true);
        Host.Frame();
        Host.Key(key, false);
        Host.Frame();
    }

    [Fact]
    public void ScreenshotKeysCaptureUnderTheNumberedStoreName()
    {
        Host.SetBuildScenes("Menu");
        Host.OnSceneLoad("Menu", () => new GameObject("Screenshots").AddComponent<ScreenshotMaker>());
        Host.Boot();
        Host.SetScreen(1920, 1080);
        Host.Frame();

        Tap(KeyCode.Alpha2);
        Tap(KeyCode.Q);
        Assert.Single(Host.Screenshots);
        Assert.EndsWith(Path.Combine("TPW_Store_Screenshots", "TPW-Menu-1920x1080-2.png"), Host.Screenshots[0]);
        Assert.True(File.Exists(Host.Screenshots[0]));
    }

    [Fact]
    public void SavePosRotsRecordsTheMovingTransform()
    {
        SavePosRots recorder = null;
        Host.Build(() => recorder = new GameObject("Falling part").AddComponent<SavePosRots>());
        for (int i = 1; i <= 4; i++)
        {
            Host.Frame(0.0125f);
            recorder.transform.localPosition = new Vector3(0, -i, 0);
        }
        Assert.Equal(5, recorder.positions.Count);
        Assert.Equal(new Vector3(0, -3, 0), recorder.positions[4]);
        Assert.Equal(recorder.positions.Count, recorder.rotations.Count);
    }

    [Fact]
    public void MeshToSpriteWritesTheQuadsAsOnePngPerCall()
    {
        var texture = new Texture2D(4, 4);
        texture.SetPixels(Enumerable.Repeat(Color.red, 16).ToArray());
        // Two quads side by side, each a unit square showing a 2x2-pixel patch of the texture.
        var mesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 1), new Vector3(1, 1), new Vector3(0, 0), new Vector3(1, 0),
                               new Vector3(1, 1), new Vector3(2, 1), new Vector3(1, 0), new Vector3(2, 0) },
            uv = new[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f),
                         new Vector2(0.25f, 0.25f), new Vector2(0.75f, 0.25f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f) },
        };
        mesh.uv2 = new Vector2[8];
        mesh.colors = Enumerable.Repeat(Color.white, 8).ToArray();
        MeshToSprite cutter = null;
        Host.Build(() =>
        {
            var go = new GameObject("Quads", typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().sharedMesh = mesh;
            cutter = go.AddComponent<MeshToSprite>();
            cutter.BigTexture = texture;
        });

        string folder = Path.Combine(Application.dataPath, "Resources", "Sprites", "DevToolsTest");
        try
        {
            cutter.CreateSprite("DevToolsTest");
            cutter.CreateSprite("DevToolsTest");
            Assert.Equal(new[] { "DevToolsTest 1.png", "DevToolsTest 2.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            byte[] png = File.ReadAllBytes(Path.Combine(folder, "DevToolsTest 1.png"));
            // The image spans both quads: two units at the texture's two pixels a unit.
            Assert.Equal(4, png[19]);
            Assert.Equal(2, png[23]);

            // Of three quads, the tall middle one has the longest side and sets the pixels a unit:
            // one, so the 3.5 x 2 mesh gives a 4 x 2 image.
            mesh.vertices = new[] { new Vector3(0, 1), new Vector3(1, 1), new Vector3(0, 0), new Vector3(1, 0),
                                    new Vector3(1, 2), new Vector3(2, 2), new Vector3(1, 0), new Vector3(2, 0),
                                    new Vector3(2, 1), new Vector3(3.5f, 1), new Vector3(2, 0), new Vector3(3.5f, 0) };
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(0.75f, 0), new Vector2(0, 0.75f), new Vector2(0.75f, 0.75f),
                              new Vector2(0, 0), new Vector2(0.25f, 0), new Vector2(0, 0.5f), new Vector2(0.25f, 0.5f),
                              new Vector2(0, 0), new Vector2(0.75f, 0), new Vector2(0, 0.5f), new Vector2(0.75f, 0.5f) };
            mesh.uv2 = new Vector2[12];
            mesh.colors = Enumerable.Repeat(Color.white, 12).ToArray();
            cutter.CreateSprite("DevToolsTest");
            png = File.ReadAllBytes(Path.Combine(folder, "DevToolsTest 3.png"));
            Assert.Equal(4, png[19]);
            Assert.Equal(2, png[23]);

            // A texture twice as tall as it is wide: the tall quad's half of it is two pixels high,
            // so the 1 x 2 quad gives a 1 x 2 image.
            cutter.BigTexture = new Texture2D(2, 4);
            cutter.BigTexture.SetPixels(Enumerable.Repeat(Color.red, 8).ToArray());
            mesh.vertices = new[] { new Vector3(0, 2), new Vector3(1, 2), new Vector3(0, 0), new Vector3(1, 0) };
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f) };
            mesh.uv2 = new Vector2[4];
            mesh.colors = Enumerable.Repeat(Color.white, 4).ToArray();
            cutter.CreateSprite("DevToolsTest");
            png = File.ReadAllBytes(Path.Combine(folder, "DevToolsTest 4.png"));
            Assert.Equal(1, png[19]);
            Assert.Equal(2, png[23]);
        }
        finally
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
