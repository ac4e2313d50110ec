// Job: 2D house puzzles, candle, coffee, alarm: both candles set in their holders and every wick
// lit with the match melt the candle down to the key; the coffee machine brews only once its
// filter is placed, and the brewed cup can then be picked up; the alarm blinks and darkens the
// view until it is stopped, and stays off when its stopped step is restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class HouseCoffeeTest : EngineTest
{
    /// <summary>
    /// The slots of the current test's room; each test refills this field with Rooms.Inventory
    /// while it builds.
    /// </summary>
    List<UIInteractable> slots;

    // Drags the item in a slot onto a spot in the room.
    static void DragOnto(UIInteractable slot, Component spot)
    {
        Rooms.DragFromSlot(slot, spot.transform.position);
        // Waits 0.6 seconds after the drop so the placement has finished before the caller checks
        // the puzzle's step.
        Host.Run(0.6f);
    }

    [Fact]
    public void TheMachineBrewsOnlyWithItsFilter()
    {
        CoffeePuzzle machine = null;
        PickUpInteractable filter = null, cup = null;
        PlaceInteractable holder = null;
        ButtonInteractable button = null;
        SpriteRenderer coffeeSmall = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            slots = Rooms.Inventory(1);
            filter = Rooms.Box("Filter", new Vector3(-3, 0, 0)).AddComponent<PickUpInteractable>();
            filter.Name = "Filter";
            Set(filter, "demoMode", true);
            cup = Rooms.Box("Cup", new Vector3(2, -1, 0)).AddComponent<PickUpInteractable>();
            cup.Name = "Cup";
            holder = Rooms.Box("FilterHolder", new Vector3(0, 1, 0)).AddComponent<PlaceInteractable>();
            holder.ObjectName = "Filter";
            // Placing the filter is what enables the cup listed here, so the cup can be picked up
            // once the brew is done.
            holder.InteractablesToEnable = new List<InteractableBase> { cup };
            holder.RenderersToEnable = new List<Renderer>();
            button = Rooms.Box("Button", new Vector3(2, 1, 0)).AddComponent<ButtonInteractable>();
            coffeeSmall = new GameObject("CoffeeSmall").AddComponent<SpriteRenderer>();
            coffeeSmall.enabled = false;
            machine = new GameObject("Machine", typeof(Animator), typeof(AudioSource)).AddComponent<CoffeePuzzle>();
            // The Animator starts disabled so that the assert after brewing can show that the
            // button press turned it on.
            machine.GetComponent<Animator>().enabled = false;
            machine.interactables = new List<InteractableBase> { holder, button, cup };
            Set(machine, "coffee", (SimpleAudioEvent)Rooms.Sound());
            Set(machine, "cofeeSource", machine.GetComponent<AudioSource>());
            Set(machine, "filter", new GameObject("FilterInMachine").transform);
            Set(machine, "coffeeSmall", coffeeSmall);
        });
        Host.Frame();

        // Without its filter, the button only shakes the holder.
        Press(button);
        Assert.Equal(0, machine.CurrentPuzzleStep);
        Assert.False(coffeeSmall.enabled);

        // Picking up the filter fills the room's only slot, so slots[0] holds the filter for the
        // drag onto the holder.
        Press(filter);
        DragOnto(slots[0], holder);
        Assert.Equal(1, machine.CurrentPuzzleStep);

        Press(button);
        Assert.Equal(2, machine.CurrentPuzzleStep);
        Assert.True(coffeeSmall.enabled);
        Assert.True(machine.GetComponent<Animator>().enabled);

        // The Animator has no controller set here, so the end of the brew is signalled by calling
        // CoffeeDone directly before the cup is clicked.
        machine.CoffeeDone(); // the brewing animation's end
        Press(cup);
        Assert.Equal(3, machine.CurrentPuzzleStep);
        Assert.Contains(cup, InventorySystem.instance.interactables);
    }

    /// <summary>
    /// Clicks the component's world position and then waits half a second, so the step and
    /// inventory asserts that follow see the result.
    /// </summary>
    static void Press(Component c)
    {
        Rooms.Click(c.transform.position);
        Host.Run(0.5f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheAlarmBlinksUntilItIsStopped(bool restored)
    {
        AlarmEffect alarm = null;
        SpriteRenderer lamp = null;
        Image vignette = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            var mood = new GameObject("Mood", typeof(Volume)).AddComponent<MoodEnhancer2D>();
            vignette = new GameObject("Vignette").AddComponent<Image>();
            // The vignette starts at 0.1 alpha. A blinking alarm drives it to 0.3, and both paths
            // of the test expect it back at 0.1 at the end.
            vignette.color = new Color(0, 0, 0, 0.1f);
            Set(mood, "vignette", vignette);
            Set(mood, "flickerImg", new GameObject("Flicker").AddComponent<Image>());
            Set(mood, "postFXVolume", mood.GetComponent<Volume>());
            lamp = new GameObject("Lamp").AddComponent<SpriteRenderer>();
            alarm = new GameObject("Alarm", typeof(Image), typeof(AudioSource)).AddComponent<AlarmEffect>();
            // A red overlay that starts fully transparent; while the alarm blinks its alpha rises
            // above 0.05, and once the alarm stops it is back at 0.
            alarm.GetComponent<Image>().color = new Color(1, 0, 0, 0);
            alarm.interactables = new List<InteractableBase>();
            Set(alarm, "lamp", lamp);
            Set(alarm, "lampRadiance", new GameObject("Radiance").AddComponent<SpriteRenderer>());
            Set(alarm, "alarmSound", (SimpleAudioEvent)Rooms.Sound(30f));
        });
        if (restored) alarm.CurrentPuzzleStep = 1; // the saved step, read before the room starts
        Host.Frame();
        // On the restored path nothing blinks at all, so Initialize with step 1 has to leave the
        // lamp, the sound and both overlays in the stopped state that the shared asserts below
        // check.
        if (restored) alarm.Initialize();
        else
        {
            // At 1.25 seconds into the alarm the sound is playing and both the overlay and the
            // vignette are darkened.
            Host.Run(1.25f);
            Assert.True(alarm.GetComponent<AudioSource>().isPlaying);
            Assert.True(alarm.GetComponent<Image>().color.a > 0.05f);
            Assert.Equal(0.3f, vignette.color.a, 2);
            alarm.StopBlink(); // the power cube's return
        }
        // Both paths meet here: two seconds on, the step holds at 1 with the lamp off, the sound
        // silent and both overlays back at their starting alpha.
        Host.Run(2f);
        Assert.Equal(1, alarm.CurrentPuzzleStep);
        Assert.False(lamp.enabled);
        Assert.False(alarm.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0.1f, vignette.color.a, 2);
        Assert.Equal(0f, alarm.GetComponent<Image>().color.a, 2);
    }

    [Fact]
    public void LightingEveryWickMeltsTheCandleToTheKey()
    {
        CandlePuzzle candles = null;
        List<PickUpInteractable> items = null;
        List<PlaceInteractable> spots = null;
        PickUpInteractable key = null;
        GameObject newCandle = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            // The test relies on click order to fill these three slots: the two candles go into
            // slots 0 and 1 and the match into slot 2.
            slots = Rooms.Inventory(3);
            items = new[] { "Candle", "Candle", "Match" }.Select((name, i) =>
            {
                var item = Rooms.Box(name, new Vector3(i * 2 - 2, -3, 0)).AddComponent<PickUpInteractable>();
                item.Name = name;
                Set(item, "demoMode", true);
                return item;
            }).ToList();
            // Holders 0 and 1 take a candle and wake its wick (4 and 5); wicks 2, 3 and 6 burn already.
            spots = Enumerable.Range(0, 7).Select(i =>
            {
                var spot = Rooms.Box("Spot" + i, new Vector3(i - 3, 1, 0)).AddComponent<PlaceInteractable>();
                spot.ObjectName = i < 2 ? "Candle" : "Match";
                // The wick spots reuse the match, so it stays in slot 2 and the same slot is
                // dragged onto five wicks in turn.
                Set(spot, "reuse", i >= 2);
                spot.InteractablesToEnable = new List<InteractableBase>();
                spot.RenderersToEnable = new List<Renderer>();
                return spot;
            }).ToList();
            spots[0].InteractablesToEnable.Add(spots[4]);
            spots[1].InteractablesToEnable.Add(spots[5]);
            spots[4].enabled = spots[5].enabled = false;
            new GameObject("Matches", typeof(AudioSource)).AddComponent<MatchSound>();
            // MatchSound is looked up again with FindObjectOfType only to give it its sound; it is
            // the only MatchSound in the room.
            Set(Object.FindObjectOfType<MatchSound>(), "matchAudio", Rooms.Sound());
            var keyGo = Rooms.Box("Key", new Vector3(0, 3, 0));
            keyGo.AddComponent<SpriteRenderer>().enabled = false;
            key = keyGo.AddComponent<PickUpInteractable>();
            newCandle = new GameObject("MeltedCandle");
            newCandle.SetActive(false);
            candles = new GameObject("Candles", typeof(AudioSource)).AddComponent<CandlePuzzle>();
            candles.interactables = spots.Cast<InteractableBase>().ToList();
            foreach (string f in new[] { "oldCandle", "middleCandle", "oldFlame", "otherMeltedCandle" })
                Set(candles, f, new GameObject(f));
            Set(candles, "newCandle", newCandle);
            Set(candles, "key", keyGo);
            Set(candles, "meltCandle", Rooms.Sound());
        });
        Host.Frame();

        foreach (PickUpInteractable item in items) Rooms.Click(item.transform.position);
        Host.Run(0.5f);
        // Placing both candles brings the step to 3 before any wick is lit.
        DragOnto(slots[1], spots[1]);
        DragOnto(slots[0], spots[0]);
        Assert.Equal(3, candles.CurrentPuzzleStep);
        // Lighting four of the five wicks still leaves the melted candle inactive; only lighting
        // spot 6 as well brings step 4 and shows it.
        foreach (int wick in new[] { 2, 3, 4, 5 }) DragOnto(slots[2], spots[wick]);
        Assert.False(newCandle.activeSelf);

        DragOnto(slots[2], spots[6]);
        Assert.Equal(4, candles.CurrentPuzzleStep);
        Assert.True(newCandle.activeSelf);
        Rooms.Click(key.transform.position);
        Host.Run(0.5f);
        Assert.Equal(5, candles.CurrentPuzzleStep);
        Assert.Contains(key, InventorySystem.instance.interactables);
    }
}
