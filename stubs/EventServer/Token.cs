// Stand-in event server: reads the app's tokens, "<id>,...,<UTC time>" encrypted with the
// constants the app shares with the server (PBKDF2-SHA1 key, AES-CBC, Base64).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using App1;

namespace EventServer
{
    public static class Token
    {
        /// <summary>
        /// The token's parts, or null when its time is more than five minutes off now.
        /// </summary>
        public static string[] Read(string token, DateTime now)
        {
            byte[] key = Rfc2898DeriveBytes.Pbkdf2(Constants.InvPassPhrase, Encoding.ASCII.GetBytes(Constants.InvSaltValue),
                Constants.PasswordIterations, HashAlgorithmName.SHA1, Constants.KeySize / 8);
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] plain = aes.DecryptCbc(Convert.FromBase64String(token), Encoding.ASCII.GetBytes(Constants.InitVector));
            string[] parts = Encoding.UTF8.GetString(plain).Split(',');
            DateTime sent = DateTime.ParseExact(parts[^1], "s", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return Math.Abs((now - sent).TotalMinutes) > 5 ? null : parts;
        }
    }
}
