using System;
using System.Collections.Generic;
using System.Text;

namespace Valbezo.Utils
{
	public enum XMLNodeType
	{
		Element,
		Text
	}

	public interface IXMLNode
	{
		string value { get; set; }
		XMLNodeType type { get; }
		IXMLNode Parent { get; }
		List<IXMLNode> Children { get; }
		List<XMLAttribute> Attributes { get; }
	}

	[Serializable]
	public struct XMLAttribute
	{
		public string name;
		public string value;

		public XMLAttribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}

	/// <summary>
	/// The text inside an element (entities decoded). Like XMLElement, it appends itself to its parent.
	/// </summary>
	[Serializable]
	public class XMLTextNode : IXMLNode
	{
		protected string valueString;
		protected IXMLNode parentNode;

		public XMLTextNode(string text, IXMLNode parent)
		{
			valueString = text;
			parentNode = parent;
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}

		public string value
		{
			get { return valueString; }
			set { valueString = value; }
		}

		public XMLNodeType type
		{
			get { return XMLNodeType.Text; }
		}

		public IXMLNode Parent
		{
			get { return parentNode; }
		}

		public List<IXMLNode> Children
		{
			get { return new List<IXMLNode>(); }
		}

		public List<XMLAttribute> Attributes
		{
			get { return new List<XMLAttribute>(); }
		}
	}

	/// <summary>
	/// A small XML reader: elements, attributes, text, comments, the &lt;?xml?&gt; declaration and
	/// DOCTYPE (both skipped), and the entities &amp;amp; &amp;lt; &amp;gt; &amp;quot; &amp;apos; and &amp;#n;.
	/// Text made only of white space is dropped. Parse gives the root element, or null for malformed text.
	/// </summary>
	public class XMLParser
	{
		private string _xml;
		private int _pos;

		public XMLParser(string xml)
		{
			_xml = xml;
		}

		public XMLElement Parse()
		{
			if (string.IsNullOrEmpty(_xml))
			{
				return null;
			}
			_pos = 0;
			try
			{
				SkipMisc();
				XMLElement root = ReadElement(null);
				SkipMisc();
				return _pos == _xml.Length ? root : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		private bool At(string s)
		{
			return string.CompareOrdinal(_xml, _pos, s, 0, s.Length) == 0;
		}

		private void SkipPast(string end)
		{
			int i = _xml.IndexOf(end, _pos, StringComparison.Ordinal);
			if (i < 0)
			{
				throw new FormatException();
			}
			_pos = i + end.Length;
		}

		private void SkipSpaces()
		{
			while (_pos < _xml.Length && char.IsWhiteSpace(_xml[_pos]))
			{
				_pos++;
			}
		}

		private void SkipMisc()
		{
			while (true)
			{
				SkipSpaces();
				if (At("<?")) SkipPast("?>");
				else if (At("<!--")) SkipPast("-->");
				else if (At("<!")) SkipPast(">");
				else return;
			}
		}

		private void Expect(char c)
		{
			if (_pos >= _xml.Length || _xml[_pos] != c)
			{
				throw new FormatException();
			}
			_pos++;
		}

		private string ReadName()
		{
			int start = _pos;
			while (_pos < _xml.Length && !char.IsWhiteSpace(_xml[_pos]) && "/>=<\"'".IndexOf(_xml[_pos]) < 0)
			{
				_pos++;
			}
			if (_pos == start)
			{
				throw new FormatException();
			}
			return _xml.Substring(start, _pos - start);
		}

		private XMLElement ReadElement(IXMLNode parent)
		{
			Expect('<');
			string name = ReadName();
			XMLElement element = new XMLElement(name, parent);
			while (true)
			{
				SkipSpaces();
				if (At("/>"))
				{
					_pos += 2;
					return element;
				}
				if (At(">"))
				{
					_pos++;
					break;
				}
				string attributeName = ReadName();
				SkipSpaces();
				Expect('=');
				SkipSpaces();
				char quote = _pos < _xml.Length ? _xml[_pos] : '\0';
				int end = (quote == '"' || quote == '\'') ? _xml.IndexOf(quote, _pos + 1) : -1;
				if (end < 0)
				{
					throw new FormatException();
				}
				element.Attributes.Add(new XMLAttribute(attributeName, Decode(_xml.Substring(_pos + 1, end - _pos - 1))));
				_pos = end + 1;
			}
			while (true)
			{
				if (_pos >= _xml.Length)
				{
					throw new FormatException();
				}
				if (At("</"))
				{
					_pos += 2;
					if (ReadName() != name)
					{
						throw new FormatException();
					}
					SkipSpaces();
					Expect('>');
					return element;
				}
				if (At("<!--")) SkipPast("-->");
				else if (At("<?")) SkipPast("?>");
				else if (At("<")) ReadElement(element);
				else
				{
					int end = _xml.IndexOf('<', _pos);
					if (end < 0)
					{
						throw new FormatException();
					}
					string text = _xml.Substring(_pos, end - _pos);
					_pos = end;
					if (text.Trim().Length > 0)
					{
						new XMLTextNode(Decode(text), element);
					}
				}
			}
		}

		private static string Decode(string s)
		{
			if (s.IndexOf('&') < 0)
			{
				return s;
			}
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				int semi = s[i] == '&' ? s.IndexOf(';', i) : -1;
				string entity = semi > i ? s.Substring(i + 1, semi - i - 1) : null;
				string decoded = null;
				switch (entity)
				{
					case null: break;
					case "amp": decoded = "&"; break;
					case "lt": decoded = "<"; break;
					case "gt": decoded = ">"; break;
					case "quot": decoded = "\""; break;
					case "apos": decoded = "'"; break;
					default:
						int code;
						if (entity.StartsWith("#x") && int.TryParse(entity.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out code)
						 || entity.StartsWith("#") && int.TryParse(entity.Substring(1), out code))
						{
							if (code < 0 || code > 0x10FFFF || (code >= 0xD800 && code <= 0xDFFF))
							{
								break;
							}
							decoded = char.ConvertFromUtf32(code);
						}
						break;
				}
				if (decoded == null)
				{
					// An unknown entity or a lone '&' is kept as written.
					sb.Append(s[i]);
					continue;
				}
				sb.Append(decoded);
				i = semi;
			}
			return sb.ToString();
		}
	}
}
