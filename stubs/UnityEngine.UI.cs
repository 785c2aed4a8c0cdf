// Stand-in for Unity's UI (namespace UnityEngine.UI), written from the game's calls: the Text and
// Slider components that the scripts write and read. It holds their values and draws nothing.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Slider : Component
    {
        private float current;
        public float minValue;
        public float maxValue = 1;

        public float value
        {
            get { return current; }
            set { current = System.Math.Clamp(value, minValue, maxValue); }
        }
    }
}
