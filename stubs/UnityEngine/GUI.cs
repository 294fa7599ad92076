// Stand-in for the Unity engine: immediate-mode GUI (a button is "pressed" when the host clicks its label),
// GUISkin, GUIStyle, Font, and the GUIText and GUILayer components. Nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool Button(Rect position, string text) => EngineHost.s_clicks.Remove(text);
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text, int maxLength) => text;
	}

	public class GUISkin : Object
	{
		public Font font { get; set; }
		public GUIStyle textArea { get; set; } = new GUIStyle();
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
	}

	public class Font : Object { }

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}

	public class GUILayer : Behaviour { }
}
