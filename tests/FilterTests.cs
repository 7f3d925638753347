/*
 * Runs the filter on small padded images pinned with fixed and compares the bytes with hand-built
 * results. The cases cover erosion, dilation, alternation, copying and the identity strings. They
 * also check one alternating FilterImage run against four whole-image FilterCore passes, and that
 * FilterCore keeps to its region.
 */
using System;
using System.Linq;
using FilterSpace;
using Xunit;

public unsafe class FilterTests
{
	// A black 24-bit image, 9x8 with 4 padding bytes a row, white inside the given rectangles.
	const int W = 9, H = 8, Stride = 9 * 3 + 4;
	/// <summary>
	/// Rectangles are {x0, y0, x1, y1} with corners included, all three bytes of each pixel set and
	/// padding left 0; {1,1,1,1} writes bytes 34 to 36.
	/// </summary>
	static byte[] Image(params int[][] rects)
	{
		var img = new byte[Stride * H];
		foreach (var r in rects)
			for (int y = r[1]; y <= r[3]; y++)
				for (int i = r[0] * 3; i < r[2] * 3 + 3; i++)
					img[y * Stride + i] = 255;
		return img;
	}

	static filtersettings Block(byte* src, byte* dst, int w, int h, int stride, int ps, int it, int alt)
	{
		return new filtersettings { SourceData = src, DestinationData = dst, Width = w, Height = h, Stride = stride, PixelSize = ps, Iterations = it, Alternating = alt };
	}

	static byte[] Filter(byte[] src, int it, int alt)
	{
		var dst = new byte[src.Length];
		fixed (byte* s = src, d = dst)
		{
			var f = Block(s, d, W, H, Stride, 3, it, alt);
			Assert.True(ImageFilter.FilterImage(&f));
		}
		return dst;
	}

	[Fact]
	public void ErodesDilatesAlternatesAndCopies()
	{
		var src = Image(new[] { 1, 1, 1, 1 }, new[] { 4, 4, 6, 6 });
		var before = (byte[])src.Clone();
		// One dilation grows each shape a pixel in all eight directions, the dot to 0..2 and the
		// square to 3..7; one erosion removes the dot and keeps the square's centre.
		Assert.Equal(Image(new[] { 0, 0, 2, 2 }, new[] { 3, 3, 7, 7 }), Filter(src, 1, 0));
		Assert.Equal(Image(new[] { 5, 5, 5, 5 }), Filter(src, -1, 0));
		// Erosion then dilation deletes the dot but rebuilds the square.
		Assert.Equal(Image(new[] { 4, 4, 6, 6 }), Filter(src, -1, 1));
		// Three dilations clip at the borders: 1-3 becomes 0, and 6+3 becomes 8 in x and 7 in y.
		Assert.Equal(Image(new[] { 0, 0, 4, 4 }, new[] { 1, 1, 8, 7 }), Filter(src, 3, 0));
		Assert.Equal(src, Filter(src, 0, 1));
		Assert.Equal(before, src);
	}

	[Fact]
	public void IdentityIsWhatTheHostLists()
	{
		Assert.Equal("Erózió, Kiterjedés (Erosion, Dilation)", ImageFilter.GetFilterName());
		Assert.Equal("Morfológiai (bináris) szűrők", ImageFilter.GetFilterGroupName());
		Assert.Equal(new[] { 1000000, 1020000 }, new[] { ImageFilter.GetFilterVersion(), ImageFilter.GetAPIVersion() });
		Assert.False(ImageFilter.CanLocalize());
	}

	static byte[] Noise(int length)
	{
		var rnd = new Random(5);
		return Enumerable.Range(0, length).Select(i => (byte)rnd.Next(256)).ToArray();
	}

	[Fact]
	public void StripsOverSeveralPassesEqualOneRegion()
	{
		// Iterations 2 with alternation is dilate, erode, dilate, erode, which the loop repeats
		// with buffers swapped after each pass; padding bytes past w are not compared.
		const int w = 13, h = 11, stride = 16;
		var src = Noise(stride * h);
		var split = new byte[src.Length];
		var whole = (byte[])src.Clone();
		var next = new byte[src.Length];
		fixed (byte* s = src, d = split)
		{
			var f = Block(s, d, w, h, stride, 1, 2, 1);
			ImageFilter.FilterImage(&f);
		}
		foreach (int it in new[] { 1, -1, 1, -1 })
		{
			fixed (byte* s = whole, d = next)
			{
				var f = Block(s, d, w, h, stride, 1, it, 0);
				Assert.True(ImageFilter.FilterCore(&f, 0, 0, w, h));
			}
			var t = whole; whole = next; next = t;
		}
		for (int y = 0; y < h; y++)
			Assert.Equal(whole.Skip(y * stride).Take(w), split.Skip(y * stride).Take(w));
	}

	[Fact]
	public void CoreWritesOnlyItsRegion()
	{
		var src = Noise(Stride * H);
		var all = new byte[src.Length];
		var part = Enumerable.Repeat((byte)7, src.Length).ToArray();
		fixed (byte* s = src, a = all, p = part)
		{
			var f = Block(s, a, W, H, Stride, 3, -1, 0);
			ImageFilter.FilterCore(&f, 0, 0, W, H);
			f.DestinationData = p;
			ImageFilter.FilterCore(&f, 2, 3, 4, 2);
		}
		for (int i = 0; i < src.Length; i++)
		{
			int x = i % Stride / 3, y = i / Stride;
			bool inside = i % Stride < W * 3 && x >= 2 && x < 6 && y >= 3 && y < 5;
			// Bytes in columns 2 to 5 and rows 3 to 4 must equal the full run, edge pixels
			// included, and every other byte, padding too, keeps the 7.
			Assert.Equal(inside ? all[i] : 7, part[i]);
		}
	}
}
