/*
 * Produces a lowercase hex HMAC-SHA256 signature of a string. CreateHashCode removes question
 * marks, URL-encodes the text with urlEncode while keeping hyphen, underscore and period, and
 * builds the key from the static key plus an optional guid, URL-encoded the same way. It then
 * signs the UTF-8 bytes through signWithHMAC256.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class COAuth
{
	public static string mHashHmacEncodeKey = "YOUR_HMAC_KEY" ;

	private static string signWithHMAC256(byte[] dataToSign, byte[] keyBody)
	{
		var cryptor = new HMACSHA256(keyBody);
		var cryptText = cryptor.ComputeHash(dataToSign);

		var buffSignature = string.Empty;

		foreach (byte value in cryptText)
		{
			// Each digest byte becomes two lowercase hex digits, so the 32-byte hash becomes 64
			// characters; for example, 0x0A gives "0a".
			buffSignature +=  string.Format("{0,0:x2}", value);
		}

		return buffSignature;

	}

	private static string urlEncode(string str, Encoding enc)
	{
		StringBuilder buff = new StringBuilder();
		byte[] buf = enc.GetBytes(str);

		int iMax = buf.Length;

		for(int i=0; i < iMax; i++)
		{
			var numChar = buf[i];
			// A space becomes '+', ASCII digits and letters pass through, and every other byte
			// becomes %XX with uppercase hex, so "a b/" gives "a+b%2F".
			if(numChar == 0x20)
			{
				buff.Append('+');
			}
			else if((0x30 <= numChar && numChar <= 0x39)||
					(0x41 <= numChar && numChar <= 0x5a)||
					(0x61 <= numChar && numChar <= 0x7a) )
			{
				buff.Append((char)numChar);
			}
			else 
			{
				buff.Append("%" + numChar.ToString("X2"));
			}
		}
		return buff.ToString();
	}

	public static string CreateHashCode(string str, string guid = null)
	{
		//Hashコードを作成するのに渡された文字をURLエンコードしている。
		var hashOrigene = urlEncode(str.Replace("?",string.Empty),Encoding.UTF8);
		//"-",_",".”文字をURLエンコードされても変換しない。
		hashOrigene = hashOrigene.Replace("%2D", "-");
		hashOrigene = hashOrigene.Replace("%5F", "_");
		hashOrigene = hashOrigene.Replace("%2E", ".");

		//URLエンコードした文字列を使ってHMACのコードを作成する。
		//渡されるKeyの文字も同様にURLエンコードする

		string key = mHashHmacEncodeKey;
		if ( !string.IsNullOrEmpty( guid ) )
		{
			key += guid ;
		}
		var hashKey = urlEncode(key,Encoding.UTF8);

		byte[] dataToSign = System.Text.Encoding.UTF8.GetBytes(@hashOrigene);
		byte[] keyBody = System.Text.Encoding.UTF8.GetBytes(@hashKey);
		var hash = signWithHMAC256(dataToSign,keyBody);

		//作成したハッシュ値をURLエンコードする
		hash = urlEncode(hash, Encoding.UTF8);

		return hash;
	}

}
