// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn (the frame loop calls no
// OnGUI, so no GUI event is current).
namespace UnityEngine
{
    public enum EventType
    {
        Repaint = 7
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUI
    {
        public static int depth { get; set; }

        public static void Label(Rect position, Texture image, GUIStyle style)
        {
        }

        public static void Label(Rect position, string text)
        {
        }
    }
}
