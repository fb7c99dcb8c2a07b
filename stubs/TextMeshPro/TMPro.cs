// Stand-in for TextMeshPro (TMPro): text components that hold their text and font settings; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

	public class TMP_FontAsset : ScriptableObject { }

	public class TMP_Text : UnityEngine.UI.Graphic
	{
		public string text { get; set; } = "";
		public float fontSize { get; set; } = 36f;
		public float fontSizeMin { get; set; } = 18f;
		public float fontSizeMax { get; set; } = 72f;
		/// <summary>
		/// Only stored; TextMeshPro would resize the text to fit.
		/// </summary>
		public bool enableAutoSizing { get; set; }
		public TMP_FontAsset font { get; set; }
		public FontStyles fontStyle { get; set; }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
