using System;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;

[assembly: Dependency(typeof(App1.Encryption))]
namespace App1
{
    /// <summary>
    /// The token encryption shared with the event server: a PBKDF2-SHA1 key from the pass phrase,
    /// salt and iterations, AES-CBC with the init vector's ASCII bytes, Base64 out. The hash
    /// algorithm argument ("" or "SHA1") always means SHA1.
    /// </summary>
    public class Encryption : EncryptionInterface
    {
        public string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            byte[] salt = Encoding.ASCII.GetBytes(saltValue);
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, salt, passwordIterations))
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = password.GetBytes(keySize / 8);
                aes.IV = Encoding.ASCII.GetBytes(initVector);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }
    }
}
