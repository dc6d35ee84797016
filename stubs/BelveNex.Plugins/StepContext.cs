// Stand-in for the automation host's plug-in SDK: the context the host hands a step, both while the
// designer loads and saves it (IContext) and while it runs (IRuntimeContext).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelveNex.Plugins
{
    public class StepContext : IContext, IRuntimeContext
    {
        /// <summary>Marks a value written by <see cref="Encrypt"/>.</summary>
        private const string EncryptedMarker = "ENC:";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("BelveNex.Plugins.StepContext");

        public StepContext(ActivityInfo info)
        {
            Info = info;
        }

        /// <summary>The activity of the step at hand.</summary>
        public ActivityInfo Info { get; set; }

        public bool IsTaskAborting { get; set; }

        public IDictionary<string, object> Sessions { get; } = new Dictionary<string, object>();

        public IDictionary<string, string> Variables { get; } = new Dictionary<string, string>();

        public void SetVariable(string name, string value)
        {
            Variables[name] = value;
        }

        public void PumpMessages()
        {
            System.Windows.Forms.Application.DoEvents();
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(Info.Action.CryptPassphrase, Salt, 10000))
                aes.Key = key.GetBytes(32);
            return aes;
        }

        public string Encrypt(string value)
        {
            using (Aes aes = CreateAes())
            using (var output = new MemoryStream())
            {
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(value);
                    crypto.Write(plain, 0, plain.Length);
                }
                return EncryptedMarker + Convert.ToBase64String(output.ToArray());
            }
        }

        public string Decrypt(string value)
        {
            if (!IsEncrypted(value)) throw new CryptographicException("The value is not encrypted.");
            byte[] data = Convert.FromBase64String(value.Substring(EncryptedMarker.Length));
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }

        public bool IsEncrypted(string value)
        {
            return value != null && value.StartsWith(EncryptedMarker, StringComparison.Ordinal);
        }
    }
}
