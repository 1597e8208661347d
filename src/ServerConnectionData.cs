/// <summary>What the game and its server share to encrypt the requests (see StringCrypto and DBManager.SendWebRequest).</summary>
public static class ServerConnectionData
{
	/// <summary>The initialisation vector of the requests' AES encryption: 16 fixed bytes.</summary>
	public static readonly byte[] IVBytes =
	{
		0x48, 0x69, 0x64, 0x64, 0x65, 0x6E, 0x54, 0x68, 0x72, 0x6F, 0x75, 0x67, 0x68, 0x54, 0x69, 0x6D
	};
}
