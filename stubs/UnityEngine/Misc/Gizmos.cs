// Stand-in for UnityEngine's Gizmos and immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent): no drawing; controls return their current value.
namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos() { PlayerLoop.reset += () => color = Color.white; }

        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Gizmo calls draw nothing in this stub, unlike Unity, which draws them in the Scene view
        /// during OnDrawGizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");
        public string text { get; set; }
        public string tooltip { get; set; }
        public Texture image { get; set; }
        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; tooltip = ""; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) : this("") { this.image = image; }
        public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get { return new GUIStyle(); } }
        public string name { get; set; } = "";
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap; richText = other.richText; }
        /// <summary>
        /// This only makes a blank style carrying the name, unlike Unity, which looks the name up
        /// in the current GUI skin.
        /// </summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public class GUI
    {
        static GUI() { PlayerLoop.reset += () => { color = backgroundColor = contentColor = Color.white; enabled = true; depth = 0; }; }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static bool changed { get; set; }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        /// <summary>
        /// This button always returns false in this stub, since no input reaches the GUI, unlike
        /// Unity, which returns true on the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        /// <summary>
        /// Toggle and TextField hand back their input unchanged and GUI.changed is never set,
        /// unlike Unity, which returns the user's edit.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static string TextField(Rect position, string text) { return text; }
    }

    public class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
        /// <summary>
        /// The GUILayout buttons, toggles and text fields likewise report no click and no edit.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption("MaxWidth", maxWidth); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption("ExpandWidth", expand); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand); }
    }
}
