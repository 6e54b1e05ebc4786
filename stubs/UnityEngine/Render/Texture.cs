// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture, Cubemap and their enums
// (sizes and pixels are kept; LoadImage reads the PNG/JPEG size only; EncodeToPNG writes a real PNG).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		ETC2_RGBA8 = 47,
		R8 = 63,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGBFloat = 11,
		RFloat = 14,
		RHalf = 15,
		R8 = 16,
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		internal Texture() { }

		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
	}

	public sealed class Texture2D : Texture
	{
		// Unity fills a new texture with this grey
		private static readonly Color32 s_Blank = new Color32(205, 205, 205, 205);

		private Color32[] m_Pixels;
		private int m_OwnerId;

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public int mipmapCount { get; private set; } = 1;

		private Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

		/// <summary>
		/// linear is ignored here, while Unity uses it to choose between linear and sRGB sampling
		/// of the texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture2D: width and height must be positive");
			m_OwnerId = GetInstanceID();
			format = textureFormat;
			SetSize(width, height, s_Blank);
			mipmapCount = mipChain ? MipCount(width, height) : 1;
		}

		private static int MipCount(int w, int h)
		{
			int n = 1;
			int s = Math.Max(w, h);
			while (s > 1)
			{
				s >>= 1;
				n++;
			}
			return n;
		}

		private void SetSize(int w, int h, Color32 fill)
		{
			m_Width = w;
			m_Height = h;
			m_Pixels = new Color32[w * h];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = fill;
			m_OwnerId = GetInstanceID();
		}

		// an Instantiate copy shares the pixels of its original until it writes some
		private void EnsureOwn()
		{
			if (m_OwnerId == GetInstanceID()) return;
			m_Pixels = (Color32[])m_Pixels.Clone();
			m_OwnerId = GetInstanceID();
		}

		public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D.width is read-only"); }
		public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D.height is read-only"); }

		#region Pixels

		private int Index(int x, int y)
		{
			// out-of-range coordinates are repeated (the default wrap mode)
			x = ((x % m_Width) + m_Width) % m_Width;
			y = ((y % m_Height) + m_Height) % m_Height;
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			return m_Pixels[Index(x, y)];
		}

		// reads from the screen, which the headless stand-in never draws: the block becomes blank (opaque black)
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			EnsureOwn();
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					int x = destX + i, y = destY + j;
					if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = new Color32(0, 0, 0, 255);
				}
			}
		}
		#endregion

		#region Image files

		// takes the size from a PNG or JPEG header; the pixels are not decoded (grey)
		public bool LoadImage(byte[] data) => LoadImage(data, false);

		/// <summary>
		/// markNonReadable is ignored here, while Unity drops the readable pixel copy when it is
		/// true. So GetPixel keeps working after the load.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (ImageFile.TryReadSize(data, out int w, out int h, out bool isPng))
			{
				format = isPng ? TextureFormat.RGBA32 : TextureFormat.RGB24;
				SetSize(w, h, new Color32(128, 128, 128, 255));
				mipmapCount = mipmapCount > 1 ? MipCount(w, h) : 1;
				return true;
			}
			// Unity shows an 8x8 red image for data it cannot read
			SetSize(8, 8, new Color32(255, 0, 0, 255));
			return false;
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1;
			return ImageFile.EncodePng(m_Width, m_Height, m_Pixels, alpha);
		}
		#endregion
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() : this(256, 256, 24) { }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

		internal static void Reset()
		{
			lock (s_Pool) s_Pool.Clear();
		}
	}

	public sealed class Cubemap : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		private Cubemap() : this(64, TextureFormat.RGBA32, false) { }

		/// <summary>
		/// mipChain is ignored and no face pixels are kept, while Unity's Cubemap allocates six
		/// faces and a mip chain when one is asked for.
		/// </summary>
		public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = width;
			format = textureFormat;
		}
	}
}
