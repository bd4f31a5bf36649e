// Stand-in for the NGUI interface library's Localization: the interface texts by key, read from the
// Localization.csv resource (first column KEY, then one column a language, headed with the
// language's SystemLanguage name: English, Spanish...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The table is read on first use. A quoted field may hold commas, line breaks and "" for a quote.
/// </summary>
public static class Localization
{
	private const string DEFAULT_LANGUAGE = "English";

	private static string _language = DEFAULT_LANGUAGE;
	private static List<string> _header;
	private static Dictionary<string, List<string>> _rows;

	/// <summary>
	/// The language whose column Get reads; one without a column leaves English.
	/// </summary>
	public static string language
	{
		get { return _language; }
		set { _language = Column(value) > 0 ? value : DEFAULT_LANGUAGE; }
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when the table has no text for it.
	/// </summary>
	public static string Get(string key)
	{
		int column = Column(_language);
		List<string> row;
		if (column > 0 && key != null && _rows.TryGetValue(key, out row) && column < row.Count && row[column] != "")
		{
			return row[column];
		}
		return key;
	}

	/// <summary>
	/// The column of the language, 0 or less when there is none (column 0 holds the keys).
	/// </summary>
	private static int Column(string name)
	{
		if (_rows == null)
		{
			TextAsset table = Resources.Load("Localization") as TextAsset;
			if (table == null)
			{
				return -1;
			}
			List<List<string>> lines = ParseCsv(table.text);
			_header = lines.Count > 0 ? lines[0] : new List<string>();
			_rows = new Dictionary<string, List<string>>();
			for (int i = 1; i < lines.Count; i++)
			{
				if (lines[i][0] != "")
				{
					_rows[lines[i][0]] = lines[i];
				}
			}
		}
		return _header.IndexOf(name);
	}

	private static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> lines = new List<List<string>>();
		List<string> line = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"')
				{
					field.Append(c);
				}
				else if (i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else
				{
					quoted = false;
				}
			}
			else if (c == '"' && field.Length == 0)
			{
				quoted = true;
			}
			else if (c == ',' || c == '\n' || c == '\r')
			{
				line.Add(field.ToString());
				field.Length = 0;
				if (c != ',')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					lines.Add(line);
					line = new List<string>();
				}
			}
			else
			{
				field.Append(c);
			}
		}
		if (field.Length > 0 || line.Count > 0)
		{
			line.Add(field.ToString());
			lines.Add(line);
		}
		return lines;
	}
}
