// Job: audio events, music and sound hooks: a pressed object's sound event plays one of its clips
// within its ranges, AudioManager fades a sound in, MusicManager changes and restores the track, and
// the servo and wood-creak hooks sound for the time asked, then stop, and each card cutscene plays
// its own sound.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact builds its scene inside Host.Build and calls Host.Frame once before it acts, then
/// drives public calls and checks the resulting AudioSource state.
/// </summary>
public class AudioTest : EngineTest
{
    /// <summary>
    /// Builds a SimpleAudioEvent whose volume range runs from volume to volume + 0.1 and whose
    /// pitch range is 0.9 to 1.1. For example, Event(0.5f, ...) gives a volume of 0.5 to 0.6, which
    /// is the window the asserts below check.
    /// </summary>
    static SimpleAudioEvent Event(float volume, params AudioClip[] clips)
    {
        var e = ScriptableObject.CreateInstance<SimpleAudioEvent>();
        e.clips = clips;
        e.volume = new RangedFloat(volume, volume + 0.1f);
        e.pitch = new RangedFloat(0.9f, 1.1f);
        return e;
    }

    [Fact]
    public void APressedObjectPlaysOneClipOfItsWeightedEventWithinItsRanges()
    {
        // This clip sits only in the entry with weight 0. The later check that source.clip is one
        // of `clips` would fail if that zero-weight entry were ever picked.
        AudioClip never = Host.MakeAudioClip("never", 1f);
        AudioClip[] clips = { Host.MakeAudioClip("creak1", 1f), Host.MakeAudioClip("creak2", 1f) };
        SimpleAudioEvent creak = Event(0.5f, clips);
        AudioSource source = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            // The composite has two entries: a weight 0 entry holding "never" and a weight 1 entry
            // holding the creak event, so the creak event is the only one that should play.
            var composite = ScriptableObject.CreateInstance<CompositeAudioEvent>();
            composite.Entries = new[]
            {
                new CompositeAudioEvent.CompositeEntry { Event = Event(0.1f, never), Weight = 0f },
                new CompositeAudioEvent.CompositeEntry { Event = creak, Weight = 1f },
            };
            var door = Rooms.Box("Door", Vector3.zero).AddComponent<ButtonInteractable>();
            // The composite is stored in the door's myInteractAudio field, so the click below
            // plays it.
            Set(door, "myInteractAudio", composite);
            // The asserts read this source. They rely on the door's object carrying an AudioSource
            // once ButtonInteractable has been added.
            source = door.GetComponent<AudioSource>();
        });
        Host.Frame();

        // The door box sits at the origin, so a click there presses it.
        Rooms.Click(Vector3.zero);
        Assert.Contains(source.clip, clips);
        Assert.InRange(source.volume, 0.5f, 0.6f);
        Assert.InRange(source.pitch, 0.9f, 1.1f);
        // The clips last 1 second, and pitch changes how long they play: at pitch 0.9 a clip runs
        // about 1.11 s, at 1.1 about 0.91 s. Both lengths fall between the 0.8 s and 1.2 s
        // checkpoints, so the source must still be playing at the first and stopped by the second.
        Host.Run(0.8f);
        Assert.True(source.isPlaying);
        Host.Run(0.4f);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void AudioManagerFadesInAndMusicManagerKeepsTheChosenTrack()
    {
        // The tracks are 60 seconds long, so they cannot end on their own during this test.
        AudioSource ambience = null, menuMusic = null, levelMusic = null;
        AudioClip[] tracks = { Host.MakeAudioClip("forest", 60f), Host.MakeAudioClip("dark", 60f) };
        MusicManager music = null;
        SettingsHolder settings = null;
        Host.Build(() =>
        {
            new GameObject("AudioManager").AddComponent<AudioManager>();
            ambience = new GameObject("Ambience").AddComponent<AudioSource>();
            // The settings menu is in every room; MusicManager follows its opening and closing.
            new GameObject("Settings").AddComponent<SettingBaseMenu>().enabled = false;
            music = new GameObject("Music").AddComponent<MusicManager>();
            menuMusic = music.gameObject.AddComponent<AudioSource>();
            levelMusic = music.gameObject.AddComponent<AudioSource>();
            Set(music, "menuMusic", menuMusic);
            Set(music, "levelMusic", levelMusic);
            Set(music, "baseVolume", 0.8f);
            Set(music, "possibleMusic", new List<AudioClip>(tracks));
            // SettingsHolder gets empty interactables and cameraNodes lists, the same setup the
            // puzzles in these tests use.
            settings = new GameObject("SettingsHolder").AddComponent<SettingsHolder>();
            settings.interactables = new List<InteractableBase>();
            Set(settings, "cameraNodes", new List<CameraNode>());
        });
        Host.Frame();

        // FadeIn starts from volume 0 and rises over 1 second toward the event's range of 0.5 to
        // 0.6. Halfway through, the volume should be roughly half, hence the 0.2 to 0.35 window;
        // after 1.1 s it should be at its target.
        AudioManager.instance.FadeIn(Event(0.5f, Host.MakeAudioClip("wind", 10f)), ambience, 1f);
        Assert.Equal(0f, ambience.volume);
        Host.Run(0.5f);
        Assert.InRange(ambience.volume, 0.2f, 0.35f);
        Host.Run(0.6f);
        Assert.InRange(ambience.volume, 0.5f, 0.6f);
        Assert.True(ambience.isPlaying);

        // ChangeLevelMusic runs as a coroutine on the manager. After 1.2 s the settings must
        // record index 1, the index of tracks[1], and levelMusic must be playing that clip at
        // baseVolume 0.8.
        music.StartCoroutine(music.ChangeLevelMusic(tracks[1], 0.5f, true, false));
        Host.Run(1.2f);
        Assert.Equal(1, settings.MyChosenMusic);
        Assert.Same(tracks[1], levelMusic.clip);
        Assert.True(levelMusic.isPlaying);
        Assert.Equal(0.8f, levelMusic.volume, 2);

        // After SetMusic(0) and a fresh settings.Initialize, the level source is still expected to
        // hold tracks[1].
        music.SetMusic(0);
        settings.Initialize();
        Assert.Same(tracks[1], levelMusic.clip);
    }

    [Fact]
    public void ServoAndCreakSoundForTheTimeAskedAndACallWhileSoundingExtendsIt()
    {
        // Every clip here lasts 0.2 s, shorter than the 0.5 s durations asked for, so how long a
        // sound lasts is set by the hook and not by the clip.
        AudioClip servoClip = Host.MakeAudioClip("servo", 0.2f), creakClip = Host.MakeAudioClip("creak", 0.2f);
        AudioClip cardsClip = Host.MakeAudioClip("cards", 0.2f), startCardsClip = Host.MakeAudioClip("startCards", 0.2f);
        AudioSource servo = null, creak = null;
        Host.Build(() =>
        {
            servo = new GameObject("Servo").AddComponent<AudioSource>();
            var servoSound = servo.gameObject.AddComponent<ServoSound>();
            Set(servoSound, "servoSound", Event(0.5f, servoClip));
            Set(servoSound, "cutsceneCards", Event(0.5f, cardsClip));
            Set(servoSound, "cutsceneStartCards", Event(0.5f, startCardsClip));
            creak = new GameObject("Creak").AddComponent<AudioSource>();
            Set(creak.gameObject.AddComponent<WoodCreakSound>(), "woodCreakSound", Event(0.5f, creakClip));
        });
        Host.Frame();

        // Both hooks start together at time 0, each asked to sound for 0.5 s.
        ServoSound.instance.StartServoSound(0.5f);
        WoodCreakSound.instance.StartWoodSound(0.5f);
        Host.Run(0.3f);
        Assert.Same(servoClip, servo.clip);
        Assert.Same(creakClip, creak.clip);
        // The second servo call comes at 0.3 s, while the first is still sounding. At 0.8 s the
        // servo is expected to be still playing while the creak, asked for once, has stopped. By
        // 1.4 s the servo has stopped as well.
        ServoSound.instance.StartServoSound(0.5f);
        Host.Run(0.5f);
        Assert.True(servo.isPlaying);
        Assert.False(creak.isPlaying);
        Host.Run(0.6f);
        Assert.False(servo.isPlaying);

        // Each card cutscene plays its own sound.
        ServoSound.instance.StartStartCardCutscene();
        // The cutscene calls are checked right after they are made, with no time run between them,
        // so the clip must be swapped at once.
        Assert.Same(startCardsClip, servo.clip);
        ServoSound.instance.StartCardCutscene();
        Assert.Same(cardsClip, servo.clip);
    }
}
