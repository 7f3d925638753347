// A stand-in for the image-processing program that loads the filter: it does the host's part and
// no more.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FilterSpace;

static class Host
{
	/// <summary>
	/// Returns 2 for a bad command line, and 0 both after a cancelled dialog and after a full run;
	/// unsafe because the filter calls take the address of f and its fields.
	/// </summary>
	static unsafe int Main(string[] args)
	{
		if (args.Length != 3 && !(args.Length == 4 && args[3] == "--dialog"))
		{
			Console.Error.WriteLine("usage: Host <input image> <output image> <settings file> [--dialog]");
			return 2;
		}
		Console.WriteLine(ImageFilter.GetFilterName() + " (" + ImageFilter.GetFilterGroupName() + ")");
		Console.WriteLine("filter version " + ImageFilter.GetFilterVersion() + ", API " + ImageFilter.GetAPIVersion() + ", localizable: " + ImageFilter.CanLocalize());

		// A missing settings file, or one the reader returns null for, gives an empty Settings
		// root, so the lookups below fail and f keeps zeros.
		xml_node root = null;
		if (File.Exists(args[2]))
			using (StreamReader sr = new StreamReader(args[2]))
				root = xml_parser.read_xmltree_from_file(sr);
		if (root == null)
			root = new xml_node(null, "Settings", "", "");
		filtersettings f = new filtersettings();
		xml_node node = null;
		if (root.XmlGetChildByName(ref node, "Iterations"))
			node.XmlGetIntValue(&f.Iterations);
		if (root.XmlGetChildByName(ref node, "Alternating"))
			node.XmlGetIntValue(&f.Alternating);

		// A fourth argument can only be --dialog here; cancelling returns before the image is
		// opened or any file is written.
		if (args.Length == 4 && !ImageFilter.ShowSettings(&f))
		{
			Console.WriteLine("cancelled");
			return 0;
		}
		Console.WriteLine("Iterations " + f.Iterations + ", Alternating " + f.Alternating);

		using (Bitmap input = new Bitmap(args[0]))
		using (Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format24bppRgb))
		{
			Rectangle all = new Rectangle(0, 0, input.Width, input.Height);
			// LockBits converts any input to 24-bit RGB, hence PixelSize 3; both locks share size
			// and format, and f.Stride comes from the source.
			BitmapData src = input.LockBits(all, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			BitmapData dst = output.LockBits(all, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			f.SourceData = (byte*)src.Scan0;
			f.DestinationData = (byte*)dst.Scan0;
			f.Width = input.Width;
			f.Height = input.Height;
			f.Stride = src.Stride;
			f.PixelSize = 3;
			ImageFilter.FilterImage(&f);

			root.XmlSetChildValueByName("Iterations", f.Iterations);
			root.XmlSetChildValueByName("Alternating", f.Alternating);
			foreach (string pin in new[] { "Input", "Output" })
			{
				// Creates the pin node only if it is absent; CreateImageSetting then replaces its
				// children, recording the locked buffer's address as Data.
				root.XmlSetChildValueByName(pin, "", true);
				root.XmlGetChildByName(ref node, pin);
				ImageFilterBase.CreateImageSetting(node, pin, f.Width, f.Height, f.Stride, 1, 1, 3, 3, pin == "Input" ? f.SourceData : f.DestinationData);
			}
			input.UnlockBits(src);
			output.UnlockBits(dst);
			// out.png gives *.PNG, which is looked up in each encoder's semicolon-separated list;
			// with no match First throws and neither file is saved.
			string ext = "*" + Path.GetExtension(args[1]).ToUpperInvariant();
			output.Save(args[1], ImageCodecInfo.GetImageEncoders().First(c => c.FilenameExtension.Split(';').Contains(ext)), null);
		}
		using (StreamWriter sw = new StreamWriter(args[2]))
			xml_parser.write_xmltree_into_file(sw, root, "");
		Console.WriteLine("saved " + args[1] + " and " + args[2]);
		return 0;
	}
}
