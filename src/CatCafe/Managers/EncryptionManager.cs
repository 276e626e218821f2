/*
 * Decrypts a string laid out as one leading character, a 16-character IV, one more character, then
 * Base64 ciphertext. The IV and a fixed key are fed to AES in CFB mode with 128-bit feedback and
 * PKCS7 padding, and the result is decoded as UTF-8.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

namespace CatCafe.Managers {
	public class EncryptionManager
	{
		const string KEY = "YOUR_16_BYTE_KEY";
		public EncryptionManager()
		{
			
		}

		public string Decrypt(string encryptedString)
		{
			string salt = RemoveSalt(ref encryptedString, 16);
			var utf8 = new UTF8Encoding();

			var aesManaged = new AesManaged
			{
				Key = utf8.GetBytes(KEY),
				IV = utf8.GetBytes(salt),
				Padding = PaddingMode.PKCS7,
				Mode = CipherMode.CFB,
				FeedbackSize = 128
			};

			var decryptor = aesManaged.CreateDecryptor();
			var bytes = Convert.FromBase64String(encryptedString);

			var decryptedBytes = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
			var ret = utf8.GetString(decryptedBytes);

			return ret;
		}

		//Return salt and modify inpu
		string RemoveSalt(ref string input, int saltLength)
		{
			string salt = input.Substring(1, saltLength);
			// Skips index 0, the 16 IV characters and index 17, so an input of 18 characters or
			// fewer leaves nothing to decode.
			input = input.Substring(saltLength + 2); //Remove double quotation mark from front

			return salt;
		}
	}
}
