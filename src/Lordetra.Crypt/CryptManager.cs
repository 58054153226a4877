/*
 * Turns strings into Base64 AES-CBC ciphertext and back. The key and IV are fixed, derived once
 * from hashes of constant strings, so the same key and IV are used on every call.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 저장 파일과 곡 파일(.info, .txt) 암호화 (AES, Base64 문자열)
/// </summary>
public static class CryptManager
{
    /// <summary>
    /// A SHA-256 hash gives 32 bytes, an AES-256 key, and the MD5 hash below gives the 16-byte IV
    /// that CBC needs.
    /// </summary>
    private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("Lordetra.DALTENIA.Crypt"));
    private static readonly byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes("Lordetra.IV"));

    public static string Encrypt(string text)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            var bytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
            return Convert.ToBase64String(bytes);
        }
    }

    public static string Decrypt(string text)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            // Input that is not valid Base64 makes FromBase64String throw before any decryption
            // happens.
            var bytes = aes.DecryptCbc(Convert.FromBase64String(text), iv);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
