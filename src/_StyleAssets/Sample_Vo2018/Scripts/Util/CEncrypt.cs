using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// ローカル保存データの暗号化 (LocalSaveData が使う)
/// AES-256 (CBC, PKCS7)。鍵は鍵文字列の SHA-256、空の鍵文字列には既定の鍵文字列 DEFAULT_KEY を使う。
/// 暗号文は Base64 ( IV 16 byte + 暗号化した UTF-8 文字列 )。IV は毎回ランダム
/// </summary>
public static class CEncrypt
{
	#region Define

	/// <summary>鍵文字列を渡されなかった時の既定の鍵文字列 (LocalSaveData の書き込みと同じもの)</summary>
	private const string DEFAULT_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

	private const int IV_SIZE = 16;

	#endregion

	#region Method

	/// <summary>
	/// 文字列を暗号化する
	/// </summary>
	/// <param name="_text">平文</param>
	/// <param name="_key">鍵文字列 (空なら既定の鍵)</param>
	/// <returns>Base64 の暗号文</returns>
	public static string EncryptString(string _text, string _key)
	{
		byte[] plain = Encoding.UTF8.GetBytes(_text ?? string.Empty);
		using (Aes aes = CreateAes(_key))
		{
			aes.GenerateIV();
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
				byte[] result = new byte[IV_SIZE + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, IV_SIZE);
				Buffer.BlockCopy(cipher, 0, result, IV_SIZE, cipher.Length);
				return Convert.ToBase64String(result);
			}
		}
	}

	/// <summary>
	/// EncryptString で暗号化した文字列を元に戻す
	/// 暗号文が壊れている、または鍵が違う時は例外 (FormatException / CryptographicException)
	/// </summary>
	/// <param name="_cipherText">Base64 の暗号文</param>
	/// <param name="_key">鍵文字列 (空なら既定の鍵)</param>
	/// <returns>平文</returns>
	public static string DecryptString(string _cipherText, string _key)
	{
		byte[] data = Convert.FromBase64String((_cipherText ?? string.Empty).Trim());
		if (data.Length < IV_SIZE + 16 || (data.Length - IV_SIZE) % 16 != 0)
		{
			throw new CryptographicException("CEncrypt: the data is not an encrypted string.");
		}
		byte[] iv = new byte[IV_SIZE];
		Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
		using (Aes aes = CreateAes(_key))
		{
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] plain = decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
				return Encoding.UTF8.GetString(plain);
			}
		}
	}

	private static Aes CreateAes(string _key)
	{
		string key = string.IsNullOrEmpty(_key) ? DEFAULT_KEY : _key;
		Aes aes = Aes.Create();
		aes.KeySize = 256;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		using (SHA256 sha = SHA256.Create())
		{
			aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
		}
		return aes;
	}

	#endregion
}
