// Stand-in for UnityEngine.UI (Unity engine): Graphic and its kinds (Image, RawImage, Text) and the Shadow/Outline effects.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Something drawn on a canvas: holds its colour; nothing is rendered.</summary>
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}

	public class RawImage : Graphic
	{
		[SerializeField] private Texture m_Texture;

		public Texture texture { get => m_Texture; set => m_Texture = value; }

		/// <summary>Sizes the rect to the texture's pixel size.</summary>
		public void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
		}
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MinSize = 10;
		[SerializeField] private int m_MaxSize = 40;

		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get => m_Font; set => m_Font = value; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
		public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
		public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
		public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
		public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }

		/// <summary>Plain estimate without font metrics: half an em per character of the longest line.</summary>
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * 0.5f;
			}
		}
	}

	public class Shadow : UIBehaviour
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
	}

	public class Outline : Shadow { }
}
