/*
 * A Story instance keeps the objects that tests reach directly. Its static helpers build single
 * pieces, such as billboards, cutscenes and slot displays, that other tests reuse. Private fields
 * are wired through Host.SetField, and the names matter: scripts and tests find speakers, hints,
 * spawns, slots and billboards by these exact names. Device can be called again to add a second
 * device, and Enter, Exit and Use act out walking into triggers and pressing F.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what a story level's scene holds for its scripts: the player, the tool parts,
/// the items, the device with its minigame board, the displays, the speakers and the cutscenes.
/// </summary>
public class Story
{
    /// <summary>
    /// Level spawns are placed at height Radius + Hover, which is 22.3, and at x equal to 10 times
    /// the level number.
    /// </summary>
    public const float Radius = 20, Hover = 2.3f;
    public static readonly string[] PartNames = { "WrenchPart_1", "WrenchPart_2", "DrillPart1", "DrillPart2", "ExcavatorPart_1", "ExcavatorPart_2" };

    public GameObject camera, character, fx, spark, tutorial, craftingMenu, carriedItem, intro;
    public Collector collector;
    public Dictionary<string, GameObject> parts = new Dictionary<string, GameObject>();
    public List<GameObject> items = new List<GameObject>();
    public Device device;

    /// <summary>
    /// parent?.transform lets a null parent create a root object. This is the only overload, so a
    /// bare null works here.
    /// </summary>
    public static GameObject Make(string name, GameObject parent, params System.Type[] components) =>
        TitleScreen.Make(name, parent?.transform, components);

    public static Image Picture(string name, GameObject parent)
    {
        var image = Make(name, parent, typeof(Image)).GetComponent<Image>();
        // The sprite takes the image's name, so tests can compare sprite names such as PartImage2.
        image.sprite = new Sprite { name = name };
        return image;
    }

    /// <summary>
    /// The billboard is a sibling of the object it labels, under the same parent, which is where
    /// BillboardOf looks for it.
    /// </summary>
    public static GameObject Billboard(GameObject parent)
    {
        var billboard = Make("Billboard", parent, typeof(ScalePresent));
        billboard.tag = "Billboard";
        Make("Sign", billboard);
        return billboard;
    }

    /// <summary>
    /// Cutscene tests look up FrontImage, BackImage and Background/Text by these names.
    /// </summary>
    public static GameObject Cutscene(string name, string textReference)
    {
        var cutscene = Make(name, null, typeof(Image), typeof(Cutscene));
        Make("FrontImage", cutscene, typeof(RectTransform), typeof(Image));
        Make("BackImage", cutscene, typeof(RectTransform), typeof(Image));
        Make("Text", Make("Background", cutscene, typeof(Image)), typeof(Text));
        Host.SetField(cutscene.GetComponent<Cutscene>(), "textReference", textReference);
        return cutscene;
    }

    /// <summary>
    /// Returns a slot list of the given length, with an Image object only at the used indices and
    /// null elsewhere. Display("ToolWheel", 9, 6, 7, 8) has nulls at 0 to 5 and Slot6 to Slot8 at 6
    /// to 8.
    /// </summary>
    public static ItemToolDisplay Display(string name, int slots, params int[] used)
    {
        var display = Make(name, null, typeof(ItemToolDisplay)).GetComponent<ItemToolDisplay>();
        Host.SetField(display, "displaySlots", Enumerable.Range(0, slots)
            .Select(i => used.Contains(i) ? Make("Slot" + i, display.gameObject, typeof(Image)) : null).ToList());
        return display;
    }

    public Story(bool endless = false, string deviceParent = "Level_1_Device")
    {
        camera = Make("Main Camera", null, typeof(Camera), typeof(CameraPan));
        camera.tag = "MainCamera";
        Make("FPS", null, typeof(Text), typeof(FpsTimer));
        Make("Ground", null, typeof(Curvature));
        fx = Host.MakePrefab(new GameObject("Fx"));
        spark = Host.MakePrefab(new GameObject("Spark"));

        character = Make("Character", null, typeof(CharacterController), typeof(SphereCollider), typeof(Collector), typeof(PlayerMovement));
        character.tag = "Player";
        collector = character.GetComponent<Collector>();
        // The movement script gets the wrapper and its Arms child through private fields.
        var wrapper = Make("CharWrapper", character);
        Host.SetField(character.GetComponent<PlayerMovement>(), "charWrapper", wrapper.transform);
        Host.SetField(character.GetComponent<PlayerMovement>(), "charArms", Make("Arms", wrapper).transform);
        intro = Cutscene("IntroCutscene", "intro");
        Host.SetField(collector, "introCutscene", intro.transform);
        Host.SetField(collector, "isEndlessMode", endless);
        for (int i = 1; i <= 3; i++)
        {
            Make("Level_" + i + "_Spawn", null).transform.position = new Vector3(i * 10, Radius + Hover, 0);
        }

        // TutorialText reads child 0 of child 0, so Panel must stay the first child of the display
        // and Text the first child of Panel.
        tutorial = Make("TutorialDisplay", null, typeof(ScalePresent), typeof(TutorialDisplay));
        Make("Text", Make("Panel", tutorial), typeof(Text));
        foreach (string name in new[] { "DeviceHint", "ItemHint", "ComponentHint" })
        {
            Make(name, null);
        }
        // Tests find speakers by name, such as BeepBupSpeaker and InstallSpeaker.
        foreach (string name in new[] { "CollectSpeaker", "InstallSpeaker", "BillboardSpeaker", "DiggBreakSpeaker", "BeepBupSpeaker" })
        {
            Make(name, null, typeof(AudioSource));
        }

        Display("ToolWheel", 9, 6, 7, 8);
        craftingMenu = Display("CraftingMenu", 9, 0, 1, 2, 3, 4, 5, 6, 7, 8).gameObject;
        craftingMenu.AddComponent<ScalePresent>();
        craftingMenu.AddComponent<CraftingMenu>();
        carriedItem = Display("CarriedItem", 1, 0).gameObject;

        var tools = Make("Tools", null);
        string[] abilities = { "canInstall", "canDrill", "canExcavate" };
        // Parts come in pairs per tool, and i / 2 picks the tool. DrillPart2 at i = 3 gets
        // ToolImage1, tool slot 7 and canDrill, while componentIndex 3 is its own crafting menu
        // slot.
        for (int i = 0; i < PartNames.Length; i++)
        {
            var part = Make(PartNames[i], tools);
            var w = Make("Wrapper", part, typeof(BoxCollider), typeof(SphereCollider), typeof(ScalePresent), typeof(Component));
            w.tag = "Component";
            Host.SetField(w.GetComponent<ScalePresent>(), "isActive", true);
            Billboard(part);
            var component = w.GetComponent<Component>();
            Host.SetField(component, "collectAnimation", fx);
            Host.SetField(component, "componentImage", Picture("PartImage" + i, part));
            Host.SetField(component, "componentIndex", i);
            Host.SetField(component, "toolImage", Picture("ToolImage" + i / 2, part));
            Host.SetField(component, "toolIndex", 6 + i / 2);
            Host.SetField(component, "abilityName", abilities[i / 2]);
            parts[PartNames[i]] = w;
        }

        var itemGroups = Make("Items", null);
        // Items 0 to 2 go under Items/Level_1 and item 3 under Items/Level_2. deviceIndex i % 3
        // gives 0, 1, 2, 0, so item 3 targets the slot that item 0 fills.
        for (int i = 0; i < 4; i++)
        {
            var slot = Make("Item" + i, Make("Level_" + (i < 3 ? 1 : 2), itemGroups));
            var w = Make("Wrapper", slot, typeof(BoxCollider), typeof(SphereCollider), typeof(ScalePresent), typeof(Item));
            w.tag = "Item";
            Host.SetField(w.GetComponent<ScalePresent>(), "isActive", true);
            Billboard(slot);
            Host.SetField(w.GetComponent<Item>(), "collectAnimation", fx);
            Host.SetField(w.GetComponent<Item>(), "itemImage", Picture("ItemImage" + i, slot));
            Host.SetField(w.GetComponent<Item>(), "deviceIndex", i % 3);
            items.Add(w);
        }

        device = Device(deviceParent, endless);
    }

    /// <summary>
    /// A device under its named parent, with its billboard, display slots, spark anchors, a
    /// coloured part, the barrier objects, its outro cutscene, and a PlayerBit minigame board.
    /// </summary>
    public Device Device(string parentName, bool endless = false)
    {
        var parent = Make(parentName, null);
        var d = Make("Device", parent, typeof(BoxCollider), typeof(Device));
        d.tag = "Device";
        Make("SparkSpeaker", d, typeof(AudioSource));
        Billboard(parent);
        var device = d.GetComponent<Device>();
        Host.SetField(device, "installAnimation", fx);
        Host.SetField(device, "electricAnimation", spark);
        Host.SetField(device, "isEndlessMode", endless);
        // Three display slots and two spark anchors, named Display0 to Display2 and Anchor0 to
        // Anchor1, sit under the parent.
        Host.SetField(device, "displaySlots", Enumerable.Range(0, 3).Select(i => Make("Display" + i, parent, typeof(SpriteRenderer))).ToList());
        Host.SetField(device, "animationPos", Enumerable.Range(0, 2).Select(i => Make("Anchor" + i, parent).transform).ToList());
        var lamp = Make("Lamp", parent, typeof(MeshRenderer));
        // The Lamp gets its own material, so the finishing test can read the emission colour set
        // from targetColor.
        lamp.GetComponent<Renderer>().material = new Material { name = "Lamp" };
        Host.SetField(device, "coloredParts", new List<Transform> { lamp.transform });
        device.targetColor = new Color(0, 1, 0);
        // The barrier objects are roots named after the parent, such as Level_2_Device_barrier, so
        // GameObject.Find can check them.
        foreach (string field in new[] { "barrier", "barrierActivate", "nextLevel" })
        {
            Host.SetField(device, field, Make(parentName + "_" + field, null).transform);
        }
        Host.SetField(device, "cutscene", Cutscene(parentName + "_Outro", "outro").transform);

        // The board holds the bit and its spawn at the board origin. It also holds the Minigame,
        // with the bit as its controller, and the Focus and CameraPoint the camera pans to.
        var board = Make("Board", parent);
        var bit = Make("Bit", board, typeof(CharacterController), typeof(PlayerBit));
        Host.SetField(bit.GetComponent<PlayerBit>(), "spawnPoint", Make("BitSpawn", board).transform);
        Host.SetField(bit.GetComponent<PlayerBit>(), "hitAnimation", fx);
        var minigame = Make("Minigame", board, typeof(Minigame)).GetComponent<Minigame>();
        Host.SetField(minigame, "minigameController", bit.transform);
        Host.SetField(minigame, "focusPoint", Make("Focus", board).transform);
        Host.SetField(minigame, "posPoint", Make("CameraPoint", board).transform);
        Host.SetField(device, "minigame", minigame.transform);
        return device;
    }

    public bool Can(string ability)
    {
        // Reads Collector's private abilities object, then the public field on it named by
        // ability. An unknown name throws, because GetField returns null.
        object abilities = typeof(Collector).GetField("abilities", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(collector);
        return (bool)abilities.GetType().GetField(ability).GetValue(abilities);
    }

    /// <summary>
    /// Delivers the trigger contact as the engine's physics would: only while the collider is on.
    /// </summary>
    public void Enter(GameObject other)
    {
        // A disabled collider, such as a broken rock's, therefore gets no second contact.
        if (other.GetComponent<Collider>().enabled)
        {
            character.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        }
    }

    /// <summary>
    /// Exit is sent whatever the collider's state.
    /// </summary>
    public void Exit(GameObject other) => character.SendMessage("OnTriggerExit", other.GetComponent<Collider>());

    /// <summary>
    /// Walks into the object's trigger and presses F.
    /// </summary>
    public void Use(GameObject other)
    {
        // Use leaves the character inside the trigger. Callers send Exit when a later Enter must
        // count as a new contact.
        Enter(other);
        Host.Press(KeyCode.F);
        Host.Frame();
    }

    public string TutorialText => tutorial.transform.GetChild(0).GetChild(0).GetComponent<Text>().text;

    public static bool Open(GameObject popup) => popup.GetComponent<ScalePresent>().IsActive();

    public static GameObject BillboardOf(GameObject wrapper) => wrapper.transform.parent.Find("Billboard").gameObject;
}
