using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads text data (UTF-8) line by line and as CSV rows.
/// </summary>
public class ByteReader
{
	protected readonly string pText;
	protected int pOffset;

	public ByteReader(byte[] bytes)
	{
		pText = bytes == null ? string.Empty : new UTF8Encoding(false).GetString(bytes);
		// skip the byte order mark
		if (pText.Length > 0 && pText[0] == '\uFEFF')
		{
			pOffset = 1;
		}
	}

	/// <summary>True while there is data left to read.</summary>
	public bool canRead
	{
		get { return pOffset < pText.Length; }
	}

	/// <summary>
	/// Reads the next CSV row and returns its fields, or null at the end of the data.
	/// Fields may be quoted ("..."), hold the separator or line breaks, and "" inside quotes stands for one quote.
	/// </summary>
	public List<string> ReadCSV(char separator = ',')
	{
		if (!canRead)
		{
			return null;
		}

		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		while (pOffset < pText.Length)
		{
			char c = pText[pOffset++];
			if (quoted)
			{
				if (c == '"')
				{
					if (pOffset < pText.Length && pText[pOffset] == '"')
					{
						field.Append('"');
						++pOffset;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"' && field.Length == 0)
			{
				quoted = true;
			}
			else if (c == separator)
			{
				fields.Add(field.ToString());
				field.Clear();
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && pOffset < pText.Length && pText[pOffset] == '\n')
				{
					++pOffset;
				}
				break;
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString());
		return fields;
	}
}
