// Stand-in for NGUI's Localization, ByteReader and UILocalize. A language's text file (what
// Settings.loadNguiLanguage hands to Localization.Set: Resources/<Language>, e.g. "Korean") is
// read either as "key = value" lines or as CSV whose first row is "KEY,<Language1>,<Language2>..."
// (the column named after the language is used, else the first value column). A "\n" written
// in a value is a line break.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Localization
{
	static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	/// <summary>Makes the text of the file the current language's; null bytes leave the language empty.</summary>
	public static void Set(string languageName, byte[] bytes)
	{
		var dict = new Dictionary<string, string>();
		if (bytes != null)
		{
			var reader = new ByteReader(bytes);
			if (reader.StartsWith("KEY,")) ReadCsv(reader, languageName, dict);
			else dict = reader.ReadDictionary();
		}
		mDictionary = dict;

		foreach (UILocalize loc in UILocalize.list.ToArray())
			if (loc != null) loc.OnLocalize();
	}

	static void ReadCsv(ByteReader reader, string languageName, Dictionary<string, string> dict)
	{
		List<string> header = reader.ReadCSV();
		int column = header.IndexOf(languageName);
		if (column < 1) column = 1;
		for (List<string> row = reader.ReadCSV(); row != null; row = reader.ReadCSV())
		{
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
			string value = column < row.Count ? row[column] : "";
			dict[row[0]] = value.Replace("\\n", "\n");
		}
	}

	/// <summary>The text of the key in the current language; the key itself when there is none.</summary>
	public static string Get(string key)
	{
		if (key == null) return null;
		string value;
		return mDictionary.TryGetValue(key, out value) ? value : key;
	}

	/// <summary>The key's text, with the arguments put in its {0}, {1}... places.</summary>
	public string getString(string key, params object[] args)
	{
		string text = Get(key);
		return args != null && args.Length > 0 ? string.Format(text, args) : text;
	}
}

/// <summary>Reads a text file (UTF-8, byte order mark skipped) line by line or as CSV rows.</summary>
public class ByteReader
{
	readonly string mText;
	int mOffset;

	public ByteReader(byte[] bytes)
	{
		mText = bytes != null ? Encoding.UTF8.GetString(bytes) : "";
		if (mText.Length > 0 && mText[0] == '\uFEFF') mOffset = 1;
	}

	public bool canRead { get { return mOffset < mText.Length; } }

	internal bool StartsWith(string prefix) { return string.CompareOrdinal(mText, mOffset, prefix, 0, prefix.Length) == 0; }

	/// <summary>The next line without its line ending, or null at the end.</summary>
	public string ReadLine()
	{
		if (!canRead) return null;
		int end = mOffset;
		while (end < mText.Length && mText[end] != '\n' && mText[end] != '\r') ++end;
		string line = mText.Substring(mOffset, end - mOffset);
		if (end < mText.Length && mText[end] == '\r') ++end;
		if (end < mText.Length && mText[end] == '\n') ++end;
		mOffset = end;
		return line;
	}

	/// <summary>"key = value" lines; empty lines and lines starting with "//" are skipped.</summary>
	public Dictionary<string, string> ReadDictionary()
	{
		var dict = new Dictionary<string, string>();
		for (string line = ReadLine(); line != null; line = ReadLine())
		{
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			string key = line.Substring(0, eq).Trim();
			string value = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			if (key.Length > 0) dict[key] = value;
		}
		return dict;
	}

	/// <summary>
	/// The fields of the next CSV row, or null at the end: fields are split by commas; a quoted
	/// field may hold commas, line breaks and doubled quotes.
	/// </summary>
	public List<string> ReadCSV()
	{
		if (!canRead) return null;
		var fields = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		while (mOffset < mText.Length)
		{
			char c = mText[mOffset++];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (mOffset < mText.Length && mText[mOffset] == '"')
				{
					field.Append('"');
					++mOffset;
				}
				else quoted = false;
			}
			else if (c == '"' && field.Length == 0) quoted = true;
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && mOffset < mText.Length && mText[mOffset] == '\n') ++mOffset;
				break;
			}
			else field.Append(c);
		}
		fields.Add(field.ToString());
		return fields;
	}
}

/// <summary>Sets the label on its object to the text of its key, when enabled and when the language is set.</summary>
public class UILocalize : MonoBehaviour
{
	internal static List<UILocalize> list = new List<UILocalize>();

	public string key;

	bool mStarted;

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		if (mStarted) OnLocalize();
	}

	void OnDisable() { list.Remove(this); }

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	internal void OnLocalize()
	{
		if (string.IsNullOrEmpty(key)) return;
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.Get(key);
	}
}
