using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace BririMex.FrameWork.Cryptography
{
    /// <summary>
    /// Carries a string whose serialized form is encrypted: licences and application strings are
    /// stored this way. Data is written as the base64 of a random IV followed by the AES cipher text.
    /// </summary>
    [XmlRoot(Namespace = "http://www.BririMex.example/SecureMessage.xsd")]
    public class SecureMessage
    {
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("BririMex.FrameWork.SecureMessage"));
        private static readonly BaseSerilaizbleObject<SecureMessage> serializer = new BaseSerilaizbleObject<SecureMessage>();
        private string data = string.Empty;

        [XmlIgnore]
        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// The encrypted form of Data; only the serializer uses it.
        /// </summary>
        [XmlElement("Data")]
        public string Cipher
        {
            get { return Encrypt(data); }
            set { data = Decrypt(value); }
        }

        public static string Serialize(SecureMessage sm)
        {
            return serializer.Serialize(sm);
        }

        /// <summary>
        /// Returns null when the string is no SecureMessage or its data does not decrypt.
        /// </summary>
        public static SecureMessage Deserialize(string xml)
        {
            return serializer.Deserialize(xml);
        }

        public static void FileSerialize(string path, SecureMessage sm)
        {
            serializer.FileSerialize(path, sm);
        }

        public static SecureMessage FileDeserialize(string path)
        {
            return serializer.FileDeserialize(path);
        }

        private static string Encrypt(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(plain ?? string.Empty);
                        cs.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        private static string Decrypt(string cipher)
        {
            byte[] bytes = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(bytes, iv, iv.Length);
                using (ICryptoTransform dec = aes.CreateDecryptor(key, iv))
                {
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(bytes, iv.Length, bytes.Length - iv.Length));
                }
            }
        }
    }
}
