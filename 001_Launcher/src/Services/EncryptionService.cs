using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Launcher.Services
{
    /// <summary>
    /// AES with a random key that is made on first use and kept in the user's application-data
    /// folder; each text gets its own IV, written before the cipher text, all as base64.
    /// </summary>
    public class EncryptionService : IEncryptionService
    {
        private static string KeyPath => SettingsStore.DataPath("store.key");

        public string Encrypt(string text)
        {
            using var aes = CreateAes();
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. cipher]);
        }

        public string Decrypt(string text)
        {
            var data = Convert.FromBase64String(text);
            using var aes = CreateAes();
            var iv = data.AsSpan(0, aes.BlockSize / 8);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(iv.Length), iv));
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            if (File.Exists(KeyPath))
            {
                aes.Key = File.ReadAllBytes(KeyPath);
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(KeyPath));
                File.WriteAllBytes(KeyPath, aes.Key);
            }
            return aes;
        }
    }
}
