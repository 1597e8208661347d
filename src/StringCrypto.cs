using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The encryption of the data the game sends to its server: AES in CBC mode with PKCS7 padding, the text as UTF-8,
/// the cipher as Base64. The server decrypts with the same key and IV.
/// </summary>
public static class StringCrypto
{
	/// <summary>Encrypts a text with a 32-byte key and a 16-byte IV and returns the cipher in Base64.</summary>
	public static string EncryptString(string plainText, byte[] key, byte[] iv)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = key;
			aes.IV = iv;
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
			}
		}
	}

	/// <summary>Decrypts a Base64 cipher made by EncryptString with the same key and IV.</summary>
	public static string DecryptString(string cipherText, byte[] key, byte[] iv)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = key;
			aes.IV = iv;
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] cipherBytes = Convert.FromBase64String(cipherText);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
			}
		}
	}
}
