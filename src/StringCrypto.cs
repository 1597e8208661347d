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
			aes.Key = key;
			return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv));
		}
	}
}
