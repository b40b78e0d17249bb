// Stand-in for the game's server: the reading side of BinaryPacker
// (src/Assets/_Project/Scripts/TitleScene/Singleton/BinaryPacker.cs, layout in its top comment):
//   "_bdi" = Base64 of the body; body = header block (appver, guid), then the API's block if it has fields;
//   block = int16 field count, then per field: uint8 name length + ASCII name, uint8 type,
//           value: int32 (type 1) or int32 UTF-16 unit count + UTF-16LE units (type 2).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GameServerStandIn
{
	public static class PackedReader
	{
		private const byte TYPE_INT = 1;
		private const byte TYPE_STRING = 2;

		// reads every block of the body into _fields (int fields as int, string fields as string)
		public static void Read(string _base64, IDictionary<string, object> _fields)
		{
			if (string.IsNullOrEmpty(_base64))
			{
				return;
			}
			byte[] body;
			try
			{
				// a '+' left raw in the form comes back from url decoding as a space
				body = Convert.FromBase64String(_base64.Replace(' ', '+'));
			}
			catch (FormatException e)
			{
				throw new Refusal("通信エラー", "_bdi is not Base64: " + e.Message, ErrorCode.RETRY);
			}
			int ptr = 0;
			while (ptr < body.Length)
			{
				int count = ReadShort(body, ref ptr);
				for (int i = 0; i < count; i++)
				{
					int nameLength = ReadByte(body, ref ptr);
					Need(body, ptr, nameLength);
					string name = Encoding.ASCII.GetString(body, ptr, nameLength);
					ptr += nameLength;
					byte type = ReadByte(body, ref ptr);
					switch (type)
					{
					case TYPE_INT:
						_fields[name] = ReadInt(body, ref ptr);
						break;
					case TYPE_STRING:
						int units = ReadInt(body, ref ptr);
						if (units < 0)
						{
							throw Broken("negative text length in field " + name);
						}
						Need(body, ptr, units * 2);
						_fields[name] = Encoding.Unicode.GetString(body, ptr, units * 2);
						ptr += units * 2;
						break;
					default:
						throw Broken("field " + name + " has an unknown type " + type);
					}
				}
			}
		}

		private static Refusal Broken(string _why)
		{
			return new Refusal("通信エラー", "broken request: " + _why, ErrorCode.RETRY);
		}

		private static void Need(byte[] _buf, int _ptr, int _length)
		{
			if (_length < 0 || _ptr + _length > _buf.Length)
			{
				throw Broken("ends early at byte " + _ptr);
			}
		}

		private static byte ReadByte(byte[] _buf, ref int _ptr)
		{
			Need(_buf, _ptr, 1);
			return _buf[_ptr++];
		}

		private static int ReadShort(byte[] _buf, ref int _ptr)
		{
			Need(_buf, _ptr, 2);
			int value = (short)(_buf[_ptr] | (_buf[_ptr + 1] << 8));
			_ptr += 2;
			return value;
		}

		private static int ReadInt(byte[] _buf, ref int _ptr)
		{
			Need(_buf, _ptr, 4);
			int value = _buf[_ptr] | (_buf[_ptr + 1] << 8) | (_buf[_ptr + 2] << 16) | (_buf[_ptr + 3] << 24);
			_ptr += 4;
			return value;
		}
	}
}
