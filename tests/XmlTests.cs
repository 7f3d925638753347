/*
 * Exercises xml_node and xml_parser: lookups, setters and removal, integer and pointer values,
 * size, disposal, writer layout, CreateImageSetting and reading back. Names match regardless of
 * case and only the first match counts, so Tree holds Width and width to show which one each call
 * reaches. ReaderTests compares trees by a recursive shape string.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FilterSpace;
using Xunit;

public unsafe class XmlTests
{
	static xml_node Tree()
	{
		var root = new xml_node(null, "Settings", "", "");
		root.XmlSetChildValueByName("Width", "640", false);
		root.children.Add(new xml_node(root, "width", "", "2"));
		return root;
	}

	[Fact]
	public void FindSetAndRemoveMatchTheFirstChildIgnoringCase()
	{
		var root = Tree();
		xml_node found = null;
		Assert.True(root.XmlGetChildByName(ref found, "wIdTh"));
		Assert.Same(root.children[0], found);
		// A failed lookup returns false and leaves the ref argument as it was.
		Assert.False(root.XmlGetChildByName(ref found, "Height"));
		Assert.Same(root.children[0], found);
		Assert.True(root.XmlIsChildExist("WIDTH"));
		Assert.False(root.XmlIsChildExist("Height"));

		// Passing true only adds a missing child: width keeps 640 and Height is appended; false or
		// the default overwrites the first match.
		root.XmlSetChildValueByName("width", "3", true);
		root.XmlSetChildValueByName("Height", 4, true);
		Assert.Equal(new[] { "640", "2", "4" }, root.children.Select(c => c.value));
		root.XmlSetChildValueByName("width", 5, false);
		root.XmlSetChildValueByName("height", 6);
		Assert.Equal(new[] { "5", "2", "6" }, root.children.Select(c => c.value));

		root.children[0].XmlAddTag("Inner");
		var first = root.children[0];
		// Removal takes only the first match and empties the removed node's children.
		root.XmlRemoveChildByName("WIDTH");
		Assert.Empty(first.children);
		Assert.Equal(new[] { "2", "6" }, root.children.Select(c => c.value));
	}

	[Fact]
	public void IntAndPointerValuesRoundTrip()
	{
		var node = new xml_node(null, "n", "", "");
		int i = -7, got = 9;
		node.XmlSetIntValue(&i);
		Assert.Equal("-7", node.value);
		Assert.True(node.XmlGetIntValue(&got));
		Assert.Equal(-7, got);
		node.value = "abc";
		Assert.False(node.XmlGetIntValue(&got));
		Assert.Equal(-7, got);

		// The cast of a value wider than 32 bits needs a 64-bit process; a failed parse leaves
		// back unchanged.
		IntPtr big = (IntPtr)0x123456789AL, back = IntPtr.Zero;
		node.XmlSetIntPtrValue(big);
		Assert.True(node.XmlGetIntPtrValue(&back));
		Assert.Equal(big, back);
		node.value = "x";
		Assert.False(node.XmlGetIntPtrValue(&back));
		Assert.Equal(big, back);
	}

	[Fact]
	public void SizeAndDisposal()
	{
		Assert.Equal(32, new xml_node(null, "Width", "", "640").DangerousGetSize());
		var root = Tree();
		var child = root.children[0];
		child.XmlAddTag("Inner");
		// One term per node, each 16 plus two bytes per character of name and value: Settings 32,
		// Width with 640 32, width with 2 28, Inner 26.
		Assert.Equal(32 + 32 + 28 + 26, root.DangerousGetSize());
		root.Dispose();
		Assert.Empty(root.children);
		Assert.Empty(child.children);
	}

	static string Write(xml_node node)
	{
		var ms = new MemoryStream();
		using (var sw = new StreamWriter(ms))
			xml_parser.write_xmltree_into_file(sw, node, "");
		// ToArray still works after the writer closes the stream; a leading byte order mark is
		// dropped if present.
		return Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF');
	}

	[Fact]
	public void WriterIndentsChildrenAndPutsAttributesAfterTheName()
	{
		var root = new xml_node(null, "Settings", "v=\"1\"", "");
		root.XmlSetChildValueByName("Iterations", -2);
		root.XmlAddTag("Image");
		root.children[1].XmlSetChildValueByName("Width", 4);
		// One tab per depth, newline endings, attributes after a space, and a leaf's value on the
		// same line as its tags.
		Assert.Equal("<Settings v=\"1\">\n\t<Iterations>-2</Iterations>\n\t<Image>\n\t\t<Width>4</Width>\n\t</Image>\n</Settings>\n", Write(root));
		Assert.Equal("<a>b</a>\n", Write(new xml_node(null, "a", "", "b")));
	}

	[Fact]
	public void CreateImageSettingReplacesChildrenWithTheImage()
	{
		var node = Tree();
		ImageFilterBase.CreateImageSetting(node, "in", 3, 2, 12, 1, 1, 3, 3, (byte*)0x123456789AL);
		Assert.Equal(new[] { "PinName", "Width", "Height", "Stride", "Packed", "Interleaved", "ChannelCount", "PixelSize", "Data", "ChannelsBitAllocation" }, node.children.Select(c => c.name));
		// Existing children are replaced, the pointer is written in decimal, and the call with a
		// null node must not throw.
		Assert.Equal(new[] { "in", "3", "2", "12", "1", "1", "3", "3", "78187493530", "" }, node.children.Select(c => c.value));
		Assert.All(node.children, c => Assert.Same(node, c.parent));
		ImageFilterBase.CreateImageSetting(null, "in", 3, 2, 12, 1, 1, 3, 3, null);
	}
}

public class ReaderTests
{
	static xml_node Read(string text)
	{
		using (var sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))))
			return xml_parser.read_xmltree_from_file(sr);
	}

	static string Shape(xml_node n)
	{
		// Also checks every child's parent link while building the string.
		return n.name + "[" + n.attributes + "]=" + n.value + "(" + string.Join(",", n.children.Select(c => { Assert.Same(n, c.parent); return Shape(c); })) + ")";
	}

	[Fact]
	public void ReadsBackWhatTheWriterWrote()
	{
		var root = new xml_node(null, "Settings", "v=\"1\"", "");
		root.XmlSetChildValueByName("Iterations", -2);
		root.children.Add(new xml_node(root, "Image", "pin=\"in\" x=\"y\"", ""));
		root.children[1].XmlSetChildValueByName("Width", 4);
		root.children[1].XmlAddTag("Empty");
		root.XmlSetChildValueByName("Name", "a b", false);
		var ms = new MemoryStream();
		using (var sw = new StreamWriter(ms))
			xml_parser.write_xmltree_into_file(sw, root, "");
		Assert.Equal(Shape(root), Shape(Read(Encoding.UTF8.GetString(ms.ToArray()))));
	}

	[Fact]
	public void ReadsDeclarationAndEmptyElements()
	{
		// The declaration is skipped, whitespace between elements yields no value, <a/> becomes an
		// empty element, and attributes stay raw text.
		var root = Read("<?xml version=\"1.0\"?>\n<root>\n\t<a/>\n\t<b k=\"v\">1</b>\n</root>\n");
		Assert.Null(root.parent);
		Assert.Equal("root[]=(a[]=(),b[k=\"v\"]=1())", Shape(root));
	}
}
