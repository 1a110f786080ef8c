/*
 * Turns text into Base64 ciphertext and back with DES in CBC mode with PKCS7 padding (the
 * provider's defaults), using a fixed key and IV decoded from the two Base64 constants, so equal
 * inputs always give equal outputs and DecryptString reverses EncryptString. Each call builds a
 * fresh provider and transform and streams the bytes through a CryptoStream into memory. Null,
 * empty or failing input comes back unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace log4net.Appender
{
    /// <summary>
    /// Class StringEncrypt.
    /// </summary>
    public abstract class StringEncrypt
    {
        /// <summary>
        /// The civ
        /// </summary>
        private const string CIV = "0ZG/lexQUGY=";
        /// <summary>
        /// The ckey
        /// </summary>
        private const string CKEY = "nFSv3b25+NI=";

        /// <summary>
        /// Encrypts the string.
        /// </summary>
        /// <param name="Value">The value.</param>
        /// <returns>System.String.</returns>
        public static string EncryptString(string Value)
        {
            if (string.IsNullOrEmpty(Value))
                return Value;
            try
            {
                var oSP = new DESCryptoServiceProvider();
                var key = System.Convert.FromBase64String(CKEY);
                var IV = System.Convert.FromBase64String(CIV);
                // UTF-8 here must match the UTF-8 decoding in DecryptString.
                var buffer = Encoding.UTF8.GetBytes(Value);
                var encrypt = oSP.CreateEncryptor(key, IV);

                using (MemoryStream oMs = new MemoryStream())
                {
                    using (CryptoStream oCs = new CryptoStream(oMs, encrypt, CryptoStreamMode.Write))
                    {
                        oCs.Write(buffer, 0, buffer.Length);
                        // This pads and writes the last block, so 5 input bytes become 8 cipher
                        // bytes and 12 Base64 characters.
                        oCs.FlushFinalBlock();
                        oCs.Close();
                    }
                    // ToArray still works after the CryptoStream has closed the memory stream.
                    return Convert.ToBase64String(oMs.ToArray());
                }
            }
            catch (Exception)
            {
                // On any exception the plain input is returned, so logging goes on with the
                // original text.
                return Value;
            }
        }

        /// <summary>
        /// Decrypts the string.
        /// </summary>
        /// <param name="Value">The value.</param>
        /// <returns>System.String.</returns>
        public static string DecryptString(string Value)
        {
            if (string.IsNullOrEmpty(Value))
                return Value;
            try
            {
                var oSP = new DESCryptoServiceProvider();
                var key = System.Convert.FromBase64String(CKEY);
                var IV = System.Convert.FromBase64String(CIV);
                // Input that is not Base64 throws here and comes back unchanged.
                var buffer = Convert.FromBase64String(Value);
                var decrypt = oSP.CreateDecryptor(key, IV);

                using (MemoryStream oMs = new MemoryStream())
                {
                    using (CryptoStream oCs = new CryptoStream(oMs, decrypt, CryptoStreamMode.Write))
                    {
                        oCs.Write(buffer, 0, buffer.Length);
                        // Padding that does not check out throws here and comes back unchanged.
                        oCs.FlushFinalBlock();
                        oCs.Close();
                    }
                    return Encoding.UTF8.GetString(oMs.ToArray());
                }
            }
            catch (Exception)
            {
                return Value;
            }
        }

    }
}
