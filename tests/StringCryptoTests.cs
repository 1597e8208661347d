using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// Every request to the game's server carries its data encrypted by StringCrypto (see DBManager.SendWebRequest):
// AES-256 in CBC mode with PKCS7 padding and the fixed IV of ServerConnectionData, in Base64.
public class StringCryptoTests
{
	[Fact]
	public void TheRequestDataDecryptsWithDotNetsOwnAes()
	{
		// SHA-256 yields 32 bytes, the AES-256 key size.
		byte[] key = SHA256.HashData(Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"));
		string plain = "{SHARED_SECRET_PART_1}{Mäp Nåme}{76561198000000000}{2}";

		string cipher = StringCrypto.EncryptString(plain, key, ServerConnectionData.IVBytes);

		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			// Decrypting with .NET's own AES pins the format: Base64 over CBC with PKCS7 padding,
			// UTF-8 text, so non-ASCII name characters survive.
			byte[] decrypted = aes.DecryptCbc(Convert.FromBase64String(cipher), ServerConnectionData.IVBytes, PaddingMode.PKCS7);
			Assert.Equal(plain, Encoding.UTF8.GetString(decrypted));
		}
		Assert.Equal(16, ServerConnectionData.IVBytes.Length);
	}
}
