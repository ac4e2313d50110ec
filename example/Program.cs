// The host's part, and no more: the build scene list, what each scene entered holds (built from
// the game's own classes, as the scene files would), frames and pointer input through the engine
// stand-in, and a print of what the game did.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static AudioMixer mixer;
    static Slider musicSlider, soundSlider;

    public static void Main()
    {
        // The build order sets the indexes: Intro 0, MainMenu 1, Room 2. The wait below watches
        // for index 1.
        Host.SetBuildScenes("Intro", "MainMenu", "Room");
        Host.OnSceneLoad("Intro", BuildIntro);
        Host.OnSceneLoad("MainMenu", BuildMainMenu);
        Host.OnSceneLoad("Room", BuildRoom);
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[{Time.time,6:0.00}s] scene '{scene.name}' (build index {scene.buildIndex}) loaded and active");

        Host.Boot();
        // Looked up after Boot, once the Intro scene's objects exist.
        Image fade = UnityEngine.Object.FindObjectOfType<FadeImage>().GetComponent<Image>();
        // 7.5 s of frames pass before the fade's alpha is read.
        Host.Run(7.5f);
        Console.WriteLine($"[{Time.time,6:0.00}s] the intro fades to black: alpha {fade.canvasRenderer.GetAlpha():0.00}");
        Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 5f);

        Host.Frame();
        // Setting a new value fires the listeners added in BuildMainMenu, which pass the slider to
        // MainMenu's handlers. The mixer is then read back to show what the handlers wrote.
        musicSlider.value = 0.5f;
        soundSlider.value = 0.25f;
        mixer.GetFloat("MusicVolume", out float music);
        mixer.GetFloat("SFXVolume", out float sfx);
        Console.WriteLine($"[{Time.time,6:0.00}s] menu sliders moved: mixer MusicVolume {music:0.00} dB, SFXVolume {sfx:0.00} dB; saved setting MusicVolume = {Serializer.instance.GetSetting("MusicVolume")}");

        // The load takes effect on a later frame, so two frames are stepped before the room's
        // objects are looked up by name.
        SceneManager.LoadScene("Room");
        Host.Frame();
        Host.Frame();
        var door = GameObject.Find("Door").transform;
        // Buttons 0, 2, 7 and 8 are left alone. Each button's world position is projected through
        // the main camera to the screen point that gets clicked.
        foreach (int i in new[] { 1, 3, 4, 5, 6 })
        {
            Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("Button" + i).transform.position);
            Host.Click(p.x, p.y);
            Console.WriteLine($"[{Time.time,6:0.00}s] clicked button {i} at ({p.x:0}, {p.y:0})");
        }
        // After a second of frames, the door's z angle is printed, followed by anything in
        // Host.Errors.
        Host.Run(1f);
        Console.WriteLine($"[{Time.time,6:0.00}s] the coin box door stands at {door.localEulerAngles.z:0} degrees");
        foreach (Exception e in Host.Errors) Console.WriteLine("error: " + e.Message);
    }

    static void BuildIntro()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        var fade = new GameObject("Fade", typeof(RectTransform), typeof(Image), typeof(FadeImage));
        fade.transform.SetParent(canvas.transform, false);
        var loader = new GameObject("Loader");
        loader.AddComponent<LoadSceneAsync>();
        loader.AddComponent<IntroSceneLoad>();
    }

    static void BuildMainMenu()
    {
        var keep = new GameObject("Keep");
        keep.AddComponent<GameTokenManager>();
        keep.AddComponent<ChapterLoadHelper>();
        var serializer = new GameObject("Serializer").AddComponent<Serializer>();
        serializer.TurnOffSerialiser = false;

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        // Each child gets a RectTransform plus the given types and is parented under the canvas,
        // keeping its local layout.
        GameObject Child(string name, params Type[] types)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
            go.transform.SetParent(canvas.transform, false);
            return go;
        }
        var menu = Child("MainMenu", typeof(AudioSource)).AddComponent<MainMenu>();
        mixer = new AudioMixer();
        musicSlider = Child("MusicSlider", typeof(Slider)).GetComponent<Slider>();
        soundSlider = Child("SoundSlider", typeof(Slider)).GetComponent<Slider>();
        // The starting values are set before the listeners are added, so they don't reach the
        // menu.
        musicSlider.value = soundSlider.value = 1f;
        musicSlider.onValueChanged.AddListener(_ => menu.MusicVolumeChanged(musicSlider));
        soundSlider.onValueChanged.AddListener(_ => menu.SoundVolumeChanged(soundSlider));
        // Set fills the menu's serialized fields by name, as the scene data would; a misspelt name
        // throws.
        Set(menu, "mixer", mixer);
        Set(menu, "musicSlider", musicSlider);
        Set(menu, "soundSlider", soundSlider);
        Set(menu, "fadeBlackImageOveral", Child("FadeOverall", typeof(Image)).GetComponent<Image>());
        Set(menu, "reviewBtn", Child("ReviewButton"));
        Set(menu, "reviewText", Child("ReviewText"));
        Set(menu, "creditsBtn", Child("CreditsButton").transform);
        Set(menu, "creditsText", Child("CreditsText").transform);
        Set(menu, "socialContainer", Child("Social").transform);
    }

    static void BuildRoom()
    {
        // The MainCamera tag lets Camera.main find this camera, and at z -10 it looks at the
        // buttons placed at z 0.
        var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        var input = new GameObject("Input");
        input.AddComponent<InputProcessor>();
        input.AddComponent<InteractionManager>();
        input.AddComponent<CameraRaycast>();

        var click = ScriptableObject.CreateInstance<SimpleAudioEvent>();
        click.clips = new[] { Host.MakeAudioClip("click", 0.3f) };
        var puzzle = new GameObject("CoinBox").AddComponent<CoinBoxPuzzle>();
        Set(puzzle, "door", new GameObject("Door").transform);
        // Nine buttons, Button0 to Button8, sit at x = i - 4, from -4 to 4, one unit apart. They
        // are appended to the puzzle in that order.
        for (int i = 0; i < 9; i++)
        {
            var go = new GameObject("Button" + i, typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource));
            go.transform.position = new Vector3(i - 4, 0, 0);
            go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var button = go.AddComponent<PressButtonInteractable>();
            button.canInteract = true;
            // Every button shares the one click event and its single clip.
            Set(button, "myInteractAudio", click);
            puzzle.interactables.Add(button);
        }
    }

    /// Sets a [SerializeField] field as the scene's data would.
    static void Set(object target, string field, object value)
    {
        // With DeclaredOnly, each GetField call sees only one type's own fields, so the loop
        // climbs the base types to reach private fields declared in a parent. The most derived
        // match wins.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
