// Stand-in for XTXAppCOMLib.XTXApp, the certificate client's COM object (Interop.XTXAppCOMLib.dll):
// the members the program calls. The symmetric file encryption is real (AES-256 keyed by the
// SHA-256 of the base64 session key's bytes); a file decrypted with another key gives false.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace XTXAppCOMLib
{
    public class XTXApp
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("XTXSYM01");

        public bool SetUserConfig(int type, string config)
        {
            return true;
        }

        public string SOF_Base64Encode(string inData)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(inData));
        }

        public bool SOF_SymEncryptFile(string sessionKey, string inFile, string outFile)
        {
            try
            {
                using (Aes aes = create(sessionKey))
                using (FileStream output = File.Create(outFile))
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (FileStream input = File.OpenRead(inFile))
                    {
                        crypto.Write(Magic, 0, Magic.Length);
                        input.CopyTo(crypto);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SOF_SymDecryptFile(string sessionKey, string inFile, string outFile)
        {
            try
            {
                using (Aes aes = create(sessionKey))
                using (FileStream input = File.OpenRead(inFile))
                {
                    byte[] iv = new byte[16];
                    input.Read(iv, 0, iv.Length);
                    aes.IV = iv;
                    using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (MemoryStream plain = new MemoryStream())
                    {
                        crypto.CopyTo(plain);
                        byte[] data = plain.ToArray();
                        for (int i = 0; i < Magic.Length; i++)
                        {
                            if (data.Length < Magic.Length || data[i] != Magic[i])
                            {
                                return false;
                            }
                        }
                        using (FileStream output = File.Create(outFile))
                        {
                            output.Write(data, Magic.Length, data.Length - Magic.Length);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static Aes create(string sessionKey)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Convert.FromBase64String(sessionKey));
            }
            return aes;
        }
    }
}
