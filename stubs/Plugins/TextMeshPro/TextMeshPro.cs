// Replacement for TextMeshPro (TMPro), a text renderer: text, colour, size and visible characters are plain
// data and nothing is drawn; textInfo's counts (characters, words, pages) and the bounds are worked out from the
// text laid out in the object's rect: each character shown (tags left out, a sprite one character) half an em
// wide, an em being the font size (a tenth of it in world units for the 3D TextMeshPro), lines broken between
// words at the rect's width, as many lines a page as the rect's height holds.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public struct TMP_WordInfo { public int lastCharacterIndex; }
	public struct TMP_PageInfo { public int lastCharacterIndex; }

	public class TMP_TextInfo
	{
		public int characterCount, pageCount;
		public TMP_WordInfo[] wordInfo = new TMP_WordInfo[0];
		public TMP_PageInfo[] pageInfo = new TMP_PageInfo[1];
	}

	public class TMP_Text : MaskableGraphic
	{
		static readonly Regex tag = new Regex("<[^>]*>"), sprite = new Regex("<sprite[^>]*>");
		const char spriteChar = '\uE000';
		string m_text = "";
		public float fontSize = 36f;
		public int maxVisibleCharacters = 99999;
		TMP_TextInfo m_textInfo;
		internal Vector2 laidOut;
		protected virtual float em { get { return fontSize; } }

		public string text { get { return m_text; } set { m_text = value ?? ""; m_textInfo = null; } }
		public TMP_TextInfo textInfo { get { if (m_textInfo == null) ForceMeshUpdate(); return m_textInfo; } }

		// Counts the characters shown, the words, the lines they fill at the rect's width and the pages.
		public void ForceMeshUpdate()
		{
			string shown = tag.Replace(sprite.Replace(m_text, spriteChar.ToString()), "");
			TMP_TextInfo info = new TMP_TextInfo { characterCount = shown.Length };
			List<TMP_WordInfo> words = new List<TMP_WordInfo>();
			for (int i = 0; i < shown.Length; i++)
			{
				if (char.IsWhiteSpace(shown[i]) || shown[i] == spriteChar) continue;
				while (i + 1 < shown.Length && !char.IsWhiteSpace(shown[i + 1]) && shown[i + 1] != spriteChar) i++;
				words.Add(new TMP_WordInfo { lastCharacterIndex = i });
			}
			info.wordInfo = words.ToArray();
			RectTransform rect = transform as RectTransform;
			int perLine = rect == null ? int.MaxValue : System.Math.Max(1, (int)(rect.sizeDelta.x / (em / 2)));
			List<int> lineEnds = new List<int>();
			int lineStart = 0, widest = 0;
			for (int i = 0; i < shown.Length; i++)
			{
				if (shown[i] == '\n') { lineEnds.Add(i); widest = System.Math.Max(widest, i - lineStart); lineStart = i + 1; continue; }
				if (i - lineStart < perLine) continue;
				int space = shown.LastIndexOf(' ', i, i - lineStart);
				int end = space > lineStart ? space : i - 1;
				lineEnds.Add(end);
				widest = System.Math.Max(widest, end - lineStart + (end == space ? 0 : 1));
				lineStart = end + 1;
			}
			if (lineStart < shown.Length || lineEnds.Count == 0) { lineEnds.Add(shown.Length - 1); widest = System.Math.Max(widest, shown.Length - lineStart); }
			int perPage = rect == null ? int.MaxValue : System.Math.Max(1, (int)(rect.sizeDelta.y / em));
			List<TMP_PageInfo> pages = new List<TMP_PageInfo>();
			for (int l = 0; l < lineEnds.Count; l += perPage)
				pages.Add(new TMP_PageInfo { lastCharacterIndex = lineEnds[System.Math.Min(l + perPage, lineEnds.Count) - 1] });
			info.pageCount = shown.Length > 0 ? pages.Count : 0;
			info.pageInfo = pages.ToArray();
			laidOut = shown.Length > 0 ? new Vector2(widest * em / 2, lineEnds.Count * em) : Vector2.zero;
			m_textInfo = info;
		}
	}

	public class TextMeshPro : TMP_Text
	{
		protected override float em { get { return fontSize / 10; } }
		// In the object's own space, centred on it.
		public Bounds bounds { get { ForceMeshUpdate(); return new Bounds(Vector3.zero, laidOut); } }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
