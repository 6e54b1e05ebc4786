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

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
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

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}

	public enum CubemapFace
	{
		Unknown = -1,
		PositiveX = 0,
		NegativeX = 1,
		PositiveY = 2,
		NegativeY = 3,
		PositiveZ = 4,
		NegativeZ = 5
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		internal Texture() { }

		public virtual int width { get => m_Width; set => m_Width = value; }
		public virtual int height { get => m_Height; set => m_Height = value; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
		public virtual bool isReadable => true;

		public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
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

		private static Texture2D s_White, s_Black, s_Gray, s_Red;

		private static Texture2D Solid(string name, Color32 c)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			t.name = name;
			for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
			return t;
		}

		public static Texture2D whiteTexture => s_White ?? (s_White = Solid("UnityWhite", new Color32(255, 255, 255, 255)));
		public static Texture2D blackTexture => s_Black ?? (s_Black = Solid("UnityBlack", new Color32(0, 0, 0, 255)));
		public static Texture2D grayTexture => s_Gray ?? (s_Gray = Solid("UnityGrey", new Color32(128, 128, 128, 255)));
		public static Texture2D redTexture => s_Red ?? (s_Red = Solid("UnityRed", new Color32(255, 0, 0, 255)));

		#region Pixels

		private int Index(int x, int y)
		{
			// out-of-range coordinates are clamped or repeated like the wrap mode says
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			else
			{
				x = Mathf.Clamp(x, 0, m_Width - 1);
				y = Mathf.Clamp(y, 0, m_Height - 1);
			}
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			return m_Pixels[Index(x, y)];
		}

		public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0), c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
			return Color.LerpUnclamped(Color.LerpUnclamped(c00, c10, tx), Color.LerpUnclamped(c01, c11, tx), ty);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			EnsureOwn();
			m_Pixels[y * m_Width + x] = color;
		}

		public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

		public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);

		public Color[] GetPixels(int miplevel) => GetPixels();

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			Color[] res = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					res[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
				}
			}
			return res;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) => GetPixels(x, y, blockWidth, blockHeight);

		public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);

		public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: array size does not match the block size");
			EnsureOwn();
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					m_Pixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
				}
			}
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) => SetPixels(x, y, blockWidth, blockHeight, colors);

		public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

		public Color32[] GetPixels32(int miplevel) => GetPixels32();

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture size");
			EnsureOwn();
			Array.Copy(colors, m_Pixels, m_Pixels.Length);
		}

		public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);

		private void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
				throw new ArgumentException("Texture2D: the block is outside the texture");
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			SetSize(width, height, s_Blank);
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			mipmapCount = hasMipMap ? MipCount(width, height) : 1;
			return Resize(width, height);
		}

		public bool Reinitialize(int width, int height) => Resize(width, height);

		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) => Resize(width, height, format, hasMipMap);

		public void Compress(bool highQuality) { }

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

		public byte[] GetRawTextureData()
		{
			byte[] data = new byte[m_Pixels.Length * 4];
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				data[i * 4] = m_Pixels[i].r;
				data[i * 4 + 1] = m_Pixels[i].g;
				data[i * 4 + 2] = m_Pixels[i].b;
				data[i * 4 + 3] = m_Pixels[i].a;
			}
			return data;
		}

		public void LoadRawTextureData(byte[] data)
		{
			if (data == null || data.Length < m_Pixels.Length * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			EnsureOwn();
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
			}
		}

		#endregion

		#region Image files

		// takes the size from a PNG or JPEG header; the pixels are not decoded (grey)
		public bool LoadImage(byte[] data) => LoadImage(data, false);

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

		// the stand-in has no JPEG encoder: the bytes are a PNG of the same pixels (image readers detect the format from the content)
		public byte[] EncodeToJPG() => EncodeToJPG(75);

		public byte[] EncodeToJPG(int quality) => ImageFile.EncodePng(m_Width, m_Height, m_Pixels, false);

		#endregion
	}

	public class RenderTexture : Texture
	{
		private static RenderTexture s_Active;
		private bool m_Created;

		internal RenderTexture() : this(256, 256, 24) { }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

		public static RenderTexture active
		{
			get => s_Active;
			set => s_Active = value;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool useMipMap { get; set; }
		public bool autoGenerateMips { get; set; } = true;
		public bool enableRandomWrite { get; set; }

		public bool Create()
		{
			m_Created = true;
			return true;
		}

		public void Release() { m_Created = false; }
		public bool IsCreated() => m_Created;
		public void DiscardContents() { }

		private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

		internal static void Reset()
		{
			s_Active = null;
			lock (s_Pool) s_Pool.Clear();
		}

		public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			lock (s_Pool)
			{
				for (int i = 0; i < s_Pool.Count; i++)
				{
					RenderTexture rt = s_Pool[i];
					if (rt != null && rt.m_Width == width && rt.m_Height == height && rt.depth == depthBuffer && rt.format == format)
					{
						s_Pool.RemoveAt(i);
						return rt;
					}
				}
			}
			RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
			created.name = "TempBuffer";
			created.Create();
			return created;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp == null) return;
			lock (s_Pool)
			{
				if (!s_Pool.Contains(temp)) s_Pool.Add(temp);
			}
		}
	}

	public sealed class Cubemap : Texture
	{
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		private Cubemap() : this(64, TextureFormat.RGBA32, false) { }

		public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = width;
			format = textureFormat;
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}
}
