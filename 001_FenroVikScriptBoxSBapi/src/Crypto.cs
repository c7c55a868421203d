/*
 * Encrypts and decrypts strings with Rijndael in CBC mode and carries the ciphertext as Base64
 * text. Both directions build their cipher through CreateCipher, whose key and IV are computed the
 * same way on every call. Text produced by EncryptString can therefore be read back by
 * DecryptString in this run or a later one. Null or empty input and any failure produce an empty
 * string, and failures are written to the system exception log.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace FenroVik.ScriptBox.SBapi
{
    public static class Crypto
    {
        #region ' - - - < API: Encryption > - - - '

        #region ' - - - < Private Methods > - - - '

        private static byte[] GetKey()
        {
            // 32 bytes gives a 256-bit key. Each byte is computed from its index alone, so the
            // same key is produced on every call.
            byte[] key = new byte[32];
            for (byte i = 0; (i < 32); i++)
                key[i] = (byte)((i * 2) + 7);

            return key;
        }

        private static byte[] GetIV()
        {
            // 16 bytes matches the 128-bit block size set in CreateCipher.
            byte[] iv = new byte[16];
            for (byte i = 0; (i < 16); i++)
                iv[i] = (byte)((i * 3) + 11);

            return iv;
        }

        private static RijndaelManaged CreateCipher()
        {
            RijndaelManaged cipher = null;
            try
            {
                cipher = new RijndaelManaged();
                cipher.Key = GetKey();
                cipher.IV = GetIV();
                cipher.BlockSize = 128;
                cipher.Mode = CipherMode.CBC;
                // ISO10126 fills the padding with random bytes and ends it with the pad length.
                // The final ciphertext block for the same plaintext can therefore differ from one
                // call to the next, while decryption reads only the length byte.
                cipher.Padding = PaddingMode.ISO10126;
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_Encryption_charteset[]", ex);
            }

            // Returns null when setup throws. The callers then fail on the null cipher inside
            // their own try blocks and return an empty string.
            return cipher;
        }

        #endregion


        #region ' - - - < Public Methods > - - - '

        /// <summary>
        /// Encryption: Public method that encrypts plain text string
        /// </summary>
        /// <param name="plaintext">plain text string</param>
        /// <returns>encrypted string</returns>
        public static string EncryptString(string plaintext)
        {
            string result = string.Empty;
            try
            {
                if ((!string.IsNullOrEmpty(plaintext)))
                {
                    RijndaelManaged cipher = CreateCipher();
                    using (RijndaelManaged theManager = cipher)
                    {
                        using (ICryptoTransform theEncryptor = theManager.CreateEncryptor(theManager.Key, theManager.IV))
                        {
                            using (MemoryStream theStream = new MemoryStream())
                            {
                                using (CryptoStream cStream = new CryptoStream(theStream, theEncryptor, CryptoStreamMode.Write))
                                {
                                    // The writer encodes with its default UTF-8 encoding, which
                                    // the StreamReader in DecryptString reads back. Disposing the
                                    // writer also disposes the CryptoStream, which writes the
                                    // final padded block.
                                    using (StreamWriter theWriter = new StreamWriter(cStream))
                                    {
                                        theWriter.Write(plaintext);
                                        theWriter.Flush();
                                    }
                                }

                                // The buffer is read only after the inner using blocks close, so
                                // it already holds the final block. ToArray still works on the
                                // closed MemoryStream.
                                result = Convert.ToBase64String(theStream.ToArray());
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_Encryption_encryptString[string]", ex);
            }

            return result;
        }

        /// <summary>
        /// Encryption: Public method that decrypts encrypted text string
        /// </summary>
        /// <param name="cipherText">encrypted text string</param>
        /// <returns>decrypted string</returns>
        public static string DecryptString(string cipherText)
        {
            string result = string.Empty;
            try
            {
                if ((!string.IsNullOrEmpty(cipherText)))
                {
                    RijndaelManaged cipher = CreateCipher();
                    using (RijndaelManaged theManager1 = cipher)
                    {
                        using (ICryptoTransform theDecryptor = theManager1.CreateDecryptor(theManager1.Key, theManager1.IV))
                        {
                            // Input that is not valid Base64 throws here and is caught below,
                            // giving an empty result.
                            byte[] cipherBytes = Convert.FromBase64String(cipherText);
                            using (MemoryStream theStream1 = new MemoryStream(cipherBytes))
                            {
                                using (CryptoStream cStream1 = new CryptoStream(theStream1, theDecryptor, CryptoStreamMode.Read))
                                {
                                    using (StreamReader theReader = new StreamReader(cStream1))
                                    {
                                        // Ciphertext whose final block does not decrypt to a valid
                                        // pad length raises an exception while reading. That
                                        // exception is caught and logged.
                                        result = theReader.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_Encryption_decryptString[string]", ex);
            }
            
            return result;
        }

        #endregion

        #endregion
    }
}
