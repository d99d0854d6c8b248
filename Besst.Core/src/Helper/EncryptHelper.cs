/*
 * Encrypts and decrypts UTF-8 strings with RSA; each call builds a fresh key object from the XML
 * and disposes it on return.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Besst.Helper
{
    /// <summary>
    /// RSA (PKCS#1 v1.5) with keys given as RSAKeyValue XML; cipher text is Base64.
    /// </summary>
    public static class EncryptHelper
    {
        public static string Encrypt(string plainText, string publicKeyXml)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(publicKeyXml);
            // PKCS#1 v1.5 padding takes 11 bytes of each block, so the UTF-8 bytes must fit in the
            // key size less 11, e.g. 245 bytes for a 2048-bit key.
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(plainText), RSAEncryptionPadding.Pkcs1));
        }

        public static string Decrypt(string cipherText, string privateKeyXml)
        {
            using var rsa = RSA.Create();
            rsa.FromXmlString(privateKeyXml);
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipherText), RSAEncryptionPadding.Pkcs1));
        }
    }
}
