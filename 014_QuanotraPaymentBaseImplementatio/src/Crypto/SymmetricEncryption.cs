/*
 * Encrypts text with a password into one base64 string and reverses it. A key is derived with
 * PBKDF2 from the password and a random salt, the text is encrypted with Rijndael in CBC mode, and
 * the salt and IV are placed in front of the ciphertext. DecryptString relies on EncryptString's
 * exact layout and constants, so the two must change together.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Quanotra.Payment.Base.Crypto;

namespace Quanotra.Payment.Base.Implementation.Crypto
{
    /// <summary>
    ///     This class uses a symmetric key algorithm (Rijndael/AES) to encrypt and decrypt data.
    ///     As long as encryption and decryption routines use the same parameters to generate the keys, the keys are guaranteed
    ///     to be the same.
    /// </summary>
    internal class SymmetricEncryption : ISymmetricEncryption
    {
        /// <summary>
        /// Used as both key size and block size, so the key, salt and IV are each 32 bytes;
        /// changing it breaks decryption of data that already exists.
        /// </summary>
        private const int Keysize = 256;
        /// <summary>
        /// PBKDF2 iteration count; encryption and decryption must use the same count to derive the
        /// same key from a password and salt.
        /// </summary>
        private const int DerivationIterations = 1000;

        public string EncryptString(string plainText, string key)
        {
            // A fresh salt and IV on every call mean the same text and password give a different
            // output each time.
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (var password = new Rfc2898DeriveBytes(key, saltStringBytes, DerivationIterations))
            {
                // 256 / 8 = 32 bytes of key material.
                var keyBytes = password.GetBytes(Keysize / 8);

                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;

                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor,
                                CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // FlushFinalBlock writes the PKCS7-padded last block before the
                                // buffer is read. For example, 5 plaintext bytes pad to one
                                // 32-byte block, and an empty string also yields one full block.
                                cryptoStream.FlushFinalBlock();

                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                // The output layout is salt (32 bytes), then IV (32 bytes), then
                                // ciphertext. Five plaintext bytes give 96 bytes, which base64
                                // encodes to 128 characters.
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();

                                memoryStream.Close();
                                cryptoStream.Close();

                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        public string DecryptString(string encryptedText, string key)
        {
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(encryptedText);
            // Splits the decoded bytes by the same layout: bytes 0-31 are the salt, 32-63 the IV,
            // and the rest the ciphertext.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            var ivStringBytes =
                cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            var cipherTextBytes =
                cipherTextBytesWithSaltAndIv.Skip(Keysize / 8 * 2)
                    .Take(cipherTextBytesWithSaltAndIv.Length - Keysize / 8 * 2)
                    .ToArray();

            // With the salt read from the input, the same password reproduces the encryption key.
            using (var password = new Rfc2898DeriveBytes(key, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);

                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;

                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor,
                                CryptoStreamMode.Read))
                            {
                                // Padding only adds bytes, so the plaintext never exceeds the
                                // ciphertext length and this buffer is large enough. Only the
                                // first decryptedByteCount bytes are turned back into text.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0,
                                    plainTextBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        private byte[] Generate256BitsOfRandomEntropy()
        {
            // Fills 32 bytes from the system's cryptographic random generator; used for both the
            // salt and the IV.
            var randomBytes = new byte[32];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
