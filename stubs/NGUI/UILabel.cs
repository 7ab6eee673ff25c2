// Stand-in for NGUI's UILabel, NGUIText and NGUIMath: a label holds its text and settings; its
// printed size and the link under a point come from a plain fixed-width text layout (a wide
// character is fontSize wide, any other half of it) with NGUI's [..] markup left out.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] Font mTrueTypeFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { mAlignment = value; }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { mOverflow = value; }
	}

	/// <summary>0 means any number of lines.</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = Mathf.Max(value, 0); }
	}

	/// <summary>Colour at the top of the text's vertical gradient.</summary>
	public Color gradientTop
	{
		get { return mGradientTop; }
		set { mGradientTop = value; }
	}

	/// <summary>Colour at the bottom of the text's vertical gradient.</summary>
	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { mGradientBottom = value; }
	}

	/// <summary>Size of the laid-out text: it wraps at the label's width unless it resizes freely.</summary>
	public Vector2 printedSize
	{
		get
		{
			var glyphs = Layout();
			float w = 0f;
			int lines = 0;
			foreach (Glyph g in glyphs)
			{
				w = Mathf.Max(w, g.x + g.width);
				lines = Mathf.Max(lines, g.line + 1);
			}
			if (lines == 0 && mText.Length > 0) lines = 1;
			return new Vector2(w, lines * mFontSize);
		}
	}

	/// <summary>The link ([url=...]) of the character at a world position, or null.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 local = transform.InverseTransformPoint(worldPos);
		Vector2 size = printedSize;
		Vector2 po = pivotOffset;
		// Layout space: x to the right from the left edge, y down from the top edge.
		float x = local.x + po.x * size.x;
		float y = (1f - po.y) * size.y - local.y;
		foreach (Glyph g in Layout())
		{
			if (x >= g.x && x < g.x + g.width && y >= g.line * mFontSize && y < (g.line + 1) * mFontSize)
				return g.url;
		}
		return null;
	}

	struct Glyph
	{
		public float x;
		public float width;
		public int line;
		public string url;
	}

	/// <summary>Places the visible characters of the text, line by line.</summary>
	List<Glyph> Layout()
	{
		var glyphs = new List<Glyph>();
		bool wrap = mOverflow != Overflow.ResizeFreely;
		float x = 0f;
		int line = 0;
		string url = null;
		for (int i = 0; i < mText.Length; ++i)
		{
			char c = mText[i];
			if (c == '[')
			{
				int end = mText.IndexOf(']', i);
				if (end > i)
				{
					string tag = mText.Substring(i + 1, end - i - 1);
					if (NGUIText.IsMarkup(tag))
					{
						if (tag.StartsWith("url=")) url = tag.Substring(4);
						else if (tag == "/url") url = null;
						i = end;
						continue;
					}
				}
			}
			if (c == '\n')
			{
				++line;
				x = 0f;
				continue;
			}
			float w = NGUIText.CharWidth(c, mFontSize);
			if (wrap && x > 0f && x + w > mWidth)
			{
				++line;
				x = 0f;
			}
			if (mMaxLineCount > 0 && line >= mMaxLineCount) break;
			glyphs.Add(new Glyph { x = x, width = w, line = line, url = url });
			x += w;
		}
		return glyphs;
	}
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	/// <summary>Width of a character in the fixed-width layout: CJK and other wide characters take a full em.</summary>
	internal static float CharWidth(char c, int fontSize)
	{
		return c >= '\u1100' ? fontSize : fontSize * 0.5f;
	}

	/// <summary>Whether the text between brackets is one of NGUI's markup tags (a colour "rrggbb"/"rrggbbaa", "-", b, i, u, s, sub, sup, c, url=...).</summary>
	internal static bool IsMarkup(string tag)
	{
		switch (tag)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url":
				return true;
		}
		if (tag.StartsWith("url=")) return true;
		if (tag.Length != 6 && tag.Length != 8) return false;
		foreach (char ch in tag)
			if (!((ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F'))) return false;
		return true;
	}

	/// <summary>The text without its markup tags.</summary>
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && IsMarkup(text.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}
}

public static class NGUIMath
{
	/// <summary>World bounds of the corners of every widget under the transform (itself included).</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		return WidgetBounds(trans, null, trans.position);
	}

	/// <summary>Bounds of the corners of every widget under content, in the space of relativeTo.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		return WidgetBounds(content, relativeTo, relativeTo.InverseTransformPoint(content.position));
	}

	static Bounds WidgetBounds(Transform content, Transform relativeTo, Vector3 empty)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(empty, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
		}
		var b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
