/*
 * Gives every test a fresh world. The constructor clears the Host scene and restores the public
 * statics of three script classes to the values captured when this class was first used. It also
 * points Application.dataPath at a new temporary folder with a Resources subfolder, which Dispose
 * deletes. The helpers build objects through TitleScreen.Make, reach private fields by reflection,
 * and read or write prefs.txt in that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, the scripts' statics at their defaults, and a data folder
/// of its own.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Captured once, before the first test constructor reads it, so each test starts from the
    /// statics' initial values even after earlier tests assigned them.
    /// </summary>
    private static readonly Dictionary<FieldInfo, object> Statics = new[] { typeof(Settings), typeof(EnumsConstans), typeof(CFX_Demo_RotateCamera) }
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public)).ToDictionary(f => f, f => f.GetValue(null));

    protected SceneTest()
    {
        Host.Reset();
        foreach (var field in Statics)
        {
            field.Key.SetValue(null, field.Value);
        }
        // A GUID names the folder, so prefs written by one test are never read by another.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(Application.dataPath, true);
    }

    protected static GameObject Make(string name, Transform parent = null, params Type[] components) =>
        TitleScreen.Make(name, parent, components);

    /// <summary>
    /// A bare null parent would match both overloads, which is why tests write (Transform)null.
    /// This overload dereferences parent, so it needs a real object.
    /// </summary>
    protected static GameObject Make(string name, GameObject parent, params Type[] components) =>
        TitleScreen.Make(name, parent.transform, components);

    protected static void Set(object target, string field, object value) => Host.SetField(target, field, value);

    protected static T Get<T>(object target, string field)
    {
        // Type.GetField does not return private fields declared on a base type, so each class in
        // the chain is searched with DeclaredOnly. A field found nowhere throws
        // MissingFieldException.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(field);
    }

    protected static GameObject MainCamera()
    {
        var cam = Make("Main Camera", (Transform)null, typeof(Camera));
        cam.tag = "MainCamera";
        return cam;
    }

    protected static GameObject Fps() => Make("FPS", (Transform)null, typeof(Text), typeof(FpsTimer));

    /// <summary>
    /// An effect prefab; its live copies are counted by name.
    /// </summary>
    protected static GameObject Effect(string name = "Fx") => Host.MakePrefab(new GameObject(name));

    /// <summary>
    /// Counts every GameObject with exactly this name, such as Fx(Clone) for live copies of the Fx
    /// effect.
    /// </summary>
    protected static int Count(string name) => UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == name);

    protected static string Prefs() => File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "prefs.txt"));

    protected static void SavePrefs(string line) => File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "prefs.txt"), line);

    /// <summary>
    /// Passes when the straight-line distance is below the tolerance, 0.001 by default.
    /// </summary>
    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
}
