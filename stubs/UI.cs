// Stand-in for the game engine's UI (UnityEngine.UI).
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color = new Color(0, 0, 0);
    }

    public class InputField : Component
    {
        public string text;
    }
}
