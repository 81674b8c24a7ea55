using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Valbezo.Utils
{
	public enum XMLNodeType
	{
		Element,
		Text
	}

	public interface IXMLNode
	{
		string value { get; }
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
	/// Reads XML with the runtime's reader (line ends and attribute values kept as written, no namespaces,
	/// DOCTYPE, comments and processing instructions skipped). Text made only of white space is dropped.
	/// Parse gives the root element, or null for malformed text.
	/// </summary>
	public class XMLParser
	{
		private string _xml;

		public XMLParser(string xml)
		{
			_xml = xml;
		}

		public XMLElement Parse()
		{
			XMLElement root = null;
			IXMLNode current = null;
			try
			{
				using (XmlTextReader reader = new XmlTextReader(new StringReader(_xml ?? string.Empty)))
				{
					reader.Namespaces = false;
					reader.DtdProcessing = DtdProcessing.Ignore;
					reader.WhitespaceHandling = WhitespaceHandling.None;
					reader.EntityHandling = EntityHandling.ExpandEntities;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							XMLElement element = new XMLElement(reader.Name, current);
							root = root ?? element;
							if (!reader.IsEmptyElement)
							{
								current = element;
							}
							while (reader.MoveToNextAttribute())
							{
								element.Attributes.Add(new XMLAttribute(reader.Name, reader.Value));
							}
						}
						else if (reader.NodeType == XmlNodeType.EndElement)
						{
							current = current.Parent;
						}
						else if ((reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) && reader.Value.Trim().Length > 0)
						{
							new XMLTextNode(reader.Value, current);
						}
					}
				}
			}
			catch (XmlException)
			{
				return null;
			}
			return root;
		}
	}
}
