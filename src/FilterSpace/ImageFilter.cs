using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using FilterTemplate;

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
                    fs.children.Add(new xml_node(fs, "Width", "", Width.ToString()));
                    fs.children.Add(new xml_node(fs, "Height", "", Height.ToString()));
                    fs.children.Add(new xml_node(fs, "Stride", "", Stride.ToString()));
                    fs.children.Add(new xml_node(fs, "Packed", "", Packed.ToString()));
                    fs.children.Add(new xml_node(fs, "Interleaved", "", Interleaved.ToString()));
                    fs.children.Add(new xml_node(fs, "ChannelCount", "", ChannelCount.ToString()));
                    fs.children.Add(new xml_node(fs, "PixelSize", "", PixelSize.ToString()));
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
			// One pass: the minimum (Iterations < 0) or maximum (> 0) over the 3x3 neighbourhood
			// inside the image, or a copy (0).
			int ps = f->PixelSize;
			for (int y = sy; y < sy + sh; y++)
				for (int x = sx; x < sx + sw; x++)
					for (int c = 0; c < ps; c++) {
						byte v = f->SourceData[(long)y * f->Stride + x * ps + c];
						if (f->Iterations != 0)
							for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, f->Height - 1); ny++)
								for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, f->Width - 1); nx++) {
									byte n = f->SourceData[(long)ny * f->Stride + nx * ps + c];
									if (f->Iterations < 0 ? n < v : n > v)
										v = n;
								}
						f->DestinationData[(long)y * f->Stride + x * ps + c] = v;
					}
			return true;
        }

		/// <summary>
		/// Shows the settings dialog on a copy of the block, and writes the copy back only when
		/// Apply is clicked. Returns whether it was.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool ShowSettings(filtersettings* f) {
			filtersettings copy = *f;
			using (SettingsForm form = new SettingsForm(&copy)) {
				form.ShowDialog();
				if (!form.FilterCancelled)
					*f = copy;
				return !form.FilterCancelled;
			}
		}

		/// <summary>
		/// Runs the passes that the block names, each over one strip of rows a core, from the
		/// source image into the destination image. The source is left as it was.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool FilterImage(filtersettings* f) {
			int n = Math.Abs(f->Iterations);
			int passes = n == 0 ? 1 : (f->Alternating == 1 ? 2 * n : n);
			int strips = Math.Min(Environment.ProcessorCount, f->Height);
			// Passes alternate between a scratch image and the destination, so the last one ends
			// in the destination.
			IntPtr scratch = passes > 1 ? Marshal.AllocHGlobal((IntPtr)((long)f->Stride * f->Height)) : IntPtr.Zero;
			filtersettings pass = *f;
			int sign = Math.Sign(f->Iterations);
			Semaphore sync = new Semaphore(0, strips);
			Semaphore[] upd = new Semaphore[strips];
			nCoreProcessor[] cores = new nCoreProcessor[strips];
			for (int i = 0; i < strips; i++) {
				int y0 = (int)((long)i * f->Height / strips);
				int y1 = (int)((long)(i + 1) * f->Height / strips);
				upd[i] = new Semaphore(0, 1);
				cores[i] = new nCoreProcessor(&pass, 0, y0, f->Width, y1 - y0, passes, sync, upd[i]);
			}
			for (int p = 0; p < passes; p++) {
				pass.Iterations = p % 2 == 1 && f->Alternating == 1 ? -sign : sign;
				pass.SourceData = p == 0 ? f->SourceData : pass.DestinationData;
				pass.DestinationData = (passes - 1 - p) % 2 == 0 ? f->DestinationData : (byte*)scratch;
				for (int i = 0; i < strips; i++)
					upd[i].Release();
				for (int i = 0; i < strips; i++)
					sync.WaitOne();
			}
			for (int i = 0; i < strips; i++)
				cores[i].Dispose();
			if (scratch != IntPtr.Zero)
				Marshal.FreeHGlobal(scratch);
			return true;
		}
	}
}
