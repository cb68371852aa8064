/*
 * Hashes objects by serializing them to JSON, encoding that as UTF-8 and returning the SHA-256
 * digest as 64 uppercase hex characters.
 */
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Quanotra.Payment.Base.Crypto;
using Quanotra.Payment.Base.Extensions;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Implementation.Crypto
{
    internal class HashEncoder : IHashEncoder
    {
        public string EncodeWithSha256(object obj)
        {
            var bytesRequest = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return EncodeWithSha256(bytesRequest);
        }
        
        public string EncodeWithSha256WithSalt(object obj)
        {
            var rng = new RNGCryptoServiceProvider();
            var salt = new byte[32];
            rng.GetNonZeroBytes(salt);

            // Concat yields an IEnumerable<byte> rather than a byte[], so this call binds to the
            // public object overload, which serializes the combined sequence to JSON before
            // hashing. The random salt is not returned, so repeated calls on the same object give
            // different results.
            return EncodeWithSha256(JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt));
        }

        private string EncodeWithSha256(byte[] data)
        {
            return string.Concat(SHA256.Create().ComputeHash(data).Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }
    }
}
