/*
 * Turns an object into encrypted bytes and back: XmlSerializer writes or reads it, and Transform
 * encrypts or decrypts the whole buffer at once. Key and IV are both derived from the pass string
 * with PBKDF2 over a fixed salt and 1000 iterations, so the same pass always gives the same key
 * and IV. Decrypting reads the input stream from its current position to its end.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Cymevio.Common.IO
{
    // XML-serializes an object and encrypts it with Rijndael (AES-256), the key derived from a pass string.
    public class RijndaelHelper
    {
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("Cymevio.RijndaelHelper");

        public static RijndaelHelper Create()
        {
            return new RijndaelHelper();
        }

        public void SerializeAndEncryptFile(object obj, Stream output, string key)
        {
            var ms = new MemoryStream();
            new XmlSerializer(obj.GetType()).Serialize(ms, obj);
            byte[] data = Transform(ms.ToArray(), key, true);
            output.Write(data, 0, data.Length);
        }

        public T DeserializeAndDecryptFile<T>(Stream input, string key)
        {
            var ms = new MemoryStream();
            input.CopyTo(ms);
            return (T)new XmlSerializer(typeof(T)).Deserialize(new MemoryStream(Transform(ms.ToArray(), key, false)));
        }

        private static byte[] Transform(byte[] data, string key, bool encrypt)
        {
            // The first 32 derived bytes form the key and the next 16 the IV; both directions must
            // take them in this order.
            using (var kdf = new Rfc2898DeriveBytes(key, salt, 1000))
            using (var alg = new RijndaelManaged { Key = kdf.GetBytes(32), IV = kdf.GetBytes(16) })
            using (var tr = encrypt ? alg.CreateEncryptor() : alg.CreateDecryptor())
            {
                return tr.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
