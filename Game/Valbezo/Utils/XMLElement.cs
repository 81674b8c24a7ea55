/*
 * Represents one element of a parsed XML tree: its tag name, parent, child nodes and attributes.
 * Each constructor links the new element into its parent's Children list, so a tree is built by
 * creating each child with its parent.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo.Utils 
{
	[System.Serializable]
	 public class XMLElement : IXMLNode 
	 {
		protected string		valueString;		// changing to "value" conflicts with Unity inspector thing
		protected IXMLNode		parentNode;
		protected List<IXMLNode> childList;
		protected List<XMLAttribute> attributeList;

		/// <summary>
		/// The passed lists are stored as given, not copied, so later changes the caller makes to
		/// them show up in this element.
		/// </summary>
		public XMLElement(string name, IXMLNode parent, List<IXMLNode> children, List<XMLAttribute> attributes)
		{
			valueString = name;
			parentNode =  parent;
			childList = children;
			attributeList = attributes;
			
			// The element is added to its parent here, so callers must not add it again or it is
			// listed twice.
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}
		
		public XMLElement(string name, IXMLNode parent, List<IXMLNode> children)
		{
			valueString = name;
			parentNode =  parent;
			childList = children;
			attributeList = new List<XMLAttribute>();
			
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}
	
		public XMLElement(string name, IXMLNode parent)
		{
			valueString = name;
			parentNode =  parent;
			childList = new List<IXMLNode>();
			attributeList = new List<XMLAttribute>();
			
			if (parent != null)
			{
				parent.Children.Add(this);
			}
		}
		
		// IXMLNode Members
		public string value
		{
			get { return valueString; }
			set { valueString = value; }
		}

		/// <summary>
		/// Fixed rather than stored, so code such as the config parser can tell elements apart from
		/// other node kinds.
		/// </summary>
		public XMLNodeType type
		{
			get { return XMLNodeType.Element; }
		}

		public IXMLNode Parent
		{
			get { return parentNode; }
		}
		
		public List<IXMLNode> Children
		{
			get { return childList; }
			set { childList = value; }
		}
		public List<XMLAttribute> Attributes
		{
			get { return attributeList; }
			set { attributeList = value; }
		}
	}
}
