/*
 * These scene tests drive effect, mover, billboard and popup scripts through the host's frame
 * loop. Each test builds objects with Make, writes fields directly or through Set, and fixes
 * Host.frameTime or calls Fps. It then steps Host.Frame or Host.Frames and asserts on transforms,
 * active flags or component state. Expected times follow from the frame length: for example, four
 * 0.25 s frames make one second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ParticleLifetimeTests : SceneTest
{
    [Fact]
    public void LoopedEffectsStopAfterTheirDurationAndRestartTheCountdownWhenEnabled()
    {
        // The null parent is cast to Transform so the call resolves to the Make overload that
        // takes a parent and component types.
        var effect = Make("Effect", (Transform)null, typeof(CFX_Demo_Translate), typeof(CFX_AutoStopLoopedEffect));
        var stop = effect.GetComponent<CFX_AutoStopLoopedEffect>();
        var translate = effect.GetComponent<CFX_Demo_Translate>();
        stop.effectDuration = 1;
        Host.frameTime = 0.25f;
        Host.Frames(3);
        // Three 0.25 s frames give 0.75 s, still short of the 1 s duration; the fourth frame
        // reaches 1.0 s and the test expects the system dead and the translator disabled.
        Assert.True(effect.GetComponent<ParticleSystem>().IsAlive(true) && translate.enabled);
        Host.Frame();
        Assert.False(effect.GetComponent<ParticleSystem>().IsAlive(true) || translate.enabled);

        // Only the off-to-on change sends OnEnable (Behaviour.enabled skips a same-value set), and
        // the test expects that to restart the 1 s countdown. The translator is re-enabled by hand
        // because the stop turned it off.
        stop.enabled = false;
        stop.enabled = true;
        translate.enabled = true;
        Host.Frames(3);
        Assert.True(translate.enabled);
        Host.Frame();
        Assert.False(translate.enabled);
    }

    [Fact]
    public void DeadSystemsAreDestroyedOrDeactivatedOnTheHalfSecondCheck()
    {
        var destroyed = Make("Burst", (Transform)null, typeof(CFX_AutoDestructShuriken));
        var deactivated = Make("Pooled", (Transform)null, typeof(CFX_AutoDestructShuriken));
        deactivated.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        Host.frameTime = 0.25f;
        // Eight 0.25 s frames cover 2 s, four half-second checks, while both systems are still
        // alive.
        Host.Frames(8);
        Assert.True(destroyed != null && deactivated.activeSelf);

        destroyed.GetComponent<ParticleSystem>().Stop(true);
        deactivated.GetComponent<ParticleSystem>().Stop(true);
        // After Stop, two frames make 0.5 s, reaching the next check. A destroyed object then
        // compares equal to null through Object's == operator.
        Host.Frames(2);
        Assert.True(destroyed == null);
        Assert.False(deactivated.activeSelf);

        // Reactivating sends OnEnable to the awoken scripts. The test expects one 0.25 s frame to
        // fall short of the next check and the second frame to reach it and deactivate again.
        deactivated.SetActive(true);
        Host.Frame();
        Assert.True(deactivated.activeSelf);
        Host.Frame();
        Assert.False(deactivated.activeSelf);
    }
}

public class MoverTests : SceneTest
{
    [Fact]
    public void RotatorsTurnByTheirDegreesPerSecond()
    {
        var rotate = Make("Rotate", (Transform)null, typeof(CFX_AutoRotate));
        rotate.GetComponent<CFX_AutoRotate>().rotation = new Vector3(0, 90, 0);
        var loop = Make("Loop", (Transform)null, typeof(LoopAnimate));
        // Set is used here, while CFX_AutoRotate's field above is assigned directly.
        Set(loop.GetComponent<LoopAnimate>(), "rotation", new Vector3(0, 0, 30));
        Host.frameTime = 0.5f;
        // Two 0.5 s frames make 1 s, so 90 degrees per second gives a yaw of 90 and 30 gives a
        // local roll of 30.
        Host.Frames(2);
        AssertNear(new Vector3(0, 90, 0), rotate.transform.eulerAngles);
        AssertNear(new Vector3(0, 0, 30), loop.transform.localEulerAngles);
    }

    [Fact]
    public void RandomDirectionsStayWithinTheirBounds()
    {
        var dirs = Enumerable.Range(0, 5).Select(i => Make("Dir" + i, (Transform)null, typeof(CFX_Demo_RandomDir))).ToList();
        // The tuple assignment sets min and max on each of the five objects. The assert then
        // allows 0.01 degrees of slack around those bounds.
        dirs.ForEach(d => (d.GetComponent<CFX_Demo_RandomDir>().min, d.GetComponent<CFX_Demo_RandomDir>().max) = (new Vector3(10, 20, 30), new Vector3(20, 40, 60)));
        var translate = Make("Translate", (Transform)null, typeof(CFX_Demo_Translate));
        var free = Make("Free", (Transform)null, typeof(CFX_Demo_RandomDirectionTranslate));
        var falling = Make("Falling", (Transform)null, typeof(CFX_Demo_RandomDirectionTranslate));
        foreach (var mover in new[] { free, falling }.Select(g => g.GetComponent<CFX_Demo_RandomDirectionTranslate>()))
        {
            (mover.speed, mover.baseDir) = (2, new Vector3(1, 0, 0));
        }
        falling.GetComponent<CFX_Demo_RandomDirectionTranslate>().gravity = true;
        Host.frameTime = 0.5f;
        Host.Frame();

        Assert.All(dirs, d => Assert.True(d.transform.eulerAngles.x >= 9.99f && d.transform.eulerAngles.x <= 20.01f
            && d.transform.eulerAngles.y >= 19.99f && d.transform.eulerAngles.y <= 40.01f && d.transform.eulerAngles.z >= 29.99f && d.transform.eulerAngles.z <= 60.01f));
        // With the script's defaults, one 0.5 s frame is expected to move it 15 along z without
        // pitch or yaw.
        AssertNear(new Vector3(0, 0, 15), translate.transform.position);
        Assert.Equal((0f, 0f), (translate.transform.localEulerAngles.x, translate.transform.localEulerAngles.y));
        // Speed 2 along baseDir (1,0,0) for 0.5 s gives x = 1; z may drift between 0 and 1.
        Assert.Equal((1f, 0f), (free.transform.position.x, free.transform.position.y));
        Assert.InRange(free.transform.position.z, 0, 1);
        // The expected fall of 4.905 is 9.81 times the 0.5 s frame, checked to three decimals.
        Assert.Equal(-4.905f, falling.transform.position.y, 3);
    }

    [Fact]
    public void TheDemoCameraOrbitsWhileRotatingIsSet()
    {
        var orbiter = Make("Orbiter", (Transform)null, typeof(CFX_Demo_RotateCamera));
        orbiter.transform.position = new Vector3(10, 0, 0);
        orbiter.GetComponent<CFX_Demo_RotateCamera>().rotationCenter = Make("Center").transform;
        orbiter.GetComponent<CFX_Demo_RotateCamera>().speed = 90;
        Host.frameTime = 0.5f;
        Host.Frames(2);
        // One second at 90 degrees per second is a quarter turn about the center at the origin,
        // taking (10,0,0) to (0,0,-10).
        AssertNear(new Vector3(0, 0, -10), orbiter.transform.position);
        // rotating is static, so clearing it stops every orbiter; the position must then stay put.
        CFX_Demo_RotateCamera.rotating = false;
        Host.Frames(2);
        AssertNear(new Vector3(0, 0, -10), orbiter.transform.position);
    }
}

public class BillboardTests : SceneTest
{
    [Fact]
    public void ItTurnsTowardTheCameraKeepingOnlyTheYaw()
    {
        MainCamera().transform.position = new Vector3(10, 10, 0);
        var sign = Make("Sign", (Transform)null, typeof(Billboard));
        Host.Frame();
        // The camera at (10,10,0) lies along +x from the sign at the origin. Keeping only the yaw
        // gives (0,90,0) and drops the 45 degree pitch.
        AssertNear(new Vector3(0, 90, 0), sign.transform.localEulerAngles);
    }
}

public class PopupTests : SceneTest
{
    /// <summary>
    /// Each popup rests at scale 2 with one child, and isActive is set before its first frame.
    /// Extra fields are written by name through Set.
    /// </summary>
    private static ScalePresent Popup(bool open, params (string, object)[] fields)
    {
        var popup = Make("Popup", (Transform)null, typeof(ScalePresent));
        popup.transform.localScale = new Vector3(2, 2, 2);
        Make("Inside", popup);
        Set(popup.GetComponent<ScalePresent>(), "isActive", open);
        foreach (var (field, value) in fields)
        {
            Set(popup.GetComponent<ScalePresent>(), field, value);
        }
        return popup.GetComponent<ScalePresent>();
    }

    [Fact]
    public void PopupsPlayTheirStartingAnimationWithTheBounce()
    {
        Fps();
        var opening = Popup(true);
        var closing = Popup(false);
        Host.Frame();
        Assert.True(opening.IsActive());
        Assert.False(closing.IsActive());
        Host.Frames(15);
        // Past the resting scale of 2, a scale above 2.5 shows the bounce overshoot while opening.
        Assert.True(opening.transform.localScale.x > 2.5f);
        Host.Frames(5);
        // By the twenty-first frame the opening popup has settled back to exactly 2, and the
        // closing one has reached zero.
        Assert.Equal(new Vector3(2, 2, 2), opening.transform.localScale);
        Assert.Equal(Vector3.zero, closing.transform.localScale);
        Assert.True(opening.IsFinished() && closing.IsFinished());
    }

    [Fact]
    public void TriggersQueueAndRunRescaledAfterTheirDelay()
    {
        Fps();
        var popup = Popup(false, ("delay", 3));
        Host.Frames(30);
        // Both triggers are queued: the first opens after the delay, and the second closes once
        // the first ends.
        popup.TriggerAnimation();
        popup.TriggerAnimation();
        // Six frames in, the delay still holds the scale at zero; four more frames start it
        // growing.
        Host.Frames(6);
        Assert.Equal(Vector3.zero, popup.transform.localScale);
        Host.Frames(4);
        Assert.True(popup.IsActive() && popup.transform.localScale.x > 0);
        Host.Frames(20);
        Assert.False(popup.IsFinished());
        // The loop steps up to 30 frames until the open animation reports finished, then expects
        // the resting scale.
        for (int i = 0; i < 30 && !popup.IsFinished(); i++)
        {
            Host.Frame();
        }
        Assert.Equal(new Vector3(2, 2, 2), popup.transform.localScale);
        // Sixty more frames let the queued second trigger close the popup to zero and leave it
        // inactive.
        Host.Frames(60);
        Assert.Equal(Vector3.zero, popup.transform.localScale);
        Assert.False(popup.IsActive());
    }

    [Fact]
    public void LockedAxesKeepTheirSize()
    {
        Fps();
        var closing = Popup(false, ("lockY", true));
        var opening = Popup(true, ("lockY", true));
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            // With lockY set, y stays 2 on every frame of both the closing and the opening
            // animation.
            Assert.Equal((2f, 2f), (closing.transform.localScale.y, opening.transform.localScale.y));
        }
        Assert.Equal(new Vector3(0, 2, 0), closing.transform.localScale);
        Assert.Equal(new Vector3(2, 2, 2), opening.transform.localScale);
    }

    [Fact]
    public void WithoutQueueingExtraTriggersAreDroppedAndForceEndLeavesOneClose()
    {
        Fps();
        var single = Popup(false, ("queueAnimation", false));
        var forced = Popup(true);
        var closed = Popup(false);
        Host.Frames(30);
        single.TriggerAnimation();
        single.TriggerAnimation();
        forced.TriggerAnimation();
        forced.TriggerAnimation();
        forced.ForceEndOnClosed();
        closed.TriggerAnimation();
        closed.ForceEndOnClosed();
        // Without queueing, the second trigger on single is dropped, so it ends open.
        // ForceEndOnClosed leaves both forced and closed inactive after 200 frames.
        Host.Frames(200);
        Assert.True(single.IsActive());
        Assert.False(forced.IsActive() || closed.IsActive());
    }
}
