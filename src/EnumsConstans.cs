/*
 * Holds the tutorial messages, two timer values and the intro and outro cutscene lines as public
 * static fields that other scripts read by name.
 */
using UnityEngine;

public class EnumsConstans
{
    /// <summary>
    /// These fields are static but neither readonly nor const, so any script may reassign them at
    /// run time.
    /// </summary>
    public static float MOVEMENT_TIMER_IN = 1.5f;
    public static string MOVEMENT_TEXT = "Re-calibrating drivers. Try moving around with [W][A][S][D].";

    public static float FIND_DEVICE_TIMER_IN = 4f;
    /// <summary>
    /// The [SPACE] hint matches TutorialDisplay, which toggles its panel on Space whenever the text
    /// is not empty.
    /// </summary>
    public static string FIND_DEVICE_TEXT = "Let's locate the Gravity Device. Press [SPACE] to hide.";

    public static string DEVICE_TUTORIAL_TEXT = "Oh, Looks like some parts are missing! Let's have a look around.";
    public static string ITEM_TUTORIAL_TEXT = "Hey, that looks about right. Pick it up by pressing [F].";
    public static string INSTALL_TUTORIAL_TEXT = "It appears you need some kind of tool to install this part.";

    public static string COMPONENT_TUTORIAL_TEXT = "This could work but you need the second component.";
    public static string CRAFTING_TUTORIAL_TEXT = "Look like you found it! Press [C] to have a look.";
    public static string MINIGAME_TUTORIAL_TEXT = "Now for the tricky part. Press [F] to reboot the system!";

    /// <summary>
    /// Plain strings only; none carries placeholders to be formatted.
    /// </summary>
    public static string LEVEL_2_TUTORIAL = "The Gravity Device worked! We pulled another land mass.";
    public static string LEVEL_3_TUTORIAL = "So far so good. One more to go.";

    public static string DRILLING_TUTORIAL_TEXT = "This is a problem! The rock looks crumbly though.";
    public static string DIGGING_TUTORIAL_TEXT = "Interesting! Look's like there is something down below.";

    /// <summary>
    /// Both cutscene arrays hold five lines, and their elements can be changed in place by any
    /// caller.
    /// </summary>
    public static string[] CUTSCENE_INTRO_TEXTS = new string[]{
    "Once, our Earth was whole, just as we know it.",
    "But then something terrible happened.",
    "The Earth was shattered into pieces and we had to flee.",
    "Now, a new technology brings hope to humankind.",
    "Our future lies in your hands." };

    public static string[] CUTSCENE_OUTRO_TEXTS = new string[]{
    "From what has been abandoned and thought lost ...",
    "... you have given humankind a new home.",
    "Forever grateful ...",
    "... we await your return.",
    "Hope you enjoyed!" };
}
