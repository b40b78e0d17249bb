// Stand-in for the game's server: the writing side of the game's BinUtils (src/utils/BinUtils.cs).
// Each Write* puts a value in exactly the bytes BinUtils.Read* (and BinaryLoader's pointer steps) take back.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
	public sealed class BinWriter
	{
		private readonly List<byte> m_bytes = new List<byte>();

		public byte[] ToArray()
		{
			return m_bytes.ToArray();
		}

		// buffer[pointer++]
		public void WriteByte(int _value)
		{
			m_bytes.Add((byte)_value);
		}

		// ((int)buffer[pointer++] == 1 ? true : false)
		public void WriteBool(bool _value)
		{
			m_bytes.Add(_value ? (byte)1 : (byte)0);
		}

		// BinUtils.ReadShort: 2 bytes, little endian
		public void WriteShort(int _value)
		{
			if (_value < short.MinValue || _value > ushort.MaxValue)
			{
				throw new ArgumentOutOfRangeException(nameof(_value), _value, "does not fit the 2 bytes BinUtils.ReadShort reads");
			}
			m_bytes.Add((byte)(_value & 0xff));
			m_bytes.Add((byte)((_value >> 8) & 0xff));
		}

		// BinUtils.ReadInt: 4 bytes, little endian
		public void WriteInt(int _value)
		{
			m_bytes.Add((byte)(_value & 0xff));
			m_bytes.Add((byte)((_value >> 8) & 0xff));
			m_bytes.Add((byte)((_value >> 16) & 0xff));
			m_bytes.Add((byte)((_value >> 24) & 0xff));
		}

		// BinUtils.ReadString(buf, ptr, false): 1 byte length, then one byte per char (Latin-1)
		public void WriteString(string _value)
		{
			_value = _value ?? string.Empty;
			if (_value.Length > byte.MaxValue)
			{
				throw new ArgumentException("string longer than " + byte.MaxValue + " chars: " + _value);
			}
			WriteByte(_value.Length);
			WriteLatin1(_value);
		}

		// BinUtils.ReadUnicode: 2 byte length in chars, then each char as 2 bytes (UTF-16 LE).
		// The reader turns '|' into a line break, so line breaks are written as '|'.
		public void WriteUnicode(string _value)
		{
			_value = ToWire(_value);
			if (_value.Length > short.MaxValue)
			{
				throw new ArgumentException("text longer than " + short.MaxValue + " chars");
			}
			WriteShort(_value.Length);
			WriteUtf16(_value);
		}

		private static string ToWire(string _value)
		{
			return (_value ?? string.Empty).Replace("\r\n", "\n").Replace('\n', '|');
		}

		private void WriteLatin1(string _value)
		{
			for (int i = 0; i < _value.Length; i++)
			{
				if (_value[i] > 0xff)
				{
					throw new ArgumentException("BinUtils.ReadString reads one byte per char; not a Latin-1 text: " + _value);
				}
				m_bytes.Add((byte)_value[i]);
			}
		}

		private void WriteUtf16(string _value)
		{
			for (int i = 0; i < _value.Length; i++)
			{
				m_bytes.Add((byte)(_value[i] & 0xff));
				m_bytes.Add((byte)(_value[i] >> 8));
			}
		}
	}
}
