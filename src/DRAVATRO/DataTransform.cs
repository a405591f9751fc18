using System.IO;
using System.Security.Cryptography;

namespace DRAVATRO
{
	/// <summary>
	/// Encrypts save files and server payloads: AES-256 in CBC mode with PKCS7 padding and the
	/// build's fixed key and IV, so whatever Encrypt writes, Decrypt gives back exactly.
	/// Both read the input from its current position to its end and write at the output's current
	/// position; neither closes a stream.
	/// Encrypt leaves the output after what it wrote, so more can be appended (a server request
	/// puts several parts back to back). Decrypt puts a seekable output back where the plain data
	/// starts, ready to be read. Input that is not this cipher's output (a damaged file) makes
	/// Decrypt throw a CryptographicException.
	/// </summary>
	public static class DataTransform
	{
		#region Member variables
		private static readonly byte[] KEY =
		{
			0x3A, 0x91, 0x5C, 0x07, 0xE2, 0x48, 0xB6, 0x1F, 0x6D, 0xC0, 0x25, 0x83, 0x9E, 0x74, 0x0B, 0xD9,
			0x52, 0xAF, 0x16, 0x68, 0xF3, 0x2B, 0x87, 0xCE, 0x04, 0x5B, 0xE9, 0x31, 0x7A, 0x96, 0x1D, 0xB0,
		};

		private static readonly byte[] IV =
		{
			0xC4, 0x19, 0x7E, 0x52, 0x0A, 0xB3, 0x68, 0xEF, 0x23, 0x95, 0x4D, 0xD1, 0x86, 0x3C, 0xFA, 0x60,
		};
		#endregion

		#region Public Methods
		public static void Encrypt(Stream ao_Input, Stream ao_Output)
		{
			using (Aes l_Aes = CreateAes())
			using (ICryptoTransform l_Transform = l_Aes.CreateEncryptor())
			using (CryptoStream l_Stream = new CryptoStream(ao_Output, l_Transform, CryptoStreamMode.Write, true))
			{
				ao_Input.CopyTo(l_Stream);
				l_Stream.FlushFinalBlock();
			}
		}

		public static void Decrypt(Stream ao_Input, Stream ao_Output)
		{
			long l_Start = ao_Output.CanSeek ? ao_Output.Position : 0;

			using (Aes l_Aes = CreateAes())
			using (ICryptoTransform l_Transform = l_Aes.CreateDecryptor())
			using (CryptoStream l_Stream = new CryptoStream(ao_Input, l_Transform, CryptoStreamMode.Read, true))
			{
				l_Stream.CopyTo(ao_Output);
			}

			if (ao_Output.CanSeek)
			{
				ao_Output.Position = l_Start;
			}
		}
		#endregion

		#region Private Methods
		private static Aes CreateAes()
		{
			Aes l_Aes = Aes.Create();
			l_Aes.Mode = CipherMode.CBC;
			l_Aes.Padding = PaddingMode.PKCS7;
			l_Aes.Key = KEY;
			l_Aes.IV = IV;
			return l_Aes;
		}
		#endregion
	}
}
