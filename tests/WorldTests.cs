/*
 * Checks the curved world, in which a Curvature on a Ground object bends level blocks and
 * registered elements onto a half circle of radius 20 round the x axis. Movement, ground
 * animation, level effects, clouds and mesh combining are all checked on that bent layout. World
 * builds the common rig, placing the character 22.3 above the axis with its ground contact 2.3
 * lower, on the surface. Tests place objects flat and let the first frame run setup. They then
 * compare against positions worked out with Bent, or against the gravity helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class CurvedWorldTests : SceneTest
{
    /// <summary>
    /// A box-collided block with Stone, Top, Bottom and Side renderers as children: the parts the
    /// ground setup shows, hides or unshadows.
    /// </summary>
    private static GameObject Block(GameObject level, string name, Vector3 position)
    {
        var block = Make(name, level, typeof(BoxCollider));
        block.transform.position = position;
        foreach (string part in new[] { "Stone", "Top", "Bottom", "Side" })
        {
            Make(part, block, typeof(MeshRenderer));
        }
        return block;
    }

    /// <summary>
    /// Expected position of a flat, shifted point once bent. z from 0 to depth maps to an angle
    /// from π down to 0, and y adds to the radius. Worked: z 0 gives (x, 0, −(20 + y)), z = depth/2
    /// gives (x, 20 + y, 0) at the top, and z = depth gives (x, 0, 20 + y).
    /// </summary>
    private static Vector3 Bent(Vector3 p, float depth, float radius = 20)
    {
        float angle = (1 - p.z / depth) * Mathf.PI;
        return new Vector3(p.x, Mathf.Sin(angle) * (radius + p.y), Mathf.Cos(angle) * (radius + p.y));
    }

    [Fact]
    public void AwakeShiftsSnapsStacksAndBendsTheGroundWhenTheFirstBlockIsTheFarthest()
    {
        var ground = Make("Ground", (Transform)null, typeof(Curvature));
        var level = Make("Level1", ground);
        var far = Block(level, "Far", new Vector3(7.1f, 0.1f, 14.3f));
        var near = Block(level, "Near", new Vector3(5, 0, 10));
        var middle = Block(level, "Middle", new Vector3(5, 0, 12.1f));
        var stacked = Block(level, "Stacked", new Vector3(5, 1.6f, 10));
        var twin = Block(level, "Twin", new Vector3(5, 0, 12.1f));
        var tree = Make("Tree");
        tree.transform.position = new Vector3(6, 3, 12.15f);
        tree.transform.rotation = Quaternion.Euler(0, 90, 0);
        Set(ground.GetComponent<Curvature>(), "elements", new List<Transform> { tree.transform });
        Host.Frame();

        // Near (5, 0, 10) has the smallest coordinates and lands at the flat origin. Far, shifted
        // by the same (−5, 0, −10), gives (2.1, 0.1, 4.3) but is expected at flat (2.1, 0, 4.2).
        // Every expected position uses depth 4.3, Far's shifted z before rounding.
        AssertNear(Bent(new Vector3(2.1f, 0, 4.2f), 4.3f), far.transform.position);
        AssertNear(Bent(Vector3.zero, 4.3f), near.transform.position);
        AssertNear(Bent(new Vector3(0, 1.6f, 0), 4.3f), stacked.transform.position);
        // The tree is an element, not a block: shifted the same way, its z 2.15 is expected at
        // 2.1, while x 1 and y 3 stay.
        AssertNear(Bent(new Vector3(1, 3, 2.1f), 4.3f), tree.transform.position);
        // Bending keeps the tree's forward along x and turns its up straight away from the axis,
        // through its own bent position.
        AssertNear(new Vector3(1, 0, 0), tree.transform.rotation * Vector3.forward);
        AssertNear(new Vector3(0, tree.transform.position.y, tree.transform.position.z).normalized, tree.transform.rotation * Vector3.up);
        // Pitch is 90 × (2z/depth − 1). z 0 gives −90, read back as 270; z 4.2 gives about 85.8.
        Assert.Equal(270, near.transform.eulerAngles.x, 1);
        Assert.Equal(90 * (2 * 4.2f / 4.3f - 1), far.transform.eulerAngles.x, 1);

        // Near sits under Stacked: Near's stone is hidden, its top casts no shadow and its
        // collider is off. Stacked keeps its stone, and its collider grows to 5 high.
        Assert.False(near.transform.Find("Stone").gameObject.activeSelf);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, near.transform.Find("Top").GetComponent<MeshRenderer>().shadowCastingMode);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, near.transform.Find("Side").GetComponent<MeshRenderer>().shadowCastingMode);
        Assert.True(stacked.transform.Find("Stone").gameObject.activeSelf);
        // Middle shares its position with Twin; Twin is deactivated and Middle is not marked
        // static.
        Assert.True(near.isStatic && stacked.isStatic && !middle.isStatic);
        Assert.False(near.GetComponent<Collider>().enabled);
        Assert.Equal(5, stacked.GetComponent<BoxCollider>().size.y);
        Assert.False(twin.activeSelf);
    }

    [Fact]
    public void TheGravityHelpersWorkAsWritten()
    {
        var curvature = Make("Ground", (Transform)null, typeof(Curvature)).GetComponent<Curvature>();
        // Gravity at (7, 3, 4) ignores x and points toward the axis: −(0, 3, 4)/5 = (0, −0.6,
        // −0.8). The mid distance is that length, 5, and the radius is 20.
        AssertNear(new Vector3(0, -0.6f, -0.8f), curvature.GetGravityVector(new Vector3(7, 3, 4)));
        Assert.Equal((5f, 20f), (curvature.GetMidDistance(new Vector3(7, 3, 4)), curvature.GetRadius()));
        // CurveYVec keeps x and lays the y part 2 along gravity: 2 × (0, −0.6, −0.8). CurveZVec
        // lays the z part 2 along (0, −0.8, 0.6), gravity turned a quarter turn, giving (0, −1.6,
        // 1.2).
        AssertNear(new Vector3(1, -1.2f, -1.6f), curvature.CurveYVec(new Vector3(0, 3, 4), new Vector3(1, 2, 0)));
        AssertNear(new Vector3(1, -1.6f, 1.2f), curvature.CurveZVec(new Vector3(0, 3, 4), new Vector3(1, 0, 2)));
    }
}

public class MarathonWorldTests : SceneTest
{
    /// <summary>
    /// Four box-collided prefabs per set, named as the set plus Grass, Flowers, Bush and
    /// Rock_blocker, so blockers can be found by name.
    /// </summary>
    private static List<Transform> Prefabs(string set) => new[] { "Grass", "Flowers", "Bush", "Rock_blocker" }
        .Select(n => Host.MakePrefab(new GameObject(set + n, typeof(BoxCollider))).transform).ToList();

    [Fact]
    public void TheGeneratedWorldPlacesPlayerDeviceRocksAndThreeItemsOnGround()
    {
        var ground = Make("Ground", (Transform)null, typeof(Curvature));
        Make("Level", ground);
        var curvature = ground.GetComponent<Curvature>();
        // The generator switch and the prefab lists are written by field name before the first
        // frame.
        Set(curvature, "generateRandom", true);
        foreach (string set in new[] { "prefabs_1", "prefabs_2", "prefabs_3", "prefabs_sugar", "prefabs_ween" })
        {
            Set(curvature, set, Prefabs(set));
        }
        Set(curvature, "prefab_2_unsnow", Prefabs("unsnow")[0]);
        var character = Make("Character");
        var devices = Make("Devices");
        var levelDevices = new[] { 1, 2, 3 }.Select(i => Make("Level_" + i + "_Device", devices)).ToList();
        var items = Make("Items");
        foreach (string kind in new[] { "Regular", "Snow", "Desert", "Sugar" })
        {
            // Every ground kind is parked at x −50, away from the layout, and each diggable one
            // holds a DiggablePile.
            Make("BreakableGround" + kind, (Transform)null, typeof(BoxCollider)).transform.position = new Vector3(-50, 0, 0);
            var dig = Make("DiggableGround" + kind);
            dig.transform.position = new Vector3(-50, 0, 0);
            Make("DiggablePile", dig, typeof(Diggable));
        }
        // Three slots of three wrapped items; three items in all are expected to become curvature
        // elements.
        for (int s = 1; s <= 3; s++)
        {
            var slot = Make("Slot_" + s, items);
            for (int i = 0; i < 3; i++)
            {
                Make("Wrapper", Make("Item" + i, slot));
            }
        }
        Host.Frame();

        string levelName = ground.transform.GetChild(0).name;
        Assert.Contains(levelName, new[] { "Level1", "Level2", "Level3", "LevelSugar", "LevelHalloween" });
        Assert.InRange(ground.transform.GetChild(0).childCount, 900, 2500);
        // No two blockers stand side by side at one height; bent, neighbours lie under 3.7 apart.
        var blockers = ground.transform.GetChild(0).Cast<Transform>().Where(t => t.name.Contains("blocker")).Select(t => t.position).ToList();
        Assert.NotEmpty(blockers);
        Assert.DoesNotContain(blockers, a => blockers.Any(b => a != b && Mathf.Abs(curvature.GetMidDistance(a) - curvature.GetMidDistance(b)) < 0.2f && (a - b).magnitude < 3.7f));
        // True when the point sits at the given height and its x and z are multiples of 2.1 within
        // 0.001. For example, (4.2, 2, −6.3) passes for height 2.
        bool OnCell(Vector3 p, float above) =>
            Mathf.Abs(p.y - above) < 1e-3f && Mathf.Abs(p.x / 2.1f - System.MathF.Round(p.x / 2.1f)) < 1e-3f && Mathf.Abs(p.z / 2.1f - System.MathF.Round(p.z / 2.1f)) < 1e-3f;
        Assert.True(OnCell(character.transform.position, 2));
        // One of the three devices stands on a cell at height 1.4; the other two are parked at
        // (500, 0, 500).
        Assert.Single(levelDevices, d => OnCell(d.transform.position, 1.4f));
        Assert.Equal(2, levelDevices.Count(d => d.transform.position == new Vector3(500, 0, 500)));

        var elements = Get<List<Transform>>(curvature, "elements");
        // The generator is expected to register 10 to 19 breakable grounds and one or two diggable
        // ones as elements. Each pile reveals a Wrapper.
        Assert.InRange(elements.Count(e => e.name.StartsWith("BreakableGround")), 10, 19);
        Assert.Equal(3, elements.Count(e => e.parent != null && e.parent.name.StartsWith("Slot_")));
        var piles = elements.Where(e => e.name.StartsWith("DiggableGround")).Select(e => e.Find("DiggablePile").GetComponent<Diggable>()).ToList();
        Assert.InRange(piles.Count, 1, 2);
        Assert.All(piles, p => Assert.Equal("Wrapper", p.GetRevealObject().name));
    }
}

/// <summary>
/// The curved ground, the camera, and the character with its movement, as a level holds them.
/// </summary>
public class World
{
    public GameObject ground, camera, character, wrapper, arms, contact;
    public PlayerMovement movement;

    public World()
    {
        ground = Story.Make("Ground", null, typeof(Curvature));
        camera = Story.Make("Main Camera", null, typeof(Camera), typeof(PostProcessVolume));
        camera.tag = "MainCamera";
        character = Story.Make("Character", null, typeof(CharacterController), typeof(PlayerMovement));
        // 22.3 is the radius 20 plus 2.3, so the contact set 2.3 below lands on the surface, and
        // GetMidDistance reads 22.3 for the character.
        character.transform.position = new Vector3(0, 22.3f, 0);
        camera.transform.SetParent(character.transform);
        contact = Story.Make("GroundContact", character);
        contact.transform.localPosition = new Vector3(0, -2.3f, 0);
        wrapper = Story.Make("CharWrapper", character);
        arms = Story.Make("Arms", wrapper);
        movement = character.GetComponent<PlayerMovement>();
        // SetField writes the movement component's wrapper and arms fields by name; the tilt, turn
        // and bob asserts read these two transforms.
        Host.SetField(movement, "charWrapper", wrapper.transform);
        Host.SetField(movement, "charArms", arms.transform);
    }
}

public class MovementTests : SceneTest
{
    [Fact]
    public void HeldKeysMoveThePlayerAlongTheCurvedSurface()
    {
        var world = new World();
        var curvature = world.ground.GetComponent<Curvature>();
        Host.Hold(KeyCode.W);
        Host.Frames(60);
        Vector3 p = world.character.transform.position;
        // Holding W keeps the character on its 22.3 circle while it travels toward positive z with
        // x unchanged.
        Assert.Equal(22.3f, curvature.GetMidDistance(p), 1);
        Assert.True(p.z > 10 && p.x == 0);
        // Body pitch is expected to be −72 times gravity's z part, within a degree.
        Assert.InRange(world.character.transform.eulerAngles.x + curvature.GetGravityVector(p).z * 72, -1, 1);
        // Walking forward tilts the wrapper to 345 (−15) and the arms to 330 (−30) about z.
        AssertNear(new Vector3(0, 0, 345), world.wrapper.transform.localEulerAngles);
        AssertNear(new Vector3(0, 0, 330), world.arms.transform.localEulerAngles);

        Host.Hold(KeyCode.W, false);
        Host.Hold(KeyCode.D);
        Host.Frame();
        // Switching to D faces the wrapper to 90 degrees about y within one frame, with a smaller
        // tilt of 348 (−12).
        Assert.Equal((90f, 348f), (world.wrapper.transform.localEulerAngles.y, world.wrapper.transform.localEulerAngles.z));
        Assert.True(world.character.transform.position.x > 0);
        // The wrapper's height is expected to follow a sine bob of amplitude 0.2.
        Assert.Equal(Mathf.Sin(0.05f * 49) * 0.2f, world.wrapper.transform.localPosition.y, 4);

        world.movement.ToggleFreeze();
        p = world.character.transform.position;
        Host.Frames(10);
        Assert.Equal(p, world.character.transform.position);
    }

    [Fact]
    public void TheCameraReturnsToItsStartEveryFiveSeconds()
    {
        var world = new World();
        world.camera.transform.localPosition = new Vector3(0, 3, -6);
        // The first frame records (0, 3, −6) as the start. A camera moved afterwards is left alone
        // for 290 frames and is back at the start within 10 more.
        Host.Frame();
        world.camera.transform.localPosition = new Vector3(1, 1, 1);
        Host.Frames(290);
        Assert.Equal(new Vector3(1, 1, 1), world.camera.transform.localPosition);
        Host.Frames(10);
        Assert.Equal(new Vector3(0, 3, -6), world.camera.transform.localPosition);
    }

    [Fact]
    public void CloudTargetMovesItsCameraAgainstTheMoveOncePastThePadding()
    {
        var world = new World();
        var source = Make("CloudCamera");
        var target = Make("CloudRenderTarget", (Transform)null, typeof(CloudRenderTarget));
        Set(target.GetComponent<CloudRenderTarget>(), "sourceCamera", source.transform);
        Set(target.GetComponent<CloudRenderTarget>(), "character", world.character.transform);
        // Over five idle frames the cloud camera stays at the origin.
        Host.Frames(5);
        Assert.Equal(Vector3.zero, source.transform.position);

        Host.Hold(KeyCode.S);
        Host.Hold(KeyCode.A);
        Host.Frame();
        Vector3 move = world.movement.GetWorldMove() * 0.5f;
        // The cloud camera moves by half the world move with axes swapped: x negated, y taken from
        // z, z taken from y.
        AssertNear(new Vector3(-move.x, move.z, move.y), source.transform.position);
        Assert.True(world.movement.GetDeltaMoved().z > 0);
    }
}

public class AmbienceTests : SceneTest
{
    /// <summary>
    /// Three tiles across the ground's depth; once bent, the middle one of the level at x 0 lies
    /// under the player's ground contact.
    /// </summary>
    private static GameObject Level(World world, string name, float x)
    {
        var level = Make(name, world.ground, typeof(GroundAnimation));
        for (int i = 0; i < 3; i++)
        {
            // Tiles at z 0, 2.1 and 4.2; the middle one, at half the depth, bends to the top,
            // under the contact at (0, 20, 0).
            Make("Tile" + i, level, typeof(BoxCollider)).transform.position = new Vector3(x, 0, 2.1f * i);
        }
        Set(level.GetComponent<GroundAnimation>(), "groundContact", world.contact.transform);
        return level;
    }

    [Fact]
    public void TilesNearThePlayerDipOncePerArrivalAndStaticLevelsStayStill()
    {
        Fps();
        var world = new World();
        var level = Level(world, "Level1", 0);
        var still = Level(world, "Level2", 0);
        // The static level is expected not to dip, though the player stands on it too.
        still.isStatic = true;
        Host.Frame();
        Transform tile = level.transform.GetChild(1);
        Vector3 origin = tile.position, farOrigin = level.transform.GetChild(0).position, stillOrigin = still.transform.GetChild(1).position;
        Assert.True(level.GetComponent<GroundAnimation>().PlayerOnLevel());
        Assert.True(still.GetComponent<GroundAnimation>().PlayerOnLevel());
        Host.Frames(5);
        // After five frames the middle tile has sunk between 0.1 and 0.21 without moving in x,
        // while the end tile and the static level stay put.
        Assert.InRange((tile.position - origin).magnitude, 0.1f, 0.21f);
        Assert.Equal(origin.x, tile.position.x);
        AssertNear(farOrigin, level.transform.GetChild(0).position);
        AssertNear(stillOrigin, still.transform.GetChild(1).position);
        // At 60 fps the timer doubles the dip's frames once measured; the far tile stays still.
        for (int i = 0; i < 60; i++)
        {
            Host.Frame();
            AssertNear(farOrigin, level.transform.GetChild(0).position);
        }
        // By 60 frames the tile is back within 0.05 of its start, and it stays there for 40 more
        // because the player has not arrived again.
        AssertNear(origin, tile.position, 0.05f);
        Host.Frames(40);
        AssertNear(origin, tile.position, 0.05f);

        // At z 5 and frozen, the contact is off this level's tiles.
        world.character.transform.position = new Vector3(0, 22.3f, 5);
        world.movement.ToggleFreeze();
        Host.Frame();
        Assert.False(level.GetComponent<GroundAnimation>().PlayerOnLevel());
    }

    [Fact]
    public void LevelEffectsFollowTheLevelUnderThePlayer()
    {
        Fps();
        var world = new World();
        var profile = new PostProcessProfile();
        var bloom = profile.AddSettings<Bloom>();
        var grading = profile.AddSettings<ColorGrading>();
        world.camera.GetComponent<PostProcessVolume>().profile = profile;
        // Level2 at x 0 is under the player, so every per-level list is read at index 1.
        var levels = new[] { Level(world, "Level1", 10), Level(world, "Level2", 0) };
        var effects = Make("LevelEffects", world.character, typeof(LevelEffects));
        var sun = Make("Sun", effects, typeof(Light), typeof(WorldLighting));
        Set(sun.GetComponent<WorldLighting>(), "lightColors", new List<Color> { new Color(1, 0, 0), new Color(0, 0, 1) });
        var skies = new List<Material> { new Material { name = "Sky1" }, new Material { name = "Sky2" } };
        var particles = new[] { Make("Snow"), Make("Sand") };
        var le = effects.GetComponent<LevelEffects>();
        Set(le, "levels", levels.Select(l => l.transform).ToList());
        Set(le, "particleEffects", particles.Select(p => p.transform).ToList());
        Set(le, "skyboxes", skies);
        Set(le, "colorGrading", new List<float> { 10, 20 });
        Set(le, "bloomIntensity", new List<float> { 1, 3 });
        Set(le, "bloomSoftKnee", new List<float> { 0.2f, 0.4f });
        var tracks = new[] { "AmbientSoundManager", "MusicSoundManager" }.Select(m =>
        {
            var manager = Make(m);
            return new[] { 0, 1 }.Select(i => Make(m + i, manager, typeof(AudioSource)).GetComponent<AudioSource>()).ToList();
        }).SelectMany(t => t).ToList();
        var beep = Make("BeepSpeaker", (Transform)null, typeof(AudioSource)).GetComponent<AudioSource>();
        Settings.bloomfactor = 0.5f;
        Settings.ccFactor = 0;
        Host.Frames(61);

        Assert.Equal(new Color(0, 0, 1), sun.GetComponent<Light>().color);
        Assert.Equal(skies[1], RenderSettings.skybox);
        Assert.True(particles[1].activeSelf && !particles[0].activeSelf);
        // Tracks are listed ambient 0, ambient 1, music 0, music 1; only each manager's second
        // track plays.
        Assert.Equal(new[] { false, true, false, true }, tracks.Select(t => t.isPlaying));
        // Bloom intensity is the level's 3 times bloomfactor 0.5, giving 1.5. The soft knee is
        // taken unscaled, and ccFactor 0 disables colour grading.
        Assert.Equal((true, 1.5f, 0.4f), (bloom.enabled.value, bloom.intensity.value, bloom.softKnee.value));
        Assert.False(grading.enabled.value);

        world.movement.ToggleFreeze();
        Host.Frame();
        // Freezing turns bloom off; the beep speaker stays quiet until K is pressed.
        Assert.False(bloom.enabled.value || beep.isPlaying);
        Host.Press(KeyCode.K);
        Host.Frame();
        Assert.True(beep.isPlaying);
    }
}

public class CloudTests : SceneTest
{
    [Fact]
    public void CloudsDriftFadeOutAndAreReplacedSoTheCountStays()
    {
        var field = Make("Clouds", (Transform)null, typeof(CloudDynamics));
        var prefab = Host.MakePrefab(new GameObject("Cloud", typeof(MeshRenderer)));
        prefab.GetComponent<Renderer>().material = new Material { name = "Cloud" };
        var start = Make("Start", field);
        var end = Make("End", field);
        end.transform.localPosition = new Vector3(1, 0, 0);
        var clouds = field.GetComponent<CloudDynamics>();
        Set(clouds, "cloudPrefabs", new List<Transform> { prefab.transform });
        (clouds.startPoint, clouds.endPoint, clouds.meanVelocity) = (start.transform, end.transform, 0.01f);
        // At 0.02 s per frame, the first frame spawns five clouds scaled between 301 and 601.
        Host.frameTime = 0.02f;
        Host.Frame();

        var spawned = field.transform.Cast<Transform>().Where(t => t.name == "Cloud(Clone)").ToList();
        Assert.Equal(5, spawned.Count);
        Assert.All(spawned, c => Assert.InRange(c.localScale.x, 301, 601));
        // A cloud drawn within a step of the end has already started to fade.
        Assert.All(spawned.Where(c => c.localPosition.x < 1), c => Assert.InRange(c.GetComponent<Renderer>().material.color.a, 0.8f, 0.91f));
        Assert.Equal(0.2f, field.transform.eulerAngles.y, 3);
        float x = spawned[0].localPosition.x;
        Host.Frame();
        // One frame moves a cloud 0.01 along x, the mean velocity, at this frame time.
        Assert.Equal(x + 0.01f, spawned[0].localPosition.x, 4);

        Host.Frames(200);
        // Within 200 frames at least one cloud has faded and been destroyed, yet five remain.
        Assert.Contains(spawned, c => c == null);
        Assert.Equal(5, field.transform.Cast<Transform>().Count(t => t.name == "Cloud(Clone)"));
    }
}

public class MeshCombiningTests : SceneTest
{
    [Fact]
    public void EachGrandchildKeepsItsOwnCombinedMesh()
    {
        // Each Object, a grandchild of the optimizer, is expected to receive its own combined mesh
        // built from its two one-triangle pieces.
        var optimizer = Make("Optimizer", (Transform)null, typeof(MeshOptimizer));
        var group = Make("Group", optimizer);
        var material = new Material { name = "Rock" };
        var objects = new[] { 0, 10 }.Select(offset =>
        {
            var obj = Make("Object" + offset, group);
            obj.transform.position = new Vector3(offset, 0, 0);
            for (int i = 0; i < 2; i++)
            {
                var piece = Make("Piece" + i, obj, typeof(MeshFilter), typeof(MeshRenderer));
                piece.transform.localPosition = new Vector3(0, i, 0);
                piece.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
                piece.GetComponent<Renderer>().material = material;
            }
            return obj;
        }).ToList();
        Host.Frame();

        foreach (var obj in objects)
        {
            Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
            // Vertex 3 is Piece1's first vertex at local y 1. It reads (0, 1, 0) for the object at
            // x 10 as well, so vertices are kept in the object's local space, and the object
            // itself does not move.
            Assert.Equal(new Vector3(0, 1, 0), mesh.vertices[3]);
            // Merged pieces are deactivated, and the object gains a MeshCollider and the pieces'
            // Rock material.
            Assert.False(obj.transform.Find("Piece0").gameObject.activeSelf);
            Assert.NotNull(obj.GetComponent<MeshCollider>());
            Assert.StartsWith("Rock", obj.GetComponent<MeshRenderer>().material.name);
        }
        Assert.Equal(new Vector3(10, 0, 0), objects[1].transform.position);
    }
}
