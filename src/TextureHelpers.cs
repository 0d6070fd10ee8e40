/*
 * Pixel-array utilities for Texture2D: nearest-neighbour scaling, copying a rectangle out of or
 * into a pixel array, block averaging, filling with one colour, and saving as PNG. The
 * texture-level methods read pixels with GetPixels32, pass the array to the matching array method,
 * then write back with SetPixels32 and Apply. The rectangle, scaling and block methods index
 * pixels as row × width + column. Rectangles must lie inside the source size.
 */
using UnityEngine;
using System.IO;

public class TextureHelpers : MonoBehaviour 
{
	public static Color32[] ScaleColors(Color32[] c, int width, int height, int newWidth, int newHeight)
	{
		Color32[] scaled = new Color32[newWidth * newHeight];
	    // This is nearest-neighbour sampling. With width 4 and newWidth 2, XRatio is 2, so new
	    // column 1 reads old column 2.
	    float XRatio = (float)width / newWidth;
    	float YRatio = (float)height / newHeight; 
		 for (int i = 0; i < newHeight; i++)
	    {
	        // yFloor is the row start in the source. The column is added before flooring, so a
	        // fractional XRatio still lands on a whole index.
	        int yFloor = Mathf.FloorToInt(YRatio * i) * width;
	        int yFloorNew = i * newWidth;
	        for (int j = 0; j < newWidth; j++)
	        {
	            scaled[yFloorNew + j] = c[Mathf.FloorToInt(yFloor + XRatio * j)];
	        }
	    }
	    return scaled;
	}

	public static Texture2D ScaleTexture(Texture2D t, int newWidth, int newHeight)
	{
		Texture2D scaledTex = new Texture2D(newWidth, newHeight);
		scaledTex.SetPixels32(ScaleColors(t.GetPixels32(), t.width, t.height, newWidth, newHeight));
		scaledTex.Apply();
		return scaledTex;
	}
	
	public static void SaveTextureToFile(Texture2D texture, string fileName)
	{
		byte[] bytes = texture.EncodeToPNG();

		// The file is written under Application.dataPath and replaces any existing file of that
		// name.
		FileStream fs = File.Open(Application.dataPath + "/" + fileName, FileMode.Create);
		BinaryWriter bw = new BinaryWriter(fs);

		bw.Write(bytes);

		fs.Close();
	}
	
	public static Color32[] GetPartOfTheColors(Color32[] c, int w, int h, Rect TexturePart)
	{
		int NewWidth = (int)TexturePart.width;
		int NewHeight = (int)TexturePart.height;
		int NewTextureLength = NewWidth * NewHeight;
		
		Color32[] NewColorsArray = new Color32[NewTextureLength];
			
		for (int y = 0; y < NewHeight; y++)
		{
			for (int x = 0; x < NewWidth; x++) 
			{
				int CurrentNewTexturePosition = y * NewWidth + x;
				// Rect y counts rows from the start of the array. Example: with w 8 and the rect
				// at (2,1), new pixel (0,0) reads index 1 × 8 + 2 = 10.
				int CurrentOldTexturePosition = (int)((y + TexturePart.y) * w + (x + TexturePart.x));
				
				NewColorsArray[CurrentNewTexturePosition] = c[CurrentOldTexturePosition];
			}
		}
		
		return NewColorsArray;
	}
	
	public static Color32[] GetPartOfTheTextureColors(Texture2D sTexture, Rect TexturePart)
	{
		Color32[] OldColorsArray = sTexture.GetPixels32(0);
		return GetPartOfTheColors(OldColorsArray, sTexture.width, sTexture.height, TexturePart);	
	}
	
	public static Texture2D GetPartOfTheTexture(Texture2D sTexture, Rect TexturePart, TextureFormat tf)
	{
		int NewWidth = (int)TexturePart.width;
		int NewHeight = (int)TexturePart.height;
		
		Texture2D tmpTexture = new Texture2D(NewWidth, NewHeight, tf, true);
		
		// With a zero width or height, the texture is returned without any pixels set.
		if (NewWidth > 0 && NewHeight > 0)
		{
			tmpTexture.SetPixels32(GetPartOfTheTextureColors(sTexture, TexturePart));
			tmpTexture.Apply();
		}

		return tmpTexture;
	}

	public static Color32[] AddPixelsToColors(Color32[] c, Color32[] newPixels, int stWidth, Rect TexturePart)
	{
		int NewWidth = (int)TexturePart.width;
		int NewHeight = (int)TexturePart.height;
		int XOffset = (int)TexturePart.x;
		int YOffset = (int)TexturePart.y;
			
		for (int y = 0; y < NewHeight; y++)
		{
			for (int x = 0; x < NewWidth; x++) 
			{
				// Writes into c itself and returns that same array; newPixels is read as rows that
				// are NewWidth pixels long.
				int CurrentTargetPixel = (y + YOffset) * stWidth + (x + XOffset);
				int CurrentSourcePixel = y * NewWidth + x;
				// Once newPixels runs out, break ends only the current row, and every later row
				// also stops at its first pixel.
				if (CurrentSourcePixel < newPixels.Length)
				{
					c[CurrentTargetPixel] = newPixels[CurrentSourcePixel];
				} else break;
			}
		}
		
		return c;
	}
	
