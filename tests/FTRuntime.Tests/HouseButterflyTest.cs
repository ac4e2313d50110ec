// Job: 2D house puzzles, bee and butterfly: a press on the variant's insect (bee or butterfly)
// sends it flying and wakes the vase; then the rose bounces at the first two presses and the
// third sends the variant's insect off it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseButterflyTest : EngineTest
{
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheThirdPressOnTheRoseSendsTheVariantsInsectOff(int tokenId)
    {
        VaseButterflyPuzzle vase = null;
        ButtonInteractable rose = null, flyer = null, otherFlyer = null;
        ButterflyFlyPuzzle fly = null;
        Animator butterfly = null, bee = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = tokenId;
            rose = Rooms.Box("Rose", Vector3.zero).AddComponent<ButtonInteractable>();
            butterfly = new GameObject("Butterfly", typeof(AudioSource)).AddComponent<Animator>();
            bee = new GameObject("Bee", typeof(AudioSource)).AddComponent<Animator>();
            butterfly.enabled = bee.enabled = false;
            // The flying pair: each insect's button beside its animated sprite, in its own group.
            GameObject Group(string name, Transform parent = null)
            {
                var g = new GameObject(name);
                g.transform.SetParent(parent, false);
                return g;
            }
            GameObject flyButterfly = Group("ButterflyGroup"), flyBee = Group("BeeGroup", Group("BeeOuter").transform);
            var buttons = new[] { flyButterfly, flyBee }.Select((g, i) =>
                Rooms.Box(g.name + "Button", new Vector3(i * 2 - 1, 2, 0), 0.5f, g.transform).AddComponent<ButtonInteractable>()).ToList();
            flyer = buttons[tokenId == 1 ? 0 : 1];
            otherFlyer = buttons[tokenId == 1 ? 1 : 0];
            fly = new GameObject("Fly").AddComponent<ButterflyFlyPuzzle>();
            fly.interactables = buttons.Cast<InteractableBase>().ToList();
            foreach (var (field, g) in new[] { ("myAnim", flyButterfly), ("beeAnim", flyBee) })
                Set(fly, field, Group(field, g.transform).AddComponent<AudioSource>().gameObject.AddComponent<Animator>());
            Set(fly, "otherButterfly", Group("OtherButterfly", Group("OtherButterflyGroup").transform).AddComponent<SpriteRenderer>());
            Set(fly, "otherBee", Group("OtherBee", Group("OtherBeeGroup").transform).AddComponent<SpriteRenderer>());
            Set(fly, "oldBee", Group("OldBee").AddComponent<SpriteRenderer>());
            Set(fly, "beeSound", (SimpleAudioEvent)Rooms.Sound());
            Set(fly, "butterflySound", (SimpleAudioEvent)Rooms.Sound());
            vase = new GameObject("Vase").AddComponent<VaseButterflyPuzzle>();
            vase.interactables = new List<InteractableBase> { rose };
            Set(vase, "myAnim", butterfly);
            Set(vase, "beeAnim", bee);
            Set(vase, "beeSound", (SimpleAudioEvent)Rooms.Sound());
            Set(vase, "butterflySound", (SimpleAudioEvent)Rooms.Sound());
        });
        Host.Frame();

        // Before the vase is activated the rose does nothing.
        Press(rose, 1.2f);
        Assert.False(otherFlyer.gameObject.activeInHierarchy);
        Press(flyer, 0.5f);
        Assert.Equal(1, fly.CurrentPuzzleStep);
        Press(rose, 0.1f);
        Press(rose, 1.2f); // while the rose still bounces, a press does not count
        Press(rose, 1.2f);
        Assert.False(vase.wasActivated);

        Press(rose, 1.5f);
        Assert.True(vase.wasActivated);
        Animator flies = tokenId == 1 ? butterfly : bee, stays = tokenId == 1 ? bee : butterfly;
        Assert.True(flies.enabled);
        Assert.True(flies.gameObject.activeSelf);
        Assert.False(stays.gameObject.activeSelf);
        Assert.True(flies.transform.localPosition.x > 1f);
    }

    static void Press(Component c, float wait)
    {
        Rooms.Click(c.transform.position);
        Host.Run(wait);
    }
}
