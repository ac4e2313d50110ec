// Job: the start. Build scene 0 loads the main menu in the background, plays the intro for 7 s,
// fades to black and only then lets the menu (build scene 1) become the active scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTest : EngineTest
{
    internal static void BuildIntroScene()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var fade = new GameObject("Fade", typeof(RectTransform), typeof(Image), typeof(FadeImage));
        fade.transform.SetParent(canvas.transform, false);
        var loader = new GameObject("Loader");
        loader.AddComponent<LoadSceneAsync>();
        loader.AddComponent<IntroSceneLoad>();
    }

    [Fact]
    public void IntroHandsOverToTheMainMenuAfterItsFade()
    {
        Host.SetBuildScenes("Intro", "MainMenu");
        Host.OnSceneLoad("Intro", BuildIntroScene);
        Host.Boot();
        Image fade = Object.FindObjectOfType<FadeImage>().GetComponent<Image>();

        Host.Run(7.6f);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, fade.canvasRenderer.GetAlpha(), 2);

        Host.Run(0.3f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        Host.Run(0.2f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(fade == null);
    }
}
