using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Static helpers for RSA, Rijndael and MD5. Every string these methods return is Base64,
    /// except Md5, which returns hex.
    /// </summary>
    public static class CryptHelper
    {
        #region RSA

        /// <summary>
        /// The key argument names a machine-wide RSA key container; it is not key material. With
        /// PersistKeyInCsp set, the first call for a new name creates and stores a key pair, and
        /// later calls on the same machine reuse it. The ciphertext can only be decrypted where
        /// that container exists.
        /// </summary>
        public static string EncryptRSA(string stringToEncrypt, string key)
        {
            if (String.IsNullOrEmpty(stringToEncrypt))
            {
                throw new ArgumentException("An empty string value cannot be encrypted.");
            }

            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Cannot encrypt using an empty key. Please supply an encryption key.");
            }

            var cspParameters = new CspParameters
                                    {
                                        KeyContainerName = key,
                                        Flags = CspProviderFlags.UseMachineKeyStore
                                    };

            var provider = new RSACryptoServiceProvider(cspParameters) {PersistKeyInCsp = true};

            byte[] bytesToEncrypt = Encoding.UTF8.GetBytes(stringToEncrypt);
            // Passing true selects OAEP padding, and DecryptRSA must match it. For a 1024-bit key
            // the UTF-8 input may be at most 86 bytes (128 minus 42 bytes of OAEP-SHA1 overhead).
            // Longer input throws CryptographicException.
            byte[] bytesEncrypted = provider.Encrypt(bytesToEncrypt, true);

            return Convert.ToBase64String(bytesEncrypted);
        }

        public static string DecryptRSA(string stringToDecrypt, string key)
        {
            string result = null;


            if (String.IsNullOrEmpty(stringToDecrypt))
            {
                throw new ArgumentException("An empty string value cannot be encrypted.");
            }

            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Cannot decrypt using an empty key. Please supply a decryption key.");
            }

            try
            {
                var cspParameters = new CspParameters
                                        {
                                            KeyContainerName = key,
                                            Flags = CspProviderFlags.UseMachineKeyStore
                                        };

                var provider = new RSACryptoServiceProvider(cspParameters) {PersistKeyInCsp = true};

                // Malformed Base64 throws FormatException, and a wrong key or container throws
                // CryptographicException. Nothing is caught, so both reach the caller.
                byte[] bytesToDecrypt = Convert.FromBase64String(stringToDecrypt);

                byte[] bytesDecrypted = provider.Decrypt(bytesToDecrypt, true);

                result = Encoding.UTF8.GetString(bytesDecrypted);
            }
            finally
            {
                // no need for further processing
            }

            return result;
        }
        #endregion
        #region  Rijndael

        private const string HASH_KEY = "<HASH_KEY_PLACEHOLDER>";

        public static string EncryptRijndael(string plainText, string passPhrase, string saltValue, string hashAlgorithm,
                                             int passwordIterations, string initVector, int keySize)
        {
            // saltValue is ASCII-encoded here but UTF-8-encoded inside CreateIV, so the two agree
            // only for ASCII text. Any other character becomes '?' in the key salt.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
            // keySize is in bits, so 256 gives 32 key bytes. It must be 128, 192 or 256, or
            // CreateEncryptor throws.
            byte[] keyBytes = password.GetBytes(keySize/8);
            // The IV is derived from initVector, with saltValue as salt, rather than used as
            // given. saltValue must encode to at least 8 UTF-8 bytes, or Rfc2898DeriveBytes
            // throws.
            byte[] initVectorBytes = CreateIV(saltValue, initVector);

            return EncryptRijndaelInternal(plainText, keyBytes, initVectorBytes);
        }

        /// <summary>
        /// Decryption succeeds only with the same seven arguments that produced the ciphertext.
        /// </summary>
        public static string DecryptRijndael(string cipherText, string passPhrase, string saltValue,
                                             string hashAlgorithm, int passwordIterations, string initVector,
                                             int keySize)
        {
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
            byte[] keyBytes = password.GetBytes(keySize/8);
            byte[] initVectorBytes = CreateIV(saltValue, initVector);

            return DecryptRijndaelInternal(cipherText, keyBytes, initVectorBytes);
        }

        public static string EncryptRijndael(string plainText, string passPhrase)
        {
            // The key is always 32 bytes (256-bit) and the IV 16 bytes, both derived from
            // passPhrase with HASH_KEY as salt. Changing HASH_KEY or the derivation makes earlier
            // ciphertext unreadable.
            return EncryptRijndaelInternal(plainText, CreateKey(HASH_KEY, passPhrase), CreateIV(HASH_KEY, passPhrase));
        }

        public static string DecryptRijndael(string cipherText, string passPhrase)
        {
            return DecryptRijndaelInternal(cipherText, CreateKey(HASH_KEY, passPhrase), CreateIV(HASH_KEY, passPhrase));
        }

        /// <summary>
        /// keyBytes must be 16, 24 or 32 bytes and initVectorBytes 16. The default 128-bit block
        /// with PKCS7 padding rounds output up to the next 16 bytes, adding a full block when the
        /// input is already aligned: 16 bytes in gives 32 out, which is 44 Base64 characters.
        /// FlushFinalBlock must run before ToArray, or the padded last block is missing.
        /// </summary>
        internal static string EncryptRijndaelInternal(string plainText, byte[] keyBytes, byte[] initVectorBytes)
        {
            // Convert strings into byte arrays.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            // Create uninitialized Rijndael encryption object.
            using (var symmetricKey = new RijndaelManaged())
            {
                // It is reasonable to set encryption mode to Cipher Block Chaining
                // (CBC). Use default options for other symmetric key parameters.
                symmetricKey.Mode = CipherMode.CBC;

                // Generate encryptor from the existing key bytes and initialization 
                // vector. Key size will be defined based on the number of the key 
                // bytes.
                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                {
                    // Define memory stream which will be used to hold encrypted data.
                    using (var memoryStream = new MemoryStream())
                    {
                        // Define cryptographic stream (always use Write mode for encryption).
                        using (
                            var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            // Start encrypting.
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

                            // Finish encrypting.
                            cryptoStream.FlushFinalBlock();

                            // Convert encrypted data into a base64-encoded string.
                            return Convert.ToBase64String(memoryStream.ToArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// cipherText must be the Base64 output of EncryptRijndaelInternal made with the same key
        /// and IV bytes.
        /// </summary>
        internal static string DecryptRijndaelInternal(string cipherText, byte[] keyBytes, byte[] initVectorBytes)
        {
            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // Create uninitialized Rijndael encryption object.
            using (var symmetricKey = new RijndaelManaged())
            {
                // It is reasonable to set encryption mode to Cipher Block Chaining
                // (CBC). Use default options for other symmetric key parameters.
                symmetricKey.Mode = CipherMode.CBC;

                // Generate decryptor from the existing key bytes and initialization 
                // vector. Key size will be defined based on the number of the key 
                // bytes.
                using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                {
                    // Define memory stream which will be used to hold encrypted data.
                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        // Define cryptographic stream (always use Read mode for decryption).
                        using (
                            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Since at this point we don't know what the size of decrypted data
                            // will be, allocate the buffer long enough to hold ciphertext;
                            // plaintext is never longer than ciphertext.
                            var plainTextBytes = new byte[cipherTextBytes.Length];

                            // Start decrypting.
                            int decryptedByteCount = 0;
                            int bytesRead;
                            // Read can return fewer bytes than requested, so reading repeats until
                            // it returns 0. A wrong key or IV usually fails the padding check and
                            // throws CryptographicException here rather than returning garbage.
                            while ((bytesRead = cryptoStream.Read(plainTextBytes, decryptedByteCount,
                                                                  plainTextBytes.Length - decryptedByteCount)) > 0)
                            {
                                decryptedByteCount += bytesRead;
                            }

                            // Convert decrypted data into a string. 
                            // Let us assume that the original plaintext string was UTF8-encoded.
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the lowercase hex of the MD5 of the UTF-8 bytes, so the 16 hash bytes become 32
        /// characters. A null input throws from Encoding.GetBytes.
        /// </summary>
        public static string Md5(string input)
        {
            string result = input;
            var md5 = new MD5CryptoServiceProvider();

            byte[] byteInput = Encoding.UTF8.GetBytes(result);
            byteInput = md5.ComputeHash(byteInput);
            var sb = new StringBuilder();
            foreach (byte b in byteInput)
            {
                sb.Append(b.ToString("x2").ToLower());
            }

            result = sb.ToString();

            return result;
        }

        /// <summary>
        /// A fresh Rfc2898DeriveBytes (1000 iterations, HMAC-SHA1 by default) is created on each
        /// call. The bytes therefore depend only on hashKey and code, and repeat across calls.
        /// </summary>
        private static byte[] CreateKey(string hashKey, string code)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(hashKey);
            var key = new Rfc2898DeriveBytes(code, saltBytes);

            return key.GetBytes(32);
        }

        private static byte[] CreateIV(string hashKey, string code)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(hashKey);
            var key = new Rfc2898DeriveBytes(code, saltBytes);
            return key.GetBytes(16);
        }
        #endregion

    }
}
