/*
 * Checks texture scaling, cropping, pasting, filling, block blur and PNG saving on tiny textures
 * whose pixels encode their own positions. Grid writes x into red and y into green, row by row
 * from y 0, and At reads pixels back in the same row-major order, so each expected colour can be
 * read straight from its coordinates.
 */
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

[Collection("World")]
public class TextureHelpersTests
{
	public TextureHelpersTests(WorldFixture world) { }

	// A 4 x 4 texture whose pixel at (x, y) holds x in red and y in green.
	static Texture2D Grid()
	{
		Texture2D t = new Texture2D(4, 4);
		t.SetPixels32(Enumerable.Range(0, 16).Select(i => new Color32((byte)(i % 4), (byte)(i / 4), 0, 255)).ToArray());
		return t;
	}

	static Color32 At(Texture2D t, int x, int y) { return t.GetPixels32()[y * t.width + x]; }

	[Fact]
	public void ScalesCropsPastesAndFills()
	{
		Texture2D half = TextureHelpers.ScaleTexture(Grid(), 2, 2);
		// Halving keeps every second pixel, so the output's (1, 1) comes from source (2, 2).
		Assert.Equal(new Color32(2, 2, 0, 255), At(half, 1, 1));

		// The rect starts at x 1, y 2, so the part's (0, 0) is source (1, 2) and its (1, 1) is
		// source (2, 3); a zero-sized rect yields no pixels.
		Texture2D part = TextureHelpers.GetPartOfTheTexture(Grid(), new Rect(1f, 2f, 2f, 2f), TextureFormat.RGBA32);
		Assert.Equal(2, part.width);
		Assert.Equal(new Color32(1, 2, 0, 255), At(part, 0, 0));
		Assert.Equal(new Color32(2, 3, 0, 255), At(part, 1, 1));
		Assert.Empty(TextureHelpers.GetPartOfTheTexture(Grid(), new Rect(0f, 0f, 0f, 0f), TextureFormat.RGBA32).GetPixels32());

		Texture2D grid = Grid();
		Color32 white = new Color32(255, 255, 255, 255);
		// Three pixels for a 2 × 2 rect at (2, 1) fill it row by row: (2, 1), (3, 1) and then (2,
		// 2), leaving (3, 2) untouched.
		TextureHelpers.AddPixelsToTexture(grid, new[] { white, white, white }, new Rect(2f, 1f, 2f, 2f));
		Assert.Equal(white, At(grid, 3, 1));
		Assert.Equal(white, At(grid, 2, 2));
		Assert.Equal(new Color32(3, 2, 0, 255), At(grid, 3, 2));

		Texture2D filled = TextureHelpers.InstantiateTextureColorFilled(3, TextureFormat.RGBA32, white);
		Assert.Equal(9, filled.GetPixels32().Count(c => c.Equals(white)));
	}

	[Fact]
	public void BlursColourOrAlpha()
	{
		Texture2D t = new Texture2D(4, 4);
		Color32[] pixels = new Color32[16];
		pixels[1 * 4 + 1] = new Color32(200, 100, 40, 80);
		t.SetPixels32(pixels);
		// Size 2 averages each 2 × 2 block, so the one coloured pixel gives each channel a
		// quarter, 200 / 4 = 50; alpha is 255 unless blurring alpha, where 80 / 4 = 20 with black
		// colour.
		Texture2D blurred = TextureHelpers.Blur(t, 2, false);
		Assert.Equal(new Color32(50, 25, 10, 255), At(blurred, 0, 0));
		Assert.Equal(new Color32(50, 25, 10, 255), At(blurred, 1, 1));
		Assert.Equal(new Color32(0, 0, 0, 255), At(blurred, 3, 3));
		Assert.Equal(new Color32(0, 0, 0, 20), At(TextureHelpers.Blur(t, 2, true), 1, 0));
		// The whole 2 x 2 block gets its average, not just the pixels whose window reaches it.
		pixels[1 * 4 + 1] = new Color32();
		pixels[0] = new Color32(200, 100, 40, 80);
		t.SetPixels32(pixels);
		Assert.Equal(new Color32(50, 25, 10, 255), At(TextureHelpers.Blur(t, 2, false), 1, 1));
	}

	[Fact]
	public void SavesPngThatReadsBackWithItsPixels()
	{
		// dataPath is pointed at the temp folder, and the file is written there under the given
		// name.
		Application.dataPath = Path.GetTempPath();
		TextureHelpers.SaveTextureToFile(Grid(), "grid.png");
		ImageResult png = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(Application.dataPath, "grid.png")), ColorComponents.RedGreenBlueAlpha);
		Assert.Equal(4, png.Width);
		Assert.Equal(4, png.Height);
		// PNG rows run top-down, so the texture's top row (y 3) comes first.
		Assert.Equal(new byte[] { 1, 3, 0, 255 }, png.Data.Skip(4).Take(4));
		// Byte offset (3 × 4 + 2) × 4 is PNG row 3, x 2, which is texture row y 0: (2, 0).
		Assert.Equal(new byte[] { 2, 0, 0, 255 }, png.Data.Skip((3 * 4 + 2) * 4).Take(4));
	}
}
