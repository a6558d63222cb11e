using System;
using System.IO;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace LanraZo {
	/// <summary>
	/// This class is responsible for all of the encryption and decryption of
	/// cookie data.
	/// </summary>
	internal class CookieEncryptor {

		#region Properties
		
		private RijndaelManaged _encryption;
		private ICryptoTransform _encryptionTransform;
		private ICryptoTransform _decryptionTransform;

		#endregion
		
		#region Constructors
		/// <summary>
		/// This constructor initializes the encryption instance as well as creates
		/// the ICryptoTransforms by setting the key and the initialization vector.
		/// </summary>
		public CookieEncryptor() {
			_encryption = new RijndaelManaged();
			_encryption.Key = Encoding.UTF8.GetBytes(ConfigurationSettings.AppSettings["EncryptionKey"]);
			_encryption.IV = Encoding.UTF8.GetBytes(ConfigurationSettings.AppSettings["EncryptionInitializationVector"]);
			
			_encryptionTransform = _encryption.CreateEncryptor();
			_decryptionTransform = _encryption.CreateDecryptor();
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// Given a bit of clear (non-encrypted) text, this method will return a string
		/// containing the encrypted version of the text.  This will throw a CryptographicException 
		/// if there is a problem with any of the encryption.
		/// </summary>
		/// <param name="clearText">The clear (non-encrypted) text</param>
		/// <returns>The encrypted text</returns>
		public string EncryptText(string clearText) {
			
			// initialize variables
			MemoryStream memStream = null;
			CryptoStream cryptoStream = null;
			string encryptedText = string.Empty;
							
			try {
				memStream = new MemoryStream();
				cryptoStream = new CryptoStream(memStream, _encryptionTransform, CryptoStreamMode.Write);
			
				byte[] clearTextAsByteArray = Encoding.UTF8.GetBytes(clearText);
				cryptoStream.Write(clearTextAsByteArray, 0, clearTextAsByteArray.Length);
				cryptoStream.FlushFinalBlock();

				encryptedText = Convert.ToBase64String(memStream.ToArray());

			} finally {
				
				// cleanup
				if (cryptoStream != null)
					cryptoStream.Close();
				if (memStream != null)
					memStream.Close();
			}
				
			return encryptedText;
		}

		/// <summary>
		/// Given a bit of encrypted text, this method will return a string
		/// containing the clear (non-encrypted) version of the text.  This will throw a CryptographicException 
		/// if there is a problem with any of the decryption.
		/// </summary>
		/// <param name="encryptedText">The encrypted text</param>
		/// <returns>The clear (non-encrypted) text</returns>
		public string DecryptText(string encryptedText) {
			
			// initialize variables
			MemoryStream memStream = null;
			CryptoStream cryptoStream = null;   
			StreamReader reader = null;
			string clearText = string.Empty;
			
			try {
				
				byte[] encryptedTextAsByteArray = Convert.FromBase64String(encryptedText);				
				memStream = new MemoryStream (encryptedTextAsByteArray, 0, encryptedTextAsByteArray.Length);
				cryptoStream = new CryptoStream(memStream, _decryptionTransform, CryptoStreamMode.Read);
				reader = new StreamReader(cryptoStream);
				
				clearText = reader.ReadToEnd();
			
			} finally {
				
				// cleanup
				if (reader != null)
					reader.Close();
				if (cryptoStream != null)
					cryptoStream.Close();
				if (memStream != null)
					memStream.Close();
			}
			
			return clearText;
		}
		#endregion
	}
}
