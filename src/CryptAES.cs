/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a 256-bit key, a 256-bit block
 * and zero padding, with Base64 as the text form of the ciphertext. Both methods build identical
 * cipher settings, so a value from EncryptRJ256 decodes with DecryptRJ256 given the same key and
 * IV strings.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// 【RJ256】 Rijndael(AES)暗号化／復号化アルゴリズム
/// 参照 http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.rijndaelmanaged.aspx
/// </summary>
public class CryptAES
{
    /// <summary>
    /// A 256-bit block means the IV string must encode to 32 UTF-8 bytes, and KeySize likewise
    /// needs a 32-byte key.
    /// </summary>
    private const int BlockSize = 256;
    private const int KeySize = 256;

    public static string EncryptRJ256(string key, string iv, string input)
    {
        var plainBytes = Encoding.UTF8.GetBytes(key);
		var ivBytes = Encoding.UTF8.GetBytes(iv);

        using (var rijndael = new RijndaelManaged())
        {
            // Zero padding rounds the output up to whole 32-byte blocks: a 10-byte input gives 32
            // ciphertext bytes, which become 44 Base64 characters.
            rijndael.Padding = PaddingMode.Zeros;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;

            using (var encryptor = rijndael.CreateEncryptor(plainBytes, ivBytes))
            {
                using (var encryptStream = new MemoryStream())
                {
                    using (var cryptStream = new CryptoStream(encryptStream, encryptor, CryptoStreamMode.Write))
                    {
						byte[] bytes = Encoding.UTF8.GetBytes(input);
                        cryptStream.Write(bytes, 0, bytes.Length);
                        // Writes the padded last block into the memory stream before ToArray reads
                        // it; without this the final block would be absent.
                        cryptStream.FlushFinalBlock();
						return Convert.ToBase64String(encryptStream.ToArray());
                    }
                }
            }
        }
    }

    public static string DecryptRJ256(string key, string iv, string input)
    {
        var plainBytes = Encoding.UTF8.GetBytes(key);
		var ivBytes = Encoding.UTF8.GetBytes(iv);

        using (var rijndael = new RijndaelManaged())
        {
            rijndael.Padding = PaddingMode.Zeros;
            rijndael.Mode = CipherMode.CBC;
            rijndael.KeySize = KeySize;
            rijndael.BlockSize = BlockSize;

            using (var decryptor = rijndael.CreateDecryptor(plainBytes, ivBytes))
            {
                var enc = Convert.FromBase64String(input);
                // The ciphertext length bounds the plaintext, because padding only adds bytes.
                var dec = new byte[enc.Length];
				using (var encryptStream = new MemoryStream(enc))
				{
					using (var cryptStream = new CryptoStream(encryptStream, decryptor, CryptoStreamMode.Read))
					{
						cryptStream.Read(dec, 0, dec.Length);
						return Encoding.UTF8.GetString(dec);
					}
				}
            }
        }
    }
}
