// A stand-in for the Unity engine's UI package, its TextMeshPro package and its scene manager.
// Nothing is drawn; the host's `screen` command lists what would be.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
    }

    /// <summary>
    /// Its value stays within 0..1, and setting it calls the onValueChanged listeners.
    /// </summary>
    public class Slider : Behaviour
    {
        private float _value;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float value
        {
            get => _value;
            set
            {
                _value = Mathf.Clamp01(value);
                onValueChanged.Invoke(_value);
            }
        }

        public class SliderEvent
        {
            private readonly List<System.Action<float>> _listeners = new List<System.Action<float>>();

            public void AddListener(System.Action<float> listener) => _listeners.Add(listener);

            internal void Invoke(float value) => _listeners.ForEach(listener => listener(value));
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Nothing in it is called; it is here so that OptionsManager's using compiles.
    /// </summary>
    public static class SceneManager
    {
    }
}
