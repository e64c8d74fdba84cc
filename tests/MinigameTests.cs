/*
 * Drives the minigame parts through the Host frame loop and checks what they produce: the device's
 * board and camera pan, the PlayerBit and PlayerControl movers, the scrolling Lane, the SlideCube
 * puzzle, level completion, Cutscene fades and the FpsTimer. Tests build the objects a script
 * reads, either by hand or through Story, and wire private fields with Set. They then alternate
 * held or pressed keys with frames and assert positions, alphas or counts. SceneTest restores the
 * Settings and EnumsConstans statics, so a level set here does not carry into the next test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MinigameBoardTests : SceneTest
{
    [Fact]
    public void TheDeviceOpensAndClosesTheBoardWithTheCameraPan()
    {
        // Level 2 with a Level_2_Device parent gives the device the board layout it expects. The
        // camera, CameraPoint and Focus are then placed so the pan has a known start and end.
        Settings.currentLevel = 2;
        var story = new Story(deviceParent: "Level_2_Device");
        Transform board = story.device.transform.parent.Find("Board");
        Transform bit = board.Find("Bit");
        story.camera.transform.position = new Vector3(0, 30, -10);
        board.Find("CameraPoint").position = new Vector3(5, 25, 0);
        board.Find("Focus").position = new Vector3(5, 20, 5);
        Host.Frames(2);
        // Other tests use state 3 for a device that is ready for its minigame, so this skips the
        // three installs.
        Set(story.device, "state", 3);
        // The board's height before opening is the baseline for the 0.7 rise checked later and for
        // its return.
        float lowered = board.localPosition.y;
        Vector3 point = board.Find("CameraPoint").position, focus = board.Find("Focus").position;

        story.Use(story.device.gameObject);
        Assert.True(story.character.GetComponent<PlayerMovement>().IsFrozen());
        Assert.True(GameObject.Find("BeepBupSpeaker").GetComponent<AudioSource>().isPlaying);
        // The toggle keeps the player frozen. The 60 frames that follow give the camera pan and
        // the board rise time to finish.
        story.device.ToggleMinigame();
        Assert.True(story.character.GetComponent<PlayerMovement>().IsFrozen());
        Host.Frames(60);
        AssertNear(point, story.camera.transform.position);
        // The camera faces from CameraPoint toward Focus: (5,20,5) minus (5,25,0) is (0,-5,5),
        // which normalises to about (0,-0.707,0.707).
        AssertNear((focus - point).normalized, story.camera.transform.rotation * Vector3.forward);
        Assert.Equal(0.7f, board.localPosition.y - lowered, 4);
        Assert.True(Story.Open(Story.BillboardOf(story.device.gameObject)));
        Host.Hold(KeyCode.D);
        Host.Frames(6);
        // Holding D moves the bit along local x at 15 units per second. At the default 1/60 s
        // frame that FpsTimerTests reads as 60 fps, 6 frames give 15 × 0.1 = 1.5.
        Assert.Equal(15f * 6 / 60, bit.localPosition.x, 3);

        // Sixteen frames at 1/30 s change the frame rate the FpsTimer sees before the board
        // closes, with D still held.
        Host.frameTime = 1f / 30f;
        Host.Frames(16);
        // Closing the board and waiting 60 frames unfreezes the player, returns the camera to its
        // start and lowers the board to its baseline.
        story.device.ToggleMinigame();
        Host.Frames(60);
        Assert.False(story.character.GetComponent<PlayerMovement>().IsFrozen());
        AssertNear(new Vector3(0, 30, -10), story.camera.transform.position);
        Assert.Equal(lowered, board.localPosition.y, 4);
        Host.Frames(6);
        // D is still held, yet the bit stays at x 0, its BitSpawn at the board origin, so closing
        // both respawns and stops it.
        Assert.Equal(0, bit.localPosition.x, 3);
    }
}

public class MinigameTests : SceneTest
{
    /// <summary>
    /// Builds a tagged object with a BoxCollider and a contact at the given point, ready to send
    /// straight to OnControllerColliderHit.
    /// </summary>
    private static ControllerColliderHit Hit(string tag, Vector3 point)
    {
        var other = Make(tag, (Transform)null, typeof(BoxCollider));
        other.tag = tag;
        return new ControllerColliderHit(other.GetComponent<Collider>(), point);
    }

    [Fact]
    public void PlayerBitMovesInItsPlaneAndRespawnsOnHits()
    {
        MainCamera();
        var fx = Effect();
        var bit = Make("Bit", (Transform)null, typeof(CharacterController), typeof(PlayerBit));
        var spawn = Make("Spawn");
        spawn.transform.localPosition = new Vector3(1, 1, 3);
        Set(bit.GetComponent<PlayerBit>(), "spawnPoint", spawn.transform);
        Set(bit.GetComponent<PlayerBit>(), "hitAnimation", fx);
        // Once activated, the bit starts from the spawn at (1,1,3). Up and A held for 6 frames
        // move it +1.5 on y and -1.5 on x, to (-0.5,2.5,3), while z stays in its plane.
        bit.GetComponent<PlayerBit>().ToggleActive();
        Host.Hold(KeyCode.UpArrow);
        Host.Hold(KeyCode.A);
        Host.Frames(6);
        AssertNear(new Vector3(-0.5f, 2.5f, 3), bit.transform.localPosition);

        // An Obstacle hit sends the bit back to spawn and places the hit effect at the contact
        // point, without finishing the minigame.
        bit.SendMessage("OnControllerColliderHit", Hit("Obstacle", new Vector3(7, 7, 7)));
        AssertNear(new Vector3(1, 1, 3), bit.transform.localPosition);
        Assert.Equal(new Vector3(7, 7, 7), GameObject.Find("Fx(Clone)").transform.position);
        Assert.False(bit.GetComponent<PlayerBit>().IsFinished());
        Host.Frames(6);
        // A Target hit finishes the minigame and also returns the bit to spawn.
        bit.SendMessage("OnControllerColliderHit", Hit("Target", Vector3.zero));
        Assert.True(bit.GetComponent<PlayerBit>().IsFinished());
        AssertNear(new Vector3(1, 1, 3), bit.transform.localPosition);
    }

    [Fact]
    public void LaneScrollsWrapsAndHidesItsChildrenButNotItsMarkers()
    {
        var lane = Make("Lane", (Transform)null, typeof(Lane));
        var markers = new[] { "Despawn", "Respawn", "Tunnel_In", "Tunnel_Out" }.Select(n => Make(n, lane)).ToArray();
        markers[0].transform.localPosition = new Vector3(0, -5, 0);
        markers[1].transform.localPosition = new Vector3(0, 5, 0);
        var car = Make("Car", lane);
        car.transform.localPosition = new Vector3(2, -3, 1);
        var body = Make("Body", car, typeof(MeshRenderer)).GetComponent<Renderer>();
        // With move -2 and 0.5 s frames, each frame scrolls the children 1 unit. The car goes from
        // y -3 to -4, then to -5 at the despawn marker, where its renderer is hidden. It then
        // jumps to the respawn y of 5, keeping x and z, and shows again.
        Set(lane.GetComponent<Lane>(), "move", -2f);
        Set(lane.GetComponent<Lane>(), "despawn", markers[0].transform);
        Set(lane.GetComponent<Lane>(), "respawn", markers[1].transform);
        Host.frameTime = 0.5f;

        Host.Frame();
        Assert.Equal((-4f, true), (car.transform.localPosition.y, body.enabled));
        Host.Frame();
        Assert.Equal((-5f, false), (car.transform.localPosition.y, body.enabled));
        Host.Frame();
        Assert.Equal(new Vector3(2, 5, 1), car.transform.localPosition);
        Assert.True(body.enabled);
        // The four markers are children of the lane too, but they keep their positions.
        Assert.Equal((-5f, 5f, 0f), (markers[0].transform.localPosition.y, markers[1].transform.localPosition.y, markers[2].transform.localPosition.y));
    }

    [Fact]
    public void PlayerControlMovesOnItsPlaneThrottlesWallEffectsAndFinishesAtTheGoal()
    {
        MainCamera();
        var fx = Effect();
        var ball = Make("Ball", (Transform)null, typeof(CharacterController), typeof(PlayerControl));
        ball.tag = "Player";
        var control = ball.GetComponent<PlayerControl>();
        var spawn = Make("Spawn");
        spawn.transform.position = new Vector3(0, 2, 0);
        Set(control, "spawnPosition", spawn.transform);
        Set(control, "hitAnimation", fx);
        Set(control, "hp", 42);
        Host.Frame();
        control.ToggleActive();
        // Holding W and D for 12 frames moves the ball from the spawn (0,2,0) by 1 on both x and
        // z, keeping y at 2.
        Host.Hold(KeyCode.W);
        Host.Hold(KeyCode.D);
        Host.Frames(12);
        AssertNear(new Vector3(1, 2, 1), ball.transform.position);

        // Forty hits in one frame spawn only one effect, so wall effects are throttled by time
        // rather than by hit count.
        for (int i = 0; i < 40; i++)
        {
            ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        }
        Assert.Equal(1, Count("Fx(Clone)"));
        // A 0.5 s frame lets the throttle pass again, so the next two hits add just one effect.
        // Forty-two hits against hp 42 have not yet respawned the ball.
        Host.frameTime = 0.5f;
        Host.Frame();
        ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        Assert.Equal(2, Count("Fx(Clone)"));
        Assert.NotEqual(new Vector3(0, 2, 0), ball.transform.position);

        // The 43rd hit respawns, and the count starts again from hp.
        ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        Assert.Equal(new Vector3(0, 2, 0), ball.transform.position);
        Host.Frame();
        for (int i = 0; i < 42; i++)
        {
            ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        }
        Assert.NotEqual(new Vector3(0, 2, 0), ball.transform.position);
        ball.SendMessage("OnControllerColliderHit", Hit("Wall", Vector3.zero));
        Assert.Equal(new Vector3(0, 2, 0), ball.transform.position);

        // A WinControl trigger entered by the ball's collider finishes the PlayerControl game.
        Make("Goal", (Transform)null, typeof(BoxCollider), typeof(WinControl)).SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.True(control.IsFinished());
    }

    [Fact]
    public void SlideCubeSolvesFromAScrambledBoardAndIgnoresKeysWithoutANeighbour()
    {
        // The 3×3 grid lacks its bottom-right tile. BottomCenter sits at (2,0) and the SlidingCube
        // gap at (1,0), so a single slide solves it.
        var puzzle = Make("Puzzle", (Transform)null, typeof(SlideCube));
        (string, int, int)[] cells = { ("BottomLeft", 0, 0), ("BottomCenter", 2, 0), ("CenterLeft", 0, 1), ("Center", 1, 1), ("CenterRight", 2, 1), ("TopLeft", 0, 2), ("TopCenter", 1, 2), ("TopRight", 2, 2) };
        foreach (var (name, x, y) in cells)
        {
            var tile = Make(name, puzzle);
            tile.tag = "PuzzleCube";
            tile.transform.localPosition = new Vector3(x, y, 0);
        }
        var gap = Make("Gap", puzzle);
        gap.tag = "SlidingCube";
        gap.transform.localPosition = new Vector3(1, 0, 0);
        Host.Frame();
        puzzle.GetComponent<SlideCube>().ToggleActive();

        // Up would bring a tile from below the gap, and y -1 holds none, so nothing moves. Center,
        // above the gap, stays at (1,1).
        Host.Press(KeyCode.UpArrow);
        Host.Frame();
        Assert.Equal(new Vector3(2, 0, 0), puzzle.transform.Find("BottomCenter").localPosition);
        Assert.Equal(new Vector3(1, 1, 0), puzzle.transform.Find("Center").localPosition);
        Assert.False(puzzle.GetComponent<SlideCube>().IsFinished());

        // A slides the tile to the right of the gap into it. BottomCenter moves from (2,0) to
        // (1,0), every tile is home, and the puzzle reports finished.
        Host.Press(KeyCode.A);
        Host.Frame();
        Assert.Equal(new Vector3(1, 0, 0), puzzle.transform.Find("BottomCenter").localPosition);
        Assert.True(puzzle.GetComponent<SlideCube>().IsFinished());
    }
}

public class FinishingTests : SceneTest
{
    [Fact]
    public void AFinishedMinigameCompletesTheLevelOnceAndReturnsToTheTitle()
    {
        // The saved line holds 2 in the field that is later written back as 3. The file goes to
        // this test's own Resources folder.
        SavePrefs("0.8/1920/1080/60/true/25/2/0/1/1/002DFF/FFFFFF/FFFFFF");
        var story = new Story(deviceParent: "Level_2_Device");
        Story.Make("CloudRenderTarget", story.camera);
        var menu = new TitleScreen().menu;
        menu.name = "InGameMenu";
        Set(menu, "inGame", true);
        // With menuOnSuccess set and an in-game menu present, finishing is expected to lead back
        // to scene 0.
        Set(story.device, "menuOnSuccess", true);
        Host.Frames(2);
        Set(story.device, "state", 3);
        story.device.ToggleMinigame();
        Host.Frames(60);
        Transform bit = story.device.transform.parent.Find("Board").Find("Bit");
        var target = Make("Target", (Transform)null, typeof(BoxCollider));
        target.tag = "Target";
        // A Target hit on the board's bit finishes the minigame, and the three frames that follow
        // let the device react.
        bit.gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit(target.GetComponent<Collider>(), Vector3.zero));
        Host.Frames(3);
        Assert.True(story.device.IsFinished());
        Assert.Equal(new Color(0, 1, 0), story.device.transform.parent.Find("Lamp").GetComponent<Renderer>().material.GetColor("_EmissionColor"));
        // GameObject.Find returns only active objects. So the barrier is gone or inactive, while
        // barrierActivate, nextLevel and the outro are active.
        Assert.False(GameObject.Find("Level_2_Device_barrier") != null);
        Assert.True(GameObject.Find("Level_2_Device_barrierActivate") != null && GameObject.Find("Level_2_Device_nextLevel") != null);
        Assert.True(GameObject.Find("Level_2_Device_Outro") != null);
        Assert.Equal(3, Settings.currentLevel);
        // The prefs file is rewritten with level 3, and its bool field in C#'s True spelling.
        Assert.Contains("/1080/60/True/25/3/0/", Prefs());
        Host.Frames(60);
        Assert.False(story.character.GetComponent<PlayerMovement>().IsFrozen());

        // Frames run until a scene load is requested, up to 600 of them. The title scene 0 is
        // expected, and the level stays at 3.
        for (int i = 0; i < 600 && Host.loadedScene < 0; i++)
        {
            Host.Frame();
        }
        Assert.Equal(0, Host.loadedScene);
        Assert.Equal(3, Settings.currentLevel);
    }

    [Fact]
    public void InEndlessModeTheMarathonCountRises()
    {
        var story = new Story(endless: true);
        Host.Frame();
        // State 4 in endless mode counts a marathon run and restarts at level 1.
        Set(story.device, "state", 4);
        Host.Frames(3);
        Assert.Equal((1, 1), (Settings.marathonCount, Settings.currentLevel));
    }
}

public class CutsceneTests : SceneTest
{
    /// <summary>
    /// Builds a two-image cutscene with 10 show frames and 4 transition frames, panning by (1,0,0)
    /// and (0,1,0). The FPS object gives it a frame rate to scale by.
    /// </summary>
    private static Cutscene Scene(string textReference, int warmUp = 5, bool stabilize = true)
    {
        Fps();
        var cutscene = Story.Cutscene("Cutscene", textReference).GetComponent<Cutscene>();
        Set(cutscene, "images", new[] { "One", "Two" }.Select(n => new Sprite { name = n }).ToList());
        Set(cutscene, "panning", new System.Collections.Generic.List<Vector3> { new Vector3(1, 0, 0), new Vector3(0, 1, 0) });
        Set(cutscene, "showFrames", 10);
        Set(cutscene, "transitionFrames", 4);
        Set(cutscene, "warmUp", warmUp);
        Set(cutscene, "fadeIn", true);
        Set(cutscene, "stabilizeFramerate", stabilize);
        return cutscene;
    }

    private static Image Layer(Cutscene c, string name) => (name == "" ? c.transform : c.transform.Find(name)).GetComponent<Image>();

    [Fact]
    public void ItFadesInCrossFadesEachCaptionedImageAndFadesOut()
    {
        var cutscene = Scene("intro");
        Host.Frame();
        cutscene.ToggleActive();
        Host.Frames(10);
        // After five warm-up frames the fade-in starts. Ten frames in, the root is at 0.5 and
        // Background follows at 0.82 of it (0.41). Five frames later they are at 1 and 0.82.
        Assert.Equal((0.5f, 0.41f), (Layer(cutscene, "").color.a, Layer(cutscene, "Background").color.a));
        Host.Frames(5);
        Assert.Equal((1f, 0.82f), (Layer(cutscene, "").color.a, Layer(cutscene, "Background").color.a));
        Host.Frames(3);
        // Three frames later the cross-fade has image One on the back layer at 0.25 and the front
        // at 0.75. These are quarter steps, matching the 4 transition frames.
        Assert.Equal((0.75f, 0.25f, "One"), (Layer(cutscene, "FrontImage").color.a, Layer(cutscene, "BackImage").color.a, Layer(cutscene, "BackImage").sprite.name));
        Host.Frames(4);
        // Four more frames bring One to the front at full alpha with the first intro caption, and
        // the front layer has panned to (6,0,0).
        Assert.Equal(("One", 1f), (Layer(cutscene, "FrontImage").sprite.name, Layer(cutscene, "FrontImage").color.a));
        Assert.Equal(EnumsConstans.CUTSCENE_INTRO_TEXTS[0], cutscene.transform.Find("Background").Find("Text").GetComponent<Text>().text);
        Assert.Equal(new Vector3(6, 0, 0), cutscene.transform.Find("FrontImage").position);
        // Sixteen frames on, the second caption shows. The cutscene is still active 9 frames later
        // and gone after 5 more, once the fade-out ends.
        Host.Frames(16);
        Assert.Equal(EnumsConstans.CUTSCENE_INTRO_TEXTS[1], cutscene.transform.Find("Background").Find("Text").GetComponent<Text>().text);
        Host.Frames(9);
        Assert.True(cutscene.gameObject.activeSelf);
        Host.Frames(5);
        Assert.False(cutscene.gameObject.activeSelf);
    }

    [Fact]
    public void SpaceSkipsToTheFadeOut()
    {
        var cutscene = Scene("outro");
        Host.Frame();
        cutscene.ToggleActive();
        // Space after 8 frames skips to the fade-out. The front is at 0.5 three frames later, and
        // the cutscene closes three frames after that.
        Host.Frames(8);
        Host.Press(KeyCode.Space);
        Host.Frames(3);
        Assert.Equal(0.5f, Layer(cutscene, "FrontImage").color.a);
        Host.Frames(3);
        Assert.False(cutscene.gameObject.activeSelf);
    }

    [Fact]
    public void WithoutATextReferenceTheCaptionStaysHidden()
    {
        // An empty textReference leaves Background, and with it the caption, inactive from the
        // first frame.
        var cutscene = Scene("");
        Host.Frame();
        Assert.False(cutscene.transform.Find("Background").gameObject.activeSelf);
    }

    [Fact]
    public void FrameCountsAreScaledAtOnceWithoutStabilizing()
    {
        // A warm-up of 100 with stabilizing off does not delay the fade. After 30 frames give the
        // FpsTimer a rate, the root alpha is about 0.5, to one decimal, ten frames after the
        // toggle.
        var cutscene = Scene("intro", warmUp: 100, stabilize: false);
        Host.Frames(30);
        cutscene.ToggleActive();
        Host.Frames(10);
        Assert.Equal(0.5f, Layer(cutscene, "").color.a, 1);
    }
}

public class FpsTimerTests : SceneTest
{
    [Fact]
    public void ItMeasuresFramesPerSecondAndScalesFrameCounts()
    {
        var fps = Fps();
        var timer = fps.GetComponent<FpsTimer>();
        // Before any rate is measured, ScaleFrames returns its input unchanged.
        Assert.Equal(30, timer.ScaleFrames(30));
        Host.Frames(16);
        Assert.True(timer.HasChanged());
        // After 32 frames at 1/60 s the rate reads 60 and the FPS text shows 59 or 60. Thirty
        // frames then scale to about 60, proportional to the rate. HasChanged is false while the
        // rate holds steady.
        Host.Frames(16);
        Assert.Equal(60f, Get<float>(timer, "fps"), 2);
        Assert.InRange(int.Parse(fps.GetComponent<Text>().text), 59, 60);
        Assert.InRange(timer.ScaleFrames(30), 59, 60);
        Assert.False(timer.HasChanged());

        // At 1/30 s, 16 frames bring the rate to 30, and 30 frames scale back to about 30.
        Host.frameTime = 1f / 30f;
        Host.Frames(16);
        Assert.Equal(30f, Get<float>(timer, "fps"), 2);
        Assert.InRange(timer.ScaleFrames(30), 29, 30);
    }
}
