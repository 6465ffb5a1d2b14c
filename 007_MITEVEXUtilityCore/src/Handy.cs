/*
 * Encrypts a string to Base64 text and decrypts it back. It uses a symmetric key and IV, both
 * derived from a password and the salt that Init sets. Do and Undo share GetAlgorithm and
 * InMemoryCrypt, so Init must run before either is called. Null or empty input returns an empty
 * string.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace MITEVEX.Utility.Core
{
	public static class Handy
	{
		private static byte[] salt;

		public static void Init(string how)
		{
			salt = Encoding.ASCII.GetBytes(how);
		}

		public static string Do(string textToEncrypt, string encryptionPassword)
		{
			var algorithm = GetAlgorithm(encryptionPassword);

			if (textToEncrypt == null || textToEncrypt == "")
				return "";

			byte[] encryptedData;
			using (var encryptor = algorithm.CreateEncryptor(algorithm.Key, algorithm.IV))
			{
				encryptedData = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
			}

			return Convert.ToBase64String(encryptedData);
		}

		public static string Undo(string encryptedText, string encryptionPassword)
		{
			var algorithm = GetAlgorithm(encryptionPassword);

			if (encryptedText == null || encryptedText == "")
				return "";

			byte[] plainTextData;
			using (var decryptor = algorithm.CreateDecryptor(algorithm.Key, algorithm.IV))
			{
				plainTextData = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
			}

			return Encoding.UTF8.GetString(plainTextData);
		}

		private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
		{
			MemoryStream memory = new MemoryStream();
			using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
			{
				stream.Write(data, 0, data.Length);
			}
			// The CryptoStream must be disposed before this read, because disposing writes the
			// final padded block; reading earlier would lose it.
			return memory.ToArray();
		}

		private static RijndaelManaged GetAlgorithm(string encryptionPassword)
		{
			Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(encryptionPassword, salt);

			RijndaelManaged algorithm = new RijndaelManaged();

			int bytesForKey = algorithm.KeySize / 8;
			int bytesForIV = algorithm.BlockSize / 8;

			// Key and IV come in order from one derived byte stream. With the default 256-bit key
			// and 128-bit block, the first 32 bytes form the key and the next 16 the IV. Swapping
			// these lines would make existing text undecryptable.
			algorithm.Key = password.GetBytes(bytesForKey);
			algorithm.IV = password.GetBytes(bytesForIV);
			return algorithm;
		}
	}
}
