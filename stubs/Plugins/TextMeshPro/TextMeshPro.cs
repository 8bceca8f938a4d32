// Replacement for TextMeshPro (TMPro), a text renderer: text, colour, size and visible characters are plain
// data and nothing is drawn; textInfo's counts (characters, words, pages) are worked out from the text.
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
		static readonly Regex tag = new Regex("<[^>]*>");
		string m_text = "";
		public float fontSize = 36f;
		public int maxVisibleCharacters = 99999;
		TMP_TextInfo m_textInfo;

		public string text { get { return m_text; } set { m_text = value ?? ""; m_textInfo = null; } }
		public TMP_TextInfo textInfo { get { if (m_textInfo == null) ForceMeshUpdate(); return m_textInfo; } }

		// Counts the characters shown (rich-text tags are not shown), the words and the one page they fill.
		public void ForceMeshUpdate()
		{
			string shown = tag.Replace(m_text, "");
			TMP_TextInfo info = new TMP_TextInfo { characterCount = shown.Length };
			List<TMP_WordInfo> words = new List<TMP_WordInfo>();
			for (int i = 0; i < shown.Length; i++)
			{
				if (char.IsWhiteSpace(shown[i])) continue;
				while (i + 1 < shown.Length && !char.IsWhiteSpace(shown[i + 1])) i++;
				words.Add(new TMP_WordInfo { lastCharacterIndex = i });
			}
			info.wordInfo = words.ToArray();
			info.pageCount = shown.Length > 0 ? 1 : 0;
			info.pageInfo[0] = new TMP_PageInfo { lastCharacterIndex = shown.Length - 1 };
			m_textInfo = info;
		}
	}

	public class TextMeshPro : TMP_Text
	{
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
