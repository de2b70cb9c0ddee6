/*
 * Encrypts the licence file's text with DES (CBC, PKCS7 padding) under a fixed key and IV, and
 * decrypts it back. Text is UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
    public static class Decipher
    {
        /// <summary>
        /// Eight bytes, the key size DES takes; both methods use this same array, so bytes made by
        /// one are read back only by the other.
        /// </summary>
        private static readonly byte[] Key = { 0x52, 0x25, 0x3B, 0x36, 0x58, 0x05, 0x1B, 0x1D };
        /// <summary>
        /// Eight bytes, one DES block: CBC mixes each block with the cipher block before it, and
        /// this IV stands in before the first.
        /// </summary>
        private static readonly byte[] IV = { 0x17, 0x5E, 0xA2, 0x09, 0xC4, 0x3B, 0x71, 0xE8 };

        public static byte[] EncryptStringToBytes_Des(string plainText)
        {
            if (plainText == null)
                throw new ArgumentNullException(nameof(plainText));

            using (var des = DES.Create())
            {
                des.Key = Key;
                des.IV = IV;
                des.Mode = CipherMode.CBC;
                // PKCS7 pads to a multiple of 8 bytes: a 5-byte text becomes one block, and an
                // 8-byte text becomes two, since a whole pad block is added.
                des.Padding = PaddingMode.PKCS7;
                using (var encryptor = des.CreateEncryptor())
                {
                    var plainBytes = Encoding.UTF8.GetBytes(plainText);
                    // Encrypts all the bytes and adds the padding in one call; an empty string
                    // still gives one 8-byte block.
                    return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException for bytes not made by EncryptStringToBytes_Des.
        /// </summary>
        public static string DecryptStringFromBytes_Des(byte[] cipherText)
        {
            if (cipherText == null)
                throw new ArgumentNullException(nameof(cipherText));

            using (var des = DES.Create())
            {
                des.Key = Key;
                des.IV = IV;
                des.Mode = CipherMode.CBC;
                // Key, IV, mode and padding must match those of EncryptStringToBytes_Des to get
                // the text back.
                des.Padding = PaddingMode.PKCS7;
                using (var decryptor = des.CreateDecryptor())
                {
                    var plainBytes = decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);
                    // Decoding as UTF-8 mirrors the encoding on the way in, so characters of
                    // several bytes come back whole.
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }
    }
}
