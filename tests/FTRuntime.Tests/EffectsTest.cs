// Job: the rooms' visual effects: the screen fade (FadeImage), a flicker and a camera shake with its
// animation hook (FlickerRedLight, CameraShake, SubwooferShake), the Flash clips (MeshLoader, SwfClipController),
// and the cutout mask's stencil material.
using System.Collections.Generic;
using FTRuntime;
using UnityEngine;
using UnityEngine.UI;
using VLB;
using Xunit;

public class EffectsTest : EngineTest
{
    [Fact]
    public void TheScreenFadeRunsInHalfASecondEvenWhenTheGameIsPaused()
    {
        FadeImage fade = null;
        Host.Build(() => fade = new GameObject("Fade", typeof(RectTransform), typeof(Image)).AddComponent<FadeImage>());
        Host.Frame();
        // With timeScale at 0, scaled time stands still. The fade can reach half at 0.25 seconds
        // and full at 0.5 seconds only if it counts unscaled time.
        Time.timeScale = 0;
        FadeImage.instance.Fade(1, 0.5f, true);
        CanvasRenderer screen = fade.GetComponent<Image>().canvasRenderer;
        Assert.InRange(screen.GetAlpha(), 0f, 0.1f);
        Host.Run(0.25f);
        Assert.InRange(screen.GetAlpha(), 0.4f, 0.6f);
        Host.Run(0.25f);
        Assert.Equal(1f, screen.GetAlpha(), 3);
    }

    [Fact]
    public void TheRedLightFlickersUntilStoppedAndTheSubwooferShakesTheCameraBriefly()
    {
        FlickerRedLight red = null;
        Renderer tank = null, glass = null;
        Camera cam = null;
        Host.Build(() =>
        {
            cam = Rooms.Camera3D();
            cam.gameObject.AddComponent<CameraShake>();
            red = new GameObject("Alarm", typeof(Light), typeof(VolumetricLightBeam), typeof(VolumetricDustParticles)).AddComponent<FlickerRedLight>();
            red.GetComponent<Light>().color = Color.white;
            tank = Rooms.Box("Tank", Vector3.zero).GetComponent<Renderer>();
            // The tank has two materials, and the second glows blue. The asserts read
            // tank.materials, the renderer's own material instances.
            tank.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            tank.sharedMaterials[1].SetColor("_EmissionColor", Color.blue);
            glass = Rooms.Box("Glass", Vector3.zero).GetComponent<Renderer>();
            Set(red, "tankRenderer", tank);
            Set(red, "tankGlass", glass);
        });
        Host.Frame();
        // The coroutine is started by hand. After one frame the light is red, the second material
        // glows red × 5 and the dust is off. After half a second the light is back to white and
        // the glow to blue.
        red.StartCoroutine(red.FlickerRed());
        Host.Frame();
        Assert.Equal(Color.red, red.GetComponent<Light>().color);
        Assert.Equal(Color.red * 5, tank.materials[1].GetColor("_EmissionColor"));
        Assert.False(red.GetComponent<VolumetricDustParticles>().enabled);
        Host.Run(0.5f);
        Assert.Equal(Color.white, red.GetComponent<Light>().color);
        Assert.Equal(Color.blue, tank.materials[1].GetColor("_EmissionColor"));
        // Clearing activated ends the flicker: a second later the light is still white and the
        // dust particles are back on.
        red.activated = false;
        Host.Run(1f);
        Assert.Equal(Color.white, red.GetComponent<Light>().color);
        Assert.True(red.GetComponent<VolumetricDustParticles>().enabled);

        // TinyShake moves the camera off its local origin on the next frame and puts it back
        // within half a second.
        new GameObject("Subwoofer").AddComponent<SubwooferShake>().TinyShake();
        Host.Frame();
        Assert.NotEqual(Vector3.zero, cam.transform.localPosition);
        Host.Run(0.5f);
        Assert.Equal(Vector3.zero, cam.transform.localPosition);
    }

    /// <summary>
    /// Builds a 10 fps clip with one sequence of `frames` frames. Each frame has its own mesh named
    /// "Frame" plus its index and one Standard material, so the test can tell from the mesh name
    /// which frame is shown.
    /// </summary>
    static SwfClipAsset Clip(int frames)
    {
        var clip = ScriptableObject.CreateInstance<SwfClipAsset>();
        clip.FrameRate = 10;
        clip.Sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        var sequence = new SwfClipAsset.Sequence();
        for (int i = 0; i < frames; i++)
            sequence.Frames.Add(new SwfClipAsset.Frame { CachedMesh = new Mesh { name = "Frame" + i }, Materials = new[] { new Material(Shader.Find("Standard")) } });
        clip.Sequences.Add(sequence);
        return clip;
    }

    [Fact]
    public void MeshLoaderShowsABakedFrameAndAPlayedClipStopsAtItsEnd()
    {
        MeshLoader loader = null;
        SwfClipController controller = null;
        SwfClipAsset asset = Clip(5);
        Host.Build(() =>
        {
            loader = new GameObject("Still", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<MeshLoader>();
            loader.Clip = asset;
            var anim = new GameObject("Stream", typeof(MeshFilter), typeof(MeshRenderer), typeof(SwfClip));
            anim.GetComponent<SwfClip>().clip = asset;
            controller = anim.AddComponent<SwfClipController>();
            controller.autoPlay = false;
        });
        Host.Frame();
        // Frame 2 of five shows mesh "Frame2", and the tint goes into the renderer's property
        // block under the tint shader property.
        loader.Frame = 2;
        loader.Tint = new Color(1, 1, 1, 0.5f);
        loader.LoadMesh();
        Assert.Equal("Frame2", loader.GetComponent<MeshFilter>().sharedMesh.name);
        var block = new MaterialPropertyBlock();
        loader.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        Assert.Equal(new Color(1, 1, 1, 0.5f), block.GetColor(FTRuntime.Internal.SwfUtils.TintShaderProp));
        // Frame 5 is past the last index, 4, so the mesh and the materials are both cleared.
        loader.Frame = 5;
        loader.LoadMesh();
        Assert.Null(loader.GetComponent<MeshFilter>().sharedMesh);
        Assert.Empty(loader.GetComponent<MeshRenderer>().sharedMaterials);

        var stopped = new List<SwfClipController>();
        controller.OnStopPlayingEvent += stopped.Add;
        // At 10 fps, 0.25 seconds reaches frame 2. By 0.75 seconds the clip has stopped on its
        // last frame, 4, and the stop event has fired exactly once.
        controller.Play(true);
        Host.Run(0.25f);
        Assert.Equal(2, controller.clip.currentFrame);
        Assert.True(controller.isPlaying);
        Host.Run(0.5f);
        Assert.Equal(4, controller.clip.currentFrame);
        Assert.True(controller.isStopped);
        Assert.Equal(new[] { controller }, stopped);
    }

    [Fact]
    public void TheCutoutMaskDrawsWithOneStencilMaterialHowEverOftenItIsAsked()
    {
        CutoutMaskUI cutout = null;
        Host.Build(() => cutout = new GameObject("Cutout").AddComponent<CutoutMaskUI>());
        // Reading materialForRendering twice returns the same instance, and its stencil comparison
        // is NotEqual.
        Material first = cutout.materialForRendering;
        Assert.Equal((float)UnityEngine.Rendering.CompareFunction.NotEqual, first.GetFloat("_StencilComp"));
        Assert.Same(first, cutout.materialForRendering);
    }
}
