using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace FilterSpace {
    public class ImageFilterBase
    {
        /// <summary>
        /// Replaces all children of fs with the image description in a fixed order. A null fs does
        /// nothing. The Data pointer is stored as its decimal address, and ChannelsBitAllocation is
        /// left empty.
        /// </summary>
        public unsafe static void CreateImageSetting(xml_node fs, string pin_name, int Width, int Height, int Stride, int Packed, int Interleaved, int ChannelCount, int PixelSize, byte* Data)
        {
            if (fs != null)
                {
                    fs.children.Clear();
                    fs.children.Add(new xml_node(fs, "PinName", "", pin_name));
                    fs.children.Add(new xml_node(fs, "Width", "", ((long)Width).ToString()));
                    fs.children.Add(new xml_node(fs, "Height", "", ((long)Height).ToString()));
                    fs.children.Add(new xml_node(fs, "Stride", "", ((long)Stride).ToString()));
                    fs.children.Add(new xml_node(fs, "Packed", "", ((long)Packed).ToString()));
                    fs.children.Add(new xml_node(fs, "Interleaved", "", ((long)Interleaved).ToString()));
                    fs.children.Add(new xml_node(fs, "ChannelCount", "", ((long)ChannelCount).ToString()));
                    fs.children.Add(new xml_node(fs, "PixelSize", "", ((long)PixelSize).ToString()));
                    fs.children.Add(new xml_node(fs, "Data", "", ((long)Data).ToString()));
                    fs.children.Add(new xml_node(fs, "ChannelsBitAllocation", "", ""));
                }
        }
    }

    public class ImageFilter : ImageFilterBase {
		public static int GetAPIVersion() {
			return 1020000;
		}

		public static string GetFilterName() {
			return "Erózió, Kiterjedés (Erosion, Dilation)";
		}

		public static string GetFilterGroupName() {
			return "Morfológiai (bináris) szűrők";
		}

		public static int GetFilterVersion() {
			return 1000000;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool CanLocalize() {
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool FilterCore(filtersettings* f, int sx, int sy, int sw, int sh) {
			return false;
        }
	}
}
