/*
 * Defines the requests AS3Query sends, the responses it wraps, and the envelope used to encrypt
 * content. A request fixes its method, bucket and key at construction. Its content is buffered in
 * memory, loaded from a stream or a string, and can then be replaced by its encrypted form. A
 * response opens the HTTP body on first use, can swap it for the decrypted body, and copies it
 * out. Encryption needs loaded content, because it reads Content.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace BririMex.AWS.AS3.Model
{
    /// <summary>
    /// A request to S3: its method, the bucket and key it addresses, extra headers and content.
    /// </summary>
    public abstract class AS3Request : IDisposable
    {
        private readonly WebHeaderCollection headers = new WebHeaderCollection();

        protected AS3Request(string method, string bucketName, string key)
        {
            Method = method;
            BucketName = bucketName;
            Key = key;
        }

        public string Method { get; set; }
        public string BucketName { get; private set; }
        public string Key { get; private set; }
        public WebHeaderCollection Headers { get { return headers; } }
        /// <summary>
        /// Where to send the request instead of the service's own URL, after a redirect.
        /// </summary>
        public string RedirectUrl { get; set; }
        /// <summary>
        /// Content is null until a Load method runs; AS3Query then sends no body.
        /// </summary>
        internal Stream Content { get; private set; }
        internal string ContentType { get; private set; }

        /// <summary>
        /// Sends length bytes of the stream, from its current position, as the content.
        /// </summary>
        public void LoadStreamWithStream(Stream stream, string contentType, long length)
        {
            MemoryStream content = new MemoryStream();
            byte[] buffer = new byte[81920];
            int read;
            // Reading stops after length bytes or at the end of the stream, whichever comes first.
            // A length of 100000, for example, reads 81920 bytes and then 18080.
            while (length > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length))) > 0)
            {
                content.Write(buffer, 0, read);
                length -= read;
            }
            // The buffer is rewound so that AS3Query's length calculation and EncryptStream both
            // see all of it.
            content.Position = 0;
            Content = content;
            ContentType = contentType;
        }

        public void LoadStreamWithString(string content)
        {
            Content = new MemoryStream(Encoding.UTF8.GetBytes(content));
            ContentType = "text/xml";
        }

        /// <summary>
        /// Encrypts the content for the certificate's holder (see AS3Encryption).
        /// </summary>
        public void EncryptStream(X509Certificate2 certificate)
        {
            // EncryptStream must follow a Load call, since it reads the loaded Content.
            // ContentType keeps the type given when loading.
            Content = AS3Encryption.Encrypt(Content, certificate);
        }

        public void Dispose()
        {
            // Content is still null when nothing was loaded.
            if (Content != null)
            {
                Content.Dispose();
            }
        }
    }

    /// <summary>
    /// The answer of S3: its status, headers and body.
    /// </summary>
    public abstract class AS3Response : IDisposable
    {
        private readonly HttpWebResponse response;
        private Stream body;

        protected AS3Response(HttpWebResponse response)
        {
            this.response = response;
        }

        public HttpStatusCode StatusCode { get { return response.StatusCode; } }
        public WebHeaderCollection Headers { get { return response.Headers; } }

        private Stream Body
        {
            // The body is opened once and kept, so DecryptStream and StreamResponseToStream work
            // on the same stream.
            get { return body ?? (body = response.GetResponseStream()); }
        }

        /// <summary>
        /// Decrypts the body with the certificate's private key (see AS3Encryption).
        /// </summary>
        public void DecryptStream(X509Certificate2 certificate)
        {
            // The whole body is read and decrypted now, so a later StreamResponseToStream copies
            // plaintext from its start.
            body = AS3Encryption.Decrypt(Body, certificate);
        }

        /// <summary>
        /// Copies the body into the stream; the stream's position is left after what was written.
        /// </summary>
        public void StreamResponseToStream(Stream target)
        {
            Body.CopyTo(target);
        }

        public void Close()
        {
            response.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// The encrypted form: a random AES key and IV sealed with the certificate's RSA key (OAEP),
    /// their length first as four bytes, then the content encrypted with that key.
    /// </summary>
    internal static class AS3Encryption
    {
        internal static Stream Encrypt(Stream content, X509Certificate2 certificate)
        {
            MemoryStream sealedContent = new MemoryStream();
            using (Aes aes = Aes.Create())
            {
                // Key and IV are sealed together in one RSA block. With AES's default sizes that
                // is 32 key bytes plus 16 IV bytes, 48 in all.
                byte[] keyAndIV = new byte[aes.Key.Length + aes.IV.Length];
                aes.Key.CopyTo(keyAndIV, 0);
                aes.IV.CopyTo(keyAndIV, aes.Key.Length);
                byte[] sealedKey = certificate.GetRSAPublicKey().Encrypt(keyAndIV, RSAEncryptionPadding.OaepSHA1);
                // The prefix holds the sealed block's length in BitConverter's byte order. A
                // 2048-bit RSA key, for example, gives 256.
                sealedContent.Write(BitConverter.GetBytes(sealedKey.Length), 0, 4);
                sealedContent.Write(sealedKey, 0, sealedKey.Length);
                using (CryptoStream crypto = new CryptoStream(sealedContent, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    content.CopyTo(crypto);
                    // FlushFinalBlock writes the last padded block, and the bytes are copied
                    // before the CryptoStream is disposed.
                    crypto.FlushFinalBlock();
                    return new MemoryStream(sealedContent.ToArray());
                }
            }
        }

        internal static Stream Decrypt(Stream sealedContent, X509Certificate2 certificate)
        {
            byte[] length = ReadExactly(sealedContent, 4);
            // The prefix says how many sealed bytes to read; everything after them is the AES
            // cipher text.
            byte[] keyAndIV = certificate.GetRSAPrivateKey().Decrypt(ReadExactly(sealedContent, BitConverter.ToInt32(length, 0)), RSAEncryptionPadding.OaepSHA1);
            using (Aes aes = Aes.Create())
            {
                byte[] key = new byte[aes.Key.Length];
                // The IV is whatever follows the key in the unsealed block, so 48 bytes split into
                // a 32-byte key and a 16-byte IV.
                byte[] iv = new byte[keyAndIV.Length - key.Length];
                Array.Copy(keyAndIV, key, key.Length);
                Array.Copy(keyAndIV, key.Length, iv, 0, iv.Length);
                MemoryStream plain = new MemoryStream();
                using (CryptoStream crypto = new CryptoStream(sealedContent, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    crypto.CopyTo(plain);
                }
                plain.Position = 0;
                return plain;
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked for, so the method loops, and an early end
        /// of stream throws instead of leaving zeros.
        /// </summary>
        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    throw new CryptographicException("The encrypted content is cut short.");
                }
                offset += read;
            }
            return buffer;
        }
    }

    /// <summary>
    /// Each request type fixes its HTTP method: GET or PUT on a bucket alone, and PUT, GET or
    /// DELETE on a bucket and key.
    /// </summary>
    public class BucketListRequest : AS3Request
    {
        public BucketListRequest(string bucketName) : base("GET", bucketName, null) { }
    }

    public class BucketAddRequest : AS3Request
    {
        public BucketAddRequest(string bucketName) : base("PUT", bucketName, null) { }
    }

    public class ObjectAddRequest : AS3Request
    {
        public ObjectAddRequest(string bucketName, string key) : base("PUT", bucketName, key) { }
    }

    public class ObjectGetRequest : AS3Request
    {
        public ObjectGetRequest(string bucketName, string key) : base("GET", bucketName, key) { }
    }

    public class ObjectDeleteRequest : AS3Request
    {
        public ObjectDeleteRequest(string bucketName, string key) : base("DELETE", bucketName, key) { }
    }

    /// <summary>
    /// The response types only name the operation; their behaviour is all in AS3Response.
    /// </summary>
    public class BucketListResponse : AS3Response
    {
        internal BucketListResponse(HttpWebResponse response) : base(response) { }
    }

    public class BucketAddResponse : AS3Response
    {
        internal BucketAddResponse(HttpWebResponse response) : base(response) { }
    }

    public class ObjectAddResponse : AS3Response
    {
        internal ObjectAddResponse(HttpWebResponse response) : base(response) { }
    }

    public class ObjectGetResponse : AS3Response
    {
        internal ObjectGetResponse(HttpWebResponse response) : base(response) { }
    }

    public class ObjectDeleteResponse : AS3Response
    {
        internal ObjectDeleteResponse(HttpWebResponse response) : base(response) { }
    }
}
