// Stand-in for Unity's asset types TextAsset, Texture, Texture2D, Sprite and AudioClip: they hold their
// data (text, sizes, rects); textures have no pixels to show, and encode as a blank PNG of their size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		[SerializeField] byte[] m_bytes;

		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		[SerializeField] protected int m_Width;
		[SerializeField] protected int m_Height;

		protected Texture() { }

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		internal const int PlaceholderSize = 64;

		[SerializeField] TextureFormat m_Format;

		Texture2D() : this(PlaceholderSize, PlaceholderSize) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
			m_Format = textureFormat;
		}

		public TextureFormat format { get { return m_Format; } }

		/// <summary>Nothing is drawn, so the screen's pixels are blank and there is nothing to copy.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			return BlankPng.Encode(m_Width, m_Height, m_Format != TextureFormat.RGB24);
		}
	}

	public class Sprite : Object
	{
		[SerializeField] Texture2D m_Texture;
		[SerializeField] Rect m_Rect;
		[SerializeField] Vector2 m_Pivot;      // normalized, as given to Create
		[SerializeField] float m_PixelsPerUnit = 100f;

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null) throw new ArgumentNullException(nameof(texture));
			return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		/// <summary>The pivot in pixels from the rect's corner, as Unity gives it.</summary>
		public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }

		/// <summary>Seconds of sound: a placeholder holds none.</summary>
		public float length { get { return 0f; } }
	}

	/// <summary>Writes a valid PNG of the given size with every pixel blank (black, or clear with alpha).</summary>
	internal static class BlankPng
	{
		static uint[] s_crcTable;

		internal static byte[] Encode(int width, int height, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			var ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, (uint)width);
			WriteBigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8;                           // bits per channel
			ihdr[9] = (byte)(alpha ? 6 : 2);       // RGBA or RGB
			WriteChunk(png, "IHDR", ihdr);

			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * channels];   // filter byte 0, then zero pixels
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			WriteBigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			var typeBytes = Encoding.ASCII.GetBytes(type);
			s.Write(typeBytes, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
			var crcBytes = new byte[4];
			WriteBigEndian(crcBytes, 0, crc);
			s.Write(crcBytes, 0, 4);
		}

		static uint Crc(uint crc, byte[] data)
		{
			if (s_crcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_crcTable = table;
			}
			foreach (var b in data) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}
