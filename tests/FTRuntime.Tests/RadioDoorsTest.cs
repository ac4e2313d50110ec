// Job: the radio (RadioInteractable with its RadioSlideInteractable indicator): dragging the dial to a
// station plays its tune and shows its notes, at the variant's own positions.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RadioDoorsTest : EngineTest
{
    RadioInteractable dial;
    RadioSlideInteractable indicator;
    AudioClip houseTrack;
    GameObject harvey;

    void BuildRadio(int variant)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var view = new GameObject("Radio View").AddComponent<Camera2DView>();
            view.transform.position = cam.transform.position;
            var cameras = cam.gameObject.AddComponent<CameraManager2D>();
            Set(cameras, "startView", view);
            Set(cameras, "curve", new AnimationCurve());
            Set(cameras, "curveBack", new AnimationCurve());
            Set(cameras, "fadeImage", new GameObject("Fade", typeof(Image)).GetComponent<Image>());
            foreach (string arrow in new[] { "rightArrow", "leftArrow", "UpArrow", "DownArrow" })
                Set(cameras, arrow, new GameObject(arrow, typeof(Image)));

            var rose = new GameObject("Rose Old").AddComponent<RoseOldPuzzle>();
            harvey = new GameObject("Harvey");
            harvey.SetActive(false);
            Set(rose, "rose", new GameObject("Rose").transform);
            Set(rose, "harvey", harvey);
            Set(rose, "view", view);

            var letter = new GameObject("Letter", typeof(TextMeshPro));
            dial = Rooms.Box("Dial", Vector3.zero).AddComponent<RadioInteractable>();
            dial.gameObject.AddComponent<AudioSource>();
            dial.moveDirection = Vector2.right;
            dial.maximumDisplacement = Vector3.right;
            indicator = Rooms.Box("Indicator", new Vector3(0, 2, 0)).AddComponent<RadioSlideInteractable>();
            indicator.maximumDisplacement = Vector3.right;
            Set(indicator, "draaiKnop", dial);
            Set(dial, "indicator", indicator);
            Set(dial, "visual", new GameObject("Visual").transform);
            Set(dial, "smallRadio", new GameObject("Small Radio").transform);
            Set(dial, "letterPrefab", letter);
            Set(dial, "myView", view);
            Set(dial, "myInteractAudio", Rooms.Sound());
            houseTrack = Host.MakeAudioClip("house", 30f);
            Set(dial, "Housetrack", houseTrack);
            foreach (string clip in new[] { "FamilyJazztune", "WhiteDoorDiscoTrack", "TPWPianoMainTheme", "harveyTheme" })
                Set(dial, clip, Host.MakeAudioClip(clip, 30f));
        });
        Host.Frame();
    }

    /// Drags the dial sideways by a fraction of its range, holds it there a moment and lets go.
    void Turn(float fraction)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(dial.transform.position);
        float pixels = fraction * Screen.width / 8f;
        int steps = Mathf.CeilToInt(Mathf.Abs(pixels) / 2f);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 0; i < steps; i++)
        {
            p.x += pixels / steps;
            Host.Pointer(p.x, p.y);
            Host.Frame();
        }
        Host.Run(0.5f);
        Host.Release();
        Host.Run(0.5f);
    }

    string[] Notes() => dial.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    [Theory]
    [InlineData(0, 0.5f, 0.19f)]
    [InlineData(1, 0.19f, 0.5f)]
    public void TheDialPlaysTheStationsOfTheVariant(int variant, float station, float elsewhere)
    {
        BuildRadio(variant);
        Turn(elsewhere);
        Assert.Empty(Notes());

        Turn(station - elsewhere);
        AudioSource tune = dial.GetComponent<AudioSource>();
        Assert.Same(houseTrack, tune.clip);
        Assert.True(tune.isPlaying);
        Assert.Equal(station, indicator.GetCurrentValue(), 2);
        Assert.NotEmpty(Notes());
        Assert.StartsWith(string.Concat(Notes()), "AGAB");

        Turn(0.62f - station);
        Assert.True(harvey.activeSelf);
        Turn(0.1f);
        Assert.False(harvey.activeSelf);
    }
}
