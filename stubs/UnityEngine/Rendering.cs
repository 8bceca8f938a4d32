// Stand-in for the Unity engine: renderers, materials, textures, lights, sprites, text meshes, GUI and UI
// elements as plain data (colours, textures, text, rects, enabled). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material[] materials = new Material[0];
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		[NonSerialized] bool ownMaterial;
		// As in the engine, the first use gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownMaterial) sharedMaterial = sharedMaterial == null ? new Material() : sharedMaterial.copy();
				ownMaterial = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				// A unit box scaled by the object, or by the TextMesh's estimated size, centred on
				// the position; Unity's bounds follow the actual mesh.
				return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, text == null ? Vector3.one : text.size));
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		Dictionary<string, object> properties = new Dictionary<string, object>();
		internal Material copy() { return new Material { name = name, color = color, mainTexture = mainTexture, properties = new Dictionary<string, object>(properties) }; }
		/// <summary>
		/// _Color and _MainTex always count as present, and other names count once set; in Unity
		/// the material's shader decides.
		/// </summary>
		public bool HasProperty(string n) { return n == "_Color" || n == "_MainTex" || properties.ContainsKey(n); }
		public void SetColor(string n, Color c) { if (n == "_Color") color = c; else properties[n] = c; }
		public void SetFloat(string n, float f) { properties[n] = f; }
		public void SetTexture(string n, Texture t) { if (n == "_MainTex") mainTexture = t; else properties[n] = t; }
	}

	public class Texture : Object
	{
		internal int m_width = 1, m_height = 1;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
	}
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public class Texture2D : Texture
	{
		Color[] pixels = new Color[1];
		internal Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { m_width = width; m_height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * m_width + x + i];
			return r;
		}
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * m_width + x + i] = colors[j * w + i];
		}
		/// <summary>
		/// Copies nothing, so the texture keeps its pixels; Unity's ReadPixels copies from the
		/// active render target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}
	public enum RenderTextureFormat { Default = 7, Depth = 1 }
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
		public static RenderTexture active;
		/// <summary>
		/// Always a new texture; Unity hands out released ones from a pool, and here
		/// ReleaseTemporary does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(width, height, depth); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
	public class Shader : Object
	{
		internal static Dictionary<string, float> globals = new Dictionary<string, float>();
		public static void SetGlobalFloat(string n, float value) { globals[n] = value; }
	}
	public class ShaderVariantCollection : Object { public void WarmUp() { } }
	public class Sprite : Object { }
	public class Font : Object { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public FontStyle fontStyle;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public bool richText = true;
		public float characterSize = 1f, lineSpacing = 1f, offsetZ, tabSize = 4f;
		public int fontSize;

		// The text's size before the object's scale: each character shown (rich-text tags left out) half an em
		// wide, each line an em high; an em is a tenth of the font size (13 when 0) by the character size.
		internal Vector3 size
		{
			get
			{
				string[] lines = (richText ? System.Text.RegularExpressions.Regex.Replace(text ?? "", "<[^>]*>", "") : text ?? "").Split('\n');
				float em = characterSize * (fontSize > 0 ? fontSize : 13) / 10f;
				return new Vector3(lines.Max(l => l.Length) * em / 2, lines.Length * em * lineSpacing, 0);
			}
		}
	}

	public class GUIElement : Behaviour
	{
		public virtual Rect GetScreenRect(Camera camera) { return new Rect(0, 0, 0, 0); }
	}
	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Texture texture;
		public Rect pixelInset;
		// The engine places it at the object's viewport position, plus its pixel inset, scaled by the object's scale.
		public override Rect GetScreenRect(Camera camera)
		{
			Vector3 p = transform.position, s = transform.localScale;
			return new Rect(p.x * Screen.width + pixelInset.x - s.x * Screen.width / 2, p.y * Screen.height + pixelInset.y - s.y * Screen.height / 2,
				pixelInset.width + s.x * Screen.width, pixelInset.height + s.y * Screen.height);
		}
	}
	public class GUIText : GUIElement { public int fontSize; }

	public class GUIStyle { }
	public class GUISkin : Object { public GUIStyle textField = new GUIStyle(); }
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		internal static string focused, nextName, typed = "";
		public static void DrawTexture(Rect position, Texture image) { }
		// The control named next takes what the host typed while it has the focus.
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			if (nextName == null || nextName != focused || typed == "") return text;
			text += typed;
			typed = "";
			return text;
		}
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name; }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public enum TouchScreenKeyboardType { Default = 0 }
	public class TouchScreenKeyboard
	{
		public static bool hideInput;
		public static Rect area { get { return new Rect(0, 0, 0, 0); } }
		public string text;
		public bool active, done, wasCanceled;
		internal static TouchScreenKeyboard last;
		/// <summary>
		/// Opens no keyboard: it only records an active one with the given text, where Unity shows
		/// the device's on-screen keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection) { return last = new TouchScreenKeyboard { text = text, active = true }; }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public float planeDistance = 100f, scaleFactor = 1f;
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3[] c = new Vector3[4];
			rect.GetWorldCorners(c);
			Vector2 a = cam == null ? (Vector2)c[0] : (Vector2)cam.WorldToScreenPoint(c[0]), b = cam == null ? (Vector2)c[2] : (Vector2)cam.WorldToScreenPoint(c[2]);
			return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y)).Contains(screenPoint);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		Color m_color = Color.white;
		Material m_material;
		public virtual Color color { get { return m_color; } set { m_color = value; } }
		/// <summary>
		/// With none set, a new Material is made and kept; Unity's Graphic returns the shared
		/// default UI material instead.
		/// </summary>
		public virtual Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
	}
	public class MaskableGraphic : Graphic { }
	public class Image : MaskableGraphic { public Sprite sprite; }
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine.EventSystems { class Namespace { } }
namespace UnityEngine.Events { class Namespace { } }
namespace UnityEngine.Playables { class Namespace { } }
namespace UnityEngine.SocialPlatforms { class Namespace { } }
