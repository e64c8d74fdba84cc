// Stand-in for Unity's API, not the engine: the UI widgets and post-processing settings that the
// scripts read and write, as plain state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Any float is stored as given, unlike Unity's Slider, which clamps value to its min and
        /// max and raises onValueChanged.
        /// </summary>
        public float value;
    }

    public class Dropdown : Behaviour
    {
        public int value;

        public void SetValueWithoutNotify(int input)
        {
            value = input;
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
    }

    public class PostProcessEffectSettings
    {
        public ParameterOverride<bool> enabled = new ParameterOverride<bool> { value = true };
    }

    public class Bloom : PostProcessEffectSettings
    {
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> softKnee = new ParameterOverride<float>();
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public ParameterOverride<float> temperature = new ParameterOverride<float>();
    }

    public class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var setting = new T();
            settings.Add(setting);
            return setting;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