	public static void AddPixelsToTexture(Texture2D sTexture, Color32[] newPixels, Rect TexturePart)
	{
		int w = sTexture.width;
		
		Color32[] OldColorsArray = sTexture.GetPixels32(0);
		Color32[] NewColorsArray = AddPixelsToColors(OldColorsArray, newPixels, w, TexturePart);
		
		sTexture.SetPixels32(NewColorsArray);
		// Apply(false, false) skips mipmap regeneration and leaves the texture readable.
		sTexture.Apply(false, false);
	}
	

	public static Texture2D Blur(Texture2D image, int blurSize, bool BlurOnlyAlpha)
	{
		// The width is used for both sides, so the source must be square.
		int textureWidth = image.width;
   		// Create a new texture with the same width, height, and texture settings as the Source texture
	    Texture2D blurred = new Texture2D (textureWidth, textureWidth, image.format, false);
	    Color32[] originalPixels = image.GetPixels32(0);
	    // Set the pixels on the new blurred texture to the return value of the GetBlurredTexturePixels function
    
    	blurred.SetPixels32(BlurColors(originalPixels, textureWidth, blurSize, BlurOnlyAlpha));
    	// Apply all SetPixel calls
    	blurred.Apply();
    	// Return the blurred texture
    	blurred.Compress(false);

    	return blurred;		
	}
	
	/// <summary>
	/// Averages fixed blurSize × blurSize blocks rather than a sliding window, which gives a
	/// pixelated result; the array is read as a w × w square. With blurSize 4, each 4 × 4 block
	/// gets its mean, and edge blocks cut short by w average only the pixels they contain.
	/// </summary>
	public static Color32[] BlurColors(Color32[] c, int w, int blurSize, bool BlurOnlyAlpha)
	{
		Color32[] blurPixels = new Color32[c.Length];
	    // Loop through the blocks horizontally
	    for(int x = 0; x < w; x += blurSize)
	    {
	       // Loop through the blocks vertically
	       for(int y = 0; y < w; y += blurSize)
	       {      
	          // Start accumulating samples
	          Vector4 bcolor = new Vector4(0, 0, 0, 0);
	          // hits is at least 1, because each block starts inside the square.
	          int hits = 0;
	          int xEnd = x + blurSize;          
	          int yEnd = y + blurSize;          
	          
	          for(int xx = x; xx < xEnd && xx < w; xx++)
	          {
	             for(int yy = y; yy < yEnd && yy < w; yy++) 
	             {
	                Color32 sample = c[yy * w + xx];
	                // In alpha-only mode only alpha is summed and the output RGB is black;
	                // otherwise output alpha is 255.
	                if (BlurOnlyAlpha == false)
	                {
	                   	bcolor.x += sample.r;
	                	bcolor.y += sample.g;
	                	bcolor.z += sample.b;
				   	}
	                 else bcolor.w += sample.a;
	                 
	                 hits++;
	             }
	          }
	          
	          // Average the color
	          if (BlurOnlyAlpha == false)
	          {
		          bcolor.x /= hits;
		          bcolor.y /= hits;
		          bcolor.z /= hits;
		       } else bcolor.w /= hits;
		          
		       	for(int xx = x; xx < xEnd && xx < w; xx++)
		        {
		            for(int yy = y; yy < yEnd && yy < w; yy++) 
		            {  
		            	blurPixels[yy * w + xx] = BlurOnlyAlpha == false 
		            	? new Color32((byte)bcolor.x, (byte)bcolor.y, (byte)bcolor.z, 255)
		            	: new Color32(0, 0, 0, (byte)bcolor.w);
		            }
		         }
	       }
	    }
	    return blurPixels;
	}

	public static Texture2D InstantiateTextureColorFilled(int textureWidth, TextureFormat tf, Color32 c)
	{
		// Creates a square texture of one colour with no mipmaps; the last argument marks it as
		// linear rather than sRGB.
		Texture2D colorTexture = new Texture2D(textureWidth, textureWidth, tf, false, true);
		int textureWidthSquare = textureWidth*textureWidth;
		Color32[] pixels32 = new Color32[textureWidthSquare];
		for (int i = 0; i < pixels32.Length; i++)
		{
			pixels32[i] = c;
		}
		colorTexture.SetPixels32(pixels32);
		colorTexture.Apply();
		return colorTexture;
	}
}
