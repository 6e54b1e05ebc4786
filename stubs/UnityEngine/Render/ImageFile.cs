// Stand-in for the Unity engine: image file helpers behind Texture2D (PNG/JPEG header sizes, a real PNG encoder).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	internal static class ImageFile
	{
		private static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		internal static bool TryReadSize(byte[] data, out int width, out int height, out bool isPng)
		{
			width = height = 0;
			isPng = false;
			if (data == null || data.Length < 24) return false;
			bool png = true;
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != s_PngSignature[i]) png = false;
			}
			if (png)
			{
				// the first chunk is IHDR: width and height are big-endian at bytes 16..23
				if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
				width = ReadInt32BE(data, 16);
				height = ReadInt32BE(data, 20);
				isPng = true;
				return width > 0 && height > 0;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int pos = 2;
				while (pos + 4 <= data.Length)
				{
					if (data[pos] != 0xFF)
					{
						pos++;
						continue;
					}
					byte marker = data[pos + 1];
					if (marker == 0xFF)
					{
						pos++;
						continue;
					}
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
					{
						pos += 2;
						continue;
					}
					if (marker == 0xD9 || marker == 0xDA) return false;
					int length = (data[pos + 2] << 8) | data[pos + 3];
					bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (sof)
					{
						if (pos + 9 > data.Length) return false;
						height = (data[pos + 5] << 8) | data[pos + 6];
						width = (data[pos + 7] << 8) | data[pos + 8];
						return width > 0 && height > 0;
					}
					pos += 2 + length;
				}
			}
			return false;
		}

		private static int ReadInt32BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];

		// pixels are bottom-up as in Unity; PNG rows are top-down
		internal static byte[] EncodePng(int width, int height, Color32[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			byte[] raw = new byte[(width * channels + 1) * height];
			int p = 0;
			for (int row = 0; row < height; row++)
			{
				int y = height - 1 - row;
				raw[p++] = 0; // filter: none
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[p++] = c.r;
					raw[p++] = c.g;
					raw[p++] = c.b;
					if (alpha) raw[p++] = c.a;
				}
			}
			byte[] compressed;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
				{
					z.Write(raw, 0, raw.Length);
				}
				compressed = ms.ToArray();
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(s_PngSignature, 0, 8);
				byte[] ihdr = new byte[13];
				WriteInt32BE(ihdr, 0, width);
				WriteInt32BE(ihdr, 4, height);
				ihdr[8] = 8; // bit depth
				ihdr[9] = (byte)(alpha ? 6 : 2); // colour type: RGBA or RGB
				ihdr[10] = 0; // compression
				ihdr[11] = 0; // filter
				ihdr[12] = 0; // interlace
				WriteChunk(png, "IHDR", ihdr);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void WriteInt32BE(byte[] d, int o, int v)
		{
			d[o] = (byte)(v >> 24);
			d[o + 1] = (byte)(v >> 16);
			d[o + 2] = (byte)(v >> 8);
			d[o + 3] = (byte)v;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			WriteInt32BE(len, 0, data.Length);
			s.Write(len, 0, 4);
			byte[] typeBytes = { (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3] };
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = Crc32.Update(0xFFFFFFFFu, typeBytes);
			crc = Crc32.Update(crc, data) ^ 0xFFFFFFFFu;
			byte[] crcBytes = new byte[4];
			WriteInt32BE(crcBytes, 0, (int)crc);
			s.Write(crcBytes, 0, 4);
		}

		private static class Crc32
		{
			private static readonly uint[] s_Table = CreateTable();

			private static uint[] CreateTable()
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				return table;
			}

			internal static uint Update(uint crc, byte[] data)
			{
				for (int i = 0; i < data.Length; i++)
				{
					crc = s_Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
				}
				return crc;
			}
		}
	}
}
