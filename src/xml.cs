/*
 * Holds a tree of named elements, each with an attribute string, a text value and ordered
 * children, and moves it to and from a text stream. xml_node looks children up by name without
 * regard to case, and its setters update the first match or append a new child. xml_parser writes
 * one element per line with tab indentation and reads that form back tag by tag, keeping a cursor
 * on the open element and stepping up to its parent at each closing tag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class xml_node : IDisposable
{
	public xml_node(xml_node _parent, string _name, string _attrs, string _value)
	{
		parent = _parent;
		name = _name;
		attributes = _attrs;
		value = _value;
	}

	private void DisposeChildren()
    {
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				children[num]?.Dispose();
				num++;
			}
			while (num < children.Count);
		}

		children.Clear();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool XmlIsChildExist(string tag)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				// Names match ignoring case, so a tag of "width" finds a child named "Width".
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					return true;
				}
				num++;
			}
			while (num < children.Count);
		}

		return false;
	}

	/// <summary>
	/// Convert.ToInt32 gives 0 for a null value and throws for empty, non-numeric or out-of-range
	/// text, in which case false is returned and *ivalue keeps its old content.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool XmlGetIntValue(int* ivalue)
	{
		try
		{
			*ivalue = Convert.ToInt32(value);
		}
		catch (Exception)
		{
			return false;
		}

		return true;
	}

	public unsafe void XmlSetIntValue(int* ivalue)
	{
		value = (*ivalue).ToString();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool XmlGetIntPtrValue(IntPtr* ip)
	{
		// The text is read as the long that the setter writes; text that is no such number, or
		// that does not fit a pointer, returns false and *ip is left untouched.
		try
		{
			*ip = (IntPtr)Convert.ToInt64(value);
		}
		catch (Exception)
		{
			return false;
		}

		return true;
	}

	public void XmlSetIntPtrValue(IntPtr ip)
	{
		value = ((long)ip).ToString();
	}

	public void XmlAddTag(string tag)
	{
		children.Add(new xml_node(this, tag, "", ""));
	}

	/// <summary>
	/// Only the first match is returned, and node keeps its old reference when there is none.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool XmlGetChildByName(ref xml_node node, string tag)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					node = children[num];
					return true;
				}
				num++;
			}
			while (num < children.Count);
		}

		return false;
	}

	public void XmlRemoveChildByName(string tag)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					children[num]?.Dispose();
					children.RemoveAt(num);
					return;
				}
				num++;
			}
			while (num < children.Count);
		}
	}

	/// <summary>
	/// The first matching child is overwritten unless keepprevious is set, in which case its
	/// existing value wins; with no match a new child is appended with the given value.
	/// </summary>
	public void XmlSetChildValueByName(string tag, string value, [MarshalAs(UnmanagedType.U1)] bool keepprevious)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					if (!keepprevious)
					{
						children[num].value = value;
					}
					return;
				}
				num++;
			}
			while (num < children.Count);
		}

		children.Add(new xml_node(this, tag, "", value));
	}

	public void XmlSetChildValueByName(string tag, int value, [MarshalAs(UnmanagedType.U1)] bool keepprevious)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					if (!keepprevious)
					{
						children[num].value = value.ToString();
					}
					return;
				}
				num++;
			}
			while (num < children.Count);
		}

		children.Add(new xml_node(this, tag, "", value.ToString()));
	}

	public void XmlSetChildValueByName(string tag, int value)
	{
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				if (children[num].name.ToUpper() == tag.ToUpper())
				{
					children[num].value = value.ToString();
					return;
				}
				num++;
			}
			while (num < children.Count);
		}

		children.Add(new xml_node(this, tag, "", value.ToString()));
	}

	public int DangerousGetSize()
	{
		// Counts two bytes per character of name, attributes and value plus 16 per node, summed
		// over the subtree: a leaf named "Width" with value "640" gives (5 + 0 + 3) * 2 + 16 = 32.
		int size = (name.Length + attributes.Length + value.Length) * 2 + 16;
		int num = 0;
		if (0 < children.Count)
		{
			do
			{
				size = children[num].DangerousGetSize() + size;
				num++;
			}
			while (num < children.Count);
		}
		return size;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			DisposeChildren();
		}
	}

	public void Dispose()
	{
	    Dispose(true);
		GC.SuppressFinalize(this);
	}

	public readonly List<xml_node> children = new List<xml_node>();

	public xml_node parent;

	public string name;

	public string attributes;

	public string value;
}

public class xml_parser
{
	/// <summary>
	/// Writes the opening tag and value, the children one tab deeper, then the closing tag and a
	/// newline; a leaf stays on one line, while an element with children gets its closing tag on
	/// its own indented line.
	/// </summary>
	public static void write_xmltree_into_file(StreamWriter sw, xml_node node, string tabs)
	{
		if (sw != null && node != null)
		{
            sw.Write(tabs + "<" + node.name);
			if (node.attributes != "")
			{
                sw.Write(" " + node.attributes);
			}

            sw.Write(">" + node.value);
			if (node.children.Count != 0)
			{
                sw.Write("\n");
			}
			int num = 0;
            if (0 < node.children.Count)
            {
                do
                {
                    write_xmltree_into_file(sw, node.children[num], tabs + "\t");
                    num++;
                }
                while(num < node.children.Count);
            }
			if (node.children.Count != 0)
			{
                sw.Write(tabs);
			}

            sw.Write("</" + node.name + ">\n");
		}
	}

	/// <summary>
	/// Reads a tree written by write_xmltree_into_file. An element's value is the text right after
	/// its opening tag. Of the elements at the top level the last one read is returned, so a
	/// leading "&lt;?...?&gt;" declaration gives way to the root after it. Null for no element.
	/// </summary>
	public static xml_node read_xmltree_from_file(StreamReader sr)
	{
		xml_node root = null;
		xml_node node = null;
		string value = "";
		// Text before the first tag is dropped; read_value also consumes the '<', so each tag
		// gathered below starts after it.
		read_value(sr, ref value);
		while (sr.Peek() >= 0)
		{
			string xml_tag = "";
			while (sr.Peek() >= 0 && !xml_tag.EndsWith(">"))
			{
				xml_tag += (char)sr.Read();
			}
			string name = "";
			string attributes = "";
			int result = interpret_tag(ref xml_tag, ref name, ref attributes);
			// The text up to the next '<' belongs to this tag; after a closing tag it is read but
			// not kept.
			read_value(sr, ref value);
			if (result == 2)
			{
				node = node.parent;
				continue;
			}
			xml_node child = new xml_node(node, name, attributes, result == 1 ? value : "");
			if (node == null)
			{
				root = child;
			}
			else
			{
				node.children.Add(child);
			}
			// Only an opening tag becomes the new cursor; a self-closing tag or declaration is
			// added as a leaf with an empty value.
			if (result == 1)
			{
				node = child;
			}
		}
		return root;
	}

	/// <summary>
	/// Returns 1 for an opening tag, 2 for a closing one and 0 for one ending in '/' or '?'. The
	/// first run of non-space characters is the name and everything after the next space is
	/// attributes, so "Data a=1/&gt;" gives name Data, attributes a=1 and result 0.
	/// </summary>
	private static int interpret_tag(ref string xml_tag, ref string name, ref string attributes)
	{
		int result = 1;
		if (xml_tag[0] == '<')
		{
			xml_tag = xml_tag.Substring(1);
		}
		if (xml_tag[0] == '?')
		{
			xml_tag = xml_tag.Substring(1);
		}
		if (xml_tag[0] == '/')
		{
			xml_tag = xml_tag.Substring(1);
			result = 2;
		}
		if (xml_tag[xml_tag.Length - 1] == '>')
		{
			xml_tag = xml_tag.Substring(0, xml_tag.Length - 1);
		}
		if (xml_tag[xml_tag.Length - 1] == '?' || xml_tag[xml_tag.Length - 1] == '/')
		{
			xml_tag = xml_tag.Substring(0, xml_tag.Length - 1);
			result = 0;
		}
		name = xml_tag;
		string text = "";
		for (int i = 0; i < name.Length; i++)
		{
			if (name[i] != ' ')
			{
				text += name[i];
			}
			if (name[i] == ' ' && text.Length >= 1)
			{
				attributes = name.Substring(i + 1);
				name = text;
				break;
			}
		}
		return result;
	}

	private static void read_value(StreamReader xml, ref string value)
	{
		value = "";
		while (xml.Peek() >= 0)
		{
			char c = (char)xml.Read();
			switch (c)
			{
			case '<':
				return;
			// Tabs and line breaks are dropped, so the writer's indentation and newlines vanish,
			// but so would any inside a stored value; reading stops at, and consumes, the next
			// '<'.
			case '\t':
			case '\n':
			case '\r':
				break;
			default:
				value += c;
				break;
			}
		}
	}
}
