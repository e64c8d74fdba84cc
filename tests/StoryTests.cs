/*
 * Plays the story level through Story's scene: set-up per Settings.currentLevel, item pick-up,
 * crafting tools from part pairs, drilling and digging, installing items, tutorial hints and the
 * coin door. Tests move the character by sending trigger messages through Story.Enter, Exit and
 * Use. They then advance frames and read back abilities, slot sprites and alphas, billboard state
 * and effect counts. Effect counts are compared against a count taken just before the action, so
 * only that action's copies are measured.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSetUpTests : SceneTest
{
    /// <summary>
    /// The story argument is unused. The display is found by name and the slot's Image colour
    /// returned; an alpha of 1 marks a crafted tool and 0.4 a half-collected one.
    /// </summary>
    private static Color ToolAlpha(Story story, string display, int slot) =>
        GameObject.Find(display).GetComponent<ItemToolDisplay>().transform.Find("Slot" + slot).GetComponent<Image>().color;

    [Fact]
    public void LevelOneOrPastThreeStartsAtTheFirstSpawnAbleOnlyToCarry()
    {
        // Levels 1 and 5 both start at Level_1_Spawn with only canCarry. Host.Reset clears the
        // scene between the two passes.
        foreach (int level in new[] { 1, 5 })
        {
            Host.Reset();
            Settings.currentLevel = level;
            var story = new Story();
            Host.Frame();
            AssertNear(GameObject.Find("Level_1_Spawn").transform.position, story.character.transform.position);
            Assert.True(story.Can("canCarry"));
            Assert.False(story.Can("canInstall") || story.Can("canDrill") || story.Can("canExcavate"));
            Assert.False(story.device.IsFinished());
            // Sixty frames in, the intro cutscene's caption background has begun to show.
            Host.Frames(60);
            Assert.True(story.intro.transform.Find("Background").GetComponent<Image>().color.a > 0);
        }
    }

    [Fact]
    public void LevelTwoCraftsTheWrenchAndSkipsTheFirstLevel()
    {
        // Level 2 sets up as though level 1 were done. The wrench is crafted in slot 6 of both
        // displays, the Level_1 item group is moved to (500,0,500), the level 1 device is
        // finished, and that device shows no hint.
        Settings.currentLevel = 2;
        var story = new Story();
        Host.Frames(2);
        AssertNear(GameObject.Find("Level_2_Spawn").transform.position, story.character.transform.position);
        Assert.True(story.Can("canInstall") && !story.Can("canDrill"));
        Assert.Equal(1, ToolAlpha(story, "ToolWheel", 6).a);
        Assert.Equal(1, ToolAlpha(story, "CraftingMenu", 6).a);
        Assert.Equal(new Vector3(500, 0, 500), GameObject.Find("Items").transform.Find("Level_1").position);
        Assert.True(story.device.IsFinished());
        Assert.Equal(2, Settings.currentLevel);
        story.Enter(story.device.gameObject);
        Host.Frame();
        Assert.Equal("", story.TutorialText);
    }

    [Fact]
    public void LevelThreeAlsoCraftsTheDrillAndFinishesTheSecondDevice()
    {
        Settings.currentLevel = 3;
        var story = new Story();
        // A second device under Level_2_Device is added before the first frame, so set-up finishes
        // both devices.
        Device second = story.Device("Level_2_Device");
        Host.Frames(2);
        AssertNear(GameObject.Find("Level_3_Spawn").transform.position, story.character.transform.position);
        Assert.True(story.Can("canInstall") && story.Can("canDrill") && !story.Can("canExcavate"));
        Assert.Equal(1, ToolAlpha(story, "ToolWheel", 7).a);
        Assert.True(story.device.IsFinished() && second.IsFinished());
        Assert.Equal(3, Settings.currentLevel);
    }

    [Fact]
    public void EndlessModeCraftsAllThreeTools()
    {
        // Endless mode crafts all three tools at the start but leaves the device unfinished.
        var story = new Story(endless: true);
        Host.Frame();
        Assert.True(story.Can("canInstall") && story.Can("canDrill") && story.Can("canExcavate"));
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { 6, 7, 8 }.Select(i => ToolAlpha(story, "ToolWheel", i).a));
        Assert.False(story.device.IsFinished());
    }
}

public class PickUpTests : SceneTest
{
    [Fact]
    public void CollectingAnItemShowsItInTheCarriedSlotAndFillsTheHands()
    {
        var story = new Story();
        Host.Frames(2);
        GameObject item = story.items[0];
        // Standing at the item opens its billboard within 100 frames. F then collects it with one
        // effect, shrinks it to scale zero, closes the billboard and shows its sprite in the
        // carried slot.
        story.Enter(item);
        Host.Frames(100);
        Assert.True(Story.Open(Story.BillboardOf(item)));

        Host.Press(KeyCode.F);
        Host.Frames(100);
        Assert.Equal(1, Count("Fx(Clone)"));
        Assert.False(Story.Open(Story.BillboardOf(item)));
        Assert.Equal(Vector3.zero, item.transform.localScale);
        Image slot = story.carriedItem.transform.Find("Slot0").GetComponent<Image>();
        Assert.True(slot.enabled);
        Assert.Equal(item.GetComponent<Item>().GetImage().sprite, slot.sprite);
        // With the hands full, canCarry is false, so the next item's billboard stays shut.
        Assert.False(story.Can("canCarry"));

        story.Exit(item);
        story.Enter(story.items[1]);
        Host.Frames(100);
        Assert.False(Story.Open(Story.BillboardOf(story.items[1])));
    }
}

public class CraftingTests : SceneTest
{
    [Fact]
    public void TheSecondPartOfEachToolCraftsItAndUnlocksItsAbility()
    {
        var story = new Story();
        Host.Frames(2);
        string[] abilities = { "canInstall", "canDrill", "canExcavate" };
        var wheel = GameObject.Find("ToolWheel").transform;
        var menu = story.craftingMenu.transform;
        // For tool t, the first part fills crafting slot 2t and shows the tool at alpha 0.4 in
        // slot 6 + t of both displays. The second part raises it to 1 and unlocks the ability. For
        // t = 1, DrillPart1 fills slot 2, slot 7 goes to 0.4 and then to 1 with DrillPart2, and
        // canDrill turns on.
        for (int tool = 0; tool < 3; tool++)
        {
            story.Use(story.parts[Story.PartNames[2 * tool]]);
            Assert.Equal("PartImage" + 2 * tool, menu.Find("Slot" + 2 * tool).GetComponent<Image>().sprite.name);
            Assert.Equal("ToolImage" + tool, wheel.Find("Slot" + (6 + tool)).GetComponent<Image>().sprite.name);
            Assert.Equal((0.4f, 0.4f), (wheel.Find("Slot" + (6 + tool)).GetComponent<Image>().color.a, menu.Find("Slot" + (6 + tool)).GetComponent<Image>().color.a));
            Assert.False(story.Can(abilities[tool]));

            story.Use(story.parts[Story.PartNames[2 * tool + 1]]);
            Assert.Equal((1f, 1f), (wheel.Find("Slot" + (6 + tool)).GetComponent<Image>().color.a, menu.Find("Slot" + (6 + tool)).GetComponent<Image>().color.a));
            Assert.True(story.Can(abilities[tool]));
        }
        // A collected part's Component script is disabled.
        Assert.False(story.parts["DrillPart1"].GetComponent<Component>().enabled);
    }

    [Fact]
    public void CPopsTheCraftingMenu()
    {
        var story = new Story();
        // After 60 frames the menu is closed. C opens it within 100 frames and plays the billboard
        // sound.
        Host.Frames(60);
        Assert.False(Story.Open(story.craftingMenu));
        Host.Press(KeyCode.C);
        Host.Frames(100);
        Assert.True(Story.Open(story.craftingMenu));
        Assert.True(GameObject.Find("BillboardSpeaker").GetComponent<AudioSource>().isPlaying);
    }
}

public class DrillAndDigTests : SceneTest
{
    /// <summary>
    /// The rock's billboard sits beside it in RockGroup, and its two pieces start with their
    /// colliders off.
    /// </summary>
    private static GameObject Rock(Story story)
    {
        var group = Story.Make("RockGroup", null);
        var rock = Story.Make("Rock", group, typeof(BoxCollider), typeof(SphereCollider), typeof(ScalePresent), typeof(Breakable));
        rock.tag = "Breakable";
        Set(rock.GetComponent<ScalePresent>(), "isActive", true);
        Set(rock.GetComponent<Breakable>(), "breakAnimation", story.fx);
        Story.Billboard(group);
        for (int i = 0; i < 2; i++)
        {
            Story.Make("Piece" + i, rock, typeof(BoxCollider)).GetComponent<Collider>().enabled = false;
        }
        return rock;
    }

    /// <summary>
    /// Works like Rock, but with Sphere and two Dirt children, and with the treasure set as
    /// revealObject.
    /// </summary>
    private static GameObject Spot(Story story, GameObject treasure)
    {
        var group = Story.Make("DigGroup", null);
        var spot = Story.Make("DiggablePile", group, typeof(BoxCollider), typeof(SphereCollider), typeof(ScalePresent), typeof(Diggable));
        spot.tag = "Diggable";
        Set(spot.GetComponent<Diggable>(), "diggAnimation", story.fx);
        Set(spot.GetComponent<Diggable>(), "revealObject", treasure.transform);
        Story.Billboard(group);
        foreach (string name in new[] { "Sphere", "Dirt0", "Dirt1" })
        {
            Story.Make(name, spot, typeof(BoxCollider)).GetComponent<Collider>().enabled = false;
        }
        return spot;
    }

    [Fact]
    public void DrillingBreaksTheRockOnce()
    {
        // Level 3 grants the drill.
        Settings.currentLevel = 3;
        var story = new Story();
        var rock = Rock(story);
        Host.Frames(2);
        int effects = Count("Fx(Clone)");
        story.Use(rock);
        Assert.Equal(effects + 1, Count("Fx(Clone)"));
        // Breaking leaves every piece with a gravity Rigidbody and an enabled collider, and turns
        // off the rock's colliders and its Breakable.
        Assert.True(rock.transform.Cast<Transform>().All(p => p.GetComponent<Rigidbody>().useGravity && p.GetComponent<Collider>().enabled));
        Assert.False(rock.GetComponent<BoxCollider>().enabled || rock.GetComponent<SphereCollider>().enabled || rock.GetComponent<Breakable>().enabled);

        // The second Use sends no contact, because Story.Enter skips disabled colliders, so no
        // effect is added.
        story.Exit(rock);
        story.Use(rock);
        Assert.Equal(effects + 1, Count("Fx(Clone)"));
    }

    [Fact]
    public void DiggingDropsThePiecesAndRevealsTheItem()
    {
        // Endless mode supplies the excavate ability. The treasure is hidden once the spot has
        // started.
        var story = new Story(endless: true);
        var treasure = Story.Make("Treasure", null);
        var spot = Spot(story, treasure);
        Host.Frames(2);
        Assert.False(treasure.activeSelf);

        int effects = Count("Fx(Clone)");
        story.Use(spot);
        Assert.True(treasure.activeSelf);
        // Only the Dirt pieces fall: Sphere has no Rigidbody, while Dirt1 has one with gravity and
        // an enabled collider.
        Assert.Null(spot.transform.Find("Sphere").GetComponent<Rigidbody>());
        Assert.True(spot.transform.Find("Dirt1").GetComponent<Rigidbody>().useGravity && spot.transform.Find("Dirt1").GetComponent<Collider>().enabled);
        Assert.False(spot.GetComponent<Diggable>().enabled || spot.GetComponent<SphereCollider>().enabled);
        Assert.Equal(effects + 1, Count("Fx(Clone)"));
    }

    [Fact]
    public void WithoutTheAbilityRocksAndSpotsAreNotFocused()
    {
        // At the default level, Use leaves both scripts on and both billboards closed.
        var story = new Story();
        var rock = Rock(story);
        var spot = Spot(story, Story.Make("Treasure", null));
        Host.Frames(2);
        story.Use(rock);
        story.Use(spot);
        Host.Frames(100);
        Assert.True(rock.GetComponent<Breakable>().enabled && spot.GetComponent<Diggable>().enabled);
        Assert.False(Story.Open(Story.BillboardOf(rock)) || Story.Open(Story.BillboardOf(spot)));
    }
}

public class InstallTests : SceneTest
{
    /// <summary>
    /// Level 2 gives canInstall, and the story's device sits under Level_2_Device.
    /// </summary>
    private static Story LevelTwo()
    {
        Settings.currentLevel = 2;
        var story = new Story(deviceParent: "Level_2_Device");
        Host.Frames(2);
        return story;
    }

    /// <summary>
    /// Picks up the item, then installs it at the device. The Exit calls let each next Enter count
    /// as a new contact.
    /// </summary>
    private static void Install(Story story, GameObject item)
    {
        story.Use(item);
        story.Exit(item);
        story.Use(story.device.gameObject);
        story.Exit(story.device.gameObject);
    }

    [Fact]
    public void InstallingPutsTheItemIntoItsDeviceSlotAndFreesTheHands()
    {
        var story = LevelTwo();
        int effects = Count("Fx(Clone)");
        // Item 1 has deviceIndex 1, so its sprite lands in Display1. The effect count rises by
        // two, one for collecting and one for installing.
        Install(story, story.items[1]);
        var display = story.device.transform.parent.Find("Display1").GetComponent<SpriteRenderer>();
        Assert.Equal("ItemImage1", display.sprite.name);
        Assert.Equal(effects + 2, Count("Fx(Clone)"));
        Assert.True(GameObject.Find("InstallSpeaker").GetComponent<AudioSource>().isPlaying);
        Image slot = story.carriedItem.transform.Find("Slot0").GetComponent<Image>();
        Assert.False(slot.enabled);
        Assert.Null(slot.sprite);
        Assert.True(story.Can("canCarry"));
    }

    [Fact]
    public void TheMinigameOpensOnlyAfterThreePartsAndAFourthIsRefused()
    {
        var story = LevelTwo();
        var movement = story.character.GetComponent<PlayerMovement>();
        Install(story, story.items[0]);
        // With one part installed, using the device does not freeze the player.
        story.Use(story.device.gameObject);
        Assert.False(movement.IsFrozen());
        story.Exit(story.device.gameObject);

        Install(story, story.items[1]);
        Install(story, story.items[2]);
        Assert.True(story.device.IsReadyForMinigame());
        story.Use(story.device.gameObject);
        Assert.True(movement.IsFrozen());
        story.Exit(story.device.gameObject);

        // Item 3 has deviceIndex 0, which item 0 already fills. It is picked up but stays carried
        // and appears on no display.
        Install(story, story.items[3]);
        Assert.False(story.Can("canCarry"));
        Assert.Equal("ItemImage3", story.carriedItem.transform.Find("Slot0").GetComponent<Image>().sprite.name);
        Assert.DoesNotContain("ItemImage3", new[] { 0, 1, 2 }.Select(i => story.device.transform.parent.Find("Display" + i).GetComponent<SpriteRenderer>().sprite.name));
    }

    [Fact]
    public void SparksPlayUntilTheDeviceIsFull()
    {
        var story = LevelTwo();
        // Before the device is full, 300 frames give 2 to 5 sparks, each at an anchor position,
        // with the spark speaker playing.
        Host.Frames(300);
        int sparks = Count("Spark(Clone)");
        Assert.InRange(sparks, 2, 5);
        Assert.True(story.device.transform.Find("SparkSpeaker").GetComponent<AudioSource>().isPlaying);
        var anchors = new[] { "Anchor0", "Anchor1" }.Select(a => story.device.transform.parent.Find(a).position).ToList();
        Assert.All(Object.FindObjectsOfType<GameObject>().Where(g => g.name == "Spark(Clone)"), s => Assert.Contains(s.transform.position, anchors));

        for (int i = 0; i < 3; i++)
        {
            Install(story, story.items[i]);
        }
        // Once all three slots are filled, the spark count stays fixed for another 300 frames.
        sparks = Count("Spark(Clone)");
        Host.Frames(300);
        Assert.Equal(sparks, Count("Spark(Clone)"));
    }
}

public class TutorialTests : SceneTest
{
    /// <summary>
    /// Three hundred frames are enough for the intro cutscene to end and deactivate.
    /// </summary>
    private static Story AfterTheIntro()
    {
        var story = new Story();
        Host.Frames(300);
        Assert.False(story.intro.activeSelf);
        return story;
    }

    [Fact]
    public void TimedHintsFollowTheIntro()
    {
        var story = new Story();
        // At 200 frames the intro is still running with no hint. By 400 the movement hint is open
        // and DeviceHint is still inactive; by 550 the find-device hint shows and DeviceHint is
        // active.
        Host.Frames(200);
        Assert.True(story.intro.activeSelf);
        Assert.Equal("", story.TutorialText);
        Host.Frames(200);
        Assert.Equal(EnumsConstans.MOVEMENT_TEXT, story.TutorialText);
        Assert.True(Story.Open(story.tutorial));
        Assert.False(GameObject.Find("DeviceHint") != null);
        Host.Frames(150);
        Assert.Equal(EnumsConstans.FIND_DEVICE_TEXT, story.TutorialText);
        Assert.NotNull(GameObject.Find("DeviceHint"));
    }

    [Fact]
    public void FirstTimeHintsShowOnceEach()
    {
        // Infinite timers keep the timed hints from firing, so only first-visit hints write the
        // text.
        EnumsConstans.MOVEMENT_TIMER_IN = EnumsConstans.FIND_DEVICE_TIMER_IN = Mathf.Infinity;
        var story = AfterTheIntro();
        var rock = Story.Make("Rock", Story.Make("RockGroup", null), typeof(SphereCollider), typeof(Breakable));
        rock.tag = "Breakable";
        var spot = Story.Make("Spot", Story.Make("SpotGroup", null), typeof(SphereCollider), typeof(Diggable));
        spot.tag = "Diggable";
        Host.Frame();

        // Clearing the text first means an empty result shows the hint did not appear again.
        void Visit(GameObject other, string text)
        {
            story.tutorial.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "";
            story.Enter(other);
            Host.Frame();
            Assert.Equal(text, story.TutorialText);
            story.Exit(other);
        }

        // The device gives two first-visit hints in turn, device and then install, each making a
        // hint object active. The third visit shows nothing.
        Visit(story.device.gameObject, EnumsConstans.DEVICE_TUTORIAL_TEXT);
        Assert.NotNull(GameObject.Find("ItemHint"));
        Visit(story.device.gameObject, EnumsConstans.INSTALL_TUTORIAL_TEXT);
        Assert.NotNull(GameObject.Find("ComponentHint"));
        Visit(story.device.gameObject, "");
        Visit(story.items[0], EnumsConstans.ITEM_TUTORIAL_TEXT);
        Visit(story.items[1], "");
        // The rock and spot hints show at the default level, without the drill or excavate
        // ability.
        Visit(rock, EnumsConstans.DRILLING_TUTORIAL_TEXT);
        Visit(rock, "");
        Visit(spot, EnumsConstans.DIGGING_TUTORIAL_TEXT);
        Visit(spot, "");
        Visit(story.parts["WrenchPart_1"], EnumsConstans.COMPONENT_TUTORIAL_TEXT);
        Visit(story.parts["WrenchPart_2"], "");

        // Crafting the wrench shows the crafting hint, and the text still reads it after the drill
        // is crafted as well.
        story.Use(story.parts["WrenchPart_1"]);
        story.Use(story.parts["WrenchPart_2"]);
        Assert.Equal(EnumsConstans.CRAFTING_TUTORIAL_TEXT, story.TutorialText);
        story.Use(story.parts["DrillPart1"]);
        story.Use(story.parts["DrillPart2"]);
        Assert.Equal(EnumsConstans.CRAFTING_TUTORIAL_TEXT, story.TutorialText);
    }

    [Fact]
    public void MinigameReadyAndLevelDoneShowOnceAtTheDevice()
    {
        var story = AfterTheIntro();
        // State 3 at the device gives the minigame hint. After ForceFinish, the next visit gives
        // the level 2 hint.
        Set(story.device, "state", 3);
        story.Enter(story.device.gameObject);
        Host.Frame();
        Assert.Equal(EnumsConstans.MINIGAME_TUTORIAL_TEXT, story.TutorialText);
        story.Exit(story.device.gameObject);
        story.device.ForceFinish();
        story.Enter(story.device.gameObject);
        Host.Frame();
        Assert.Equal(EnumsConstans.LEVEL_2_TUTORIAL, story.TutorialText);
    }

    [Fact]
    public void TheDisplayHidesItselfAndSpaceTogglesIt()
    {
        // With the find-device hint held off, the display is open 100 frames after the intro and
        // hides itself within 200 more. Each Space then toggles it.
        EnumsConstans.FIND_DEVICE_TIMER_IN = Mathf.Infinity;
        var story = AfterTheIntro();
        Host.Frames(100);
        Assert.True(Story.Open(story.tutorial));
        Host.Frames(200);
        Assert.False(Story.Open(story.tutorial));

        Host.Press(KeyCode.Space);
        Host.Frames(60);
        Assert.True(Story.Open(story.tutorial));
        Host.Press(KeyCode.Space);
        Host.Frames(60);
        Assert.False(Story.Open(story.tutorial));
    }
}

public class CoinTests : SceneTest
{
    [Fact]
    public void CoinsSpinAndTheLastOneTakenOpensTheDoorOnce()
    {
        MainCamera();
        var fx = Effect();
        var manager = Make("Coins", (Transform)null, typeof(CoinManager));
        var door = Make("Door");
        Set(manager.GetComponent<CoinManager>(), "door", door.transform);
        Set(manager.GetComponent<CoinManager>(), "openDoorAnim", fx);
        var coins = new[] { 0, 1 }.Select(i => Make("Coin" + i, manager, typeof(SphereCollider), typeof(CoinControl))).ToList();
        coins.ForEach(c => Set(c.GetComponent<CoinControl>(), "coinAnimation", fx));
        var player = Make("Player", (Transform)null, typeof(SphereCollider));
        player.tag = "Player";
        var stranger = Make("Stranger", (Transform)null, typeof(SphereCollider));
        // With 0.5 s frames, one frame turns each coin 45° about z, a rate of 90° per second.
        Host.frameTime = 0.5f;
        Host.Frame();
        Assert.Equal(45, coins[0].transform.localEulerAngles.z, 3);

        // A collider without the Player tag is ignored. The Player collects coin 0, which is
        // destroyed by the next frame, while coin 1 and the door remain.
        coins[0].SendMessage("OnTriggerEnter", stranger.GetComponent<Collider>());
        coins[0].SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Frame();
        Assert.True(coins[0] == null && coins[1] != null && door != null);
        // Taking the last coin destroys the door. That gives three effects in all, matching two
        // coin animations and the door's.
        coins[1].SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Frames(3);
        Assert.True(door == null);
        Assert.Equal(3, Count("Fx(Clone)"));
    }
}
