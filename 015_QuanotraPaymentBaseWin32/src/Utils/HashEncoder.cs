using System.Linq;
using System.Security.Cryptography;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Win32.Utils
{
    /// <summary>
    /// Utility methods for encoding hashes in the Quanotra implementation.
    /// </summary>
    internal class HashEncoder : IHashEncoder
    {
        /// <summary>
        /// Encodes an object to SHA-256, after serializing it to its JSON representation.
        /// </summary>
        public string EncodeWithSha256(object obj)
        {
            // The hash covers the JSON text, so two objects with equal serialized properties give
            // the same hash.
            var rawData = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return this.EncodeWithSha256(rawData);
        }

        /// <summary>
        /// Encodes an object to SHA-256, after serializing it to its JSON representation and
        /// adding random salt data to the raw data.
        /// </summary>
        public string EncodeWithSha256WithSalt(object obj)
        {
            // The salt is drawn afresh on each call, so the same object never hashes the same way
            // twice and the result cannot be recomputed later.
            var saltProvider = new RNGCryptoServiceProvider();
            var salt = new byte[32];
            saltProvider.GetNonZeroBytes(salt);

            // The salt bytes are appended after the JSON bytes, not placed before them.
            return this.EncodeWithSha256(JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt));
        }

        private string EncodeWithSha256(byte[] data)
        {
            var hash = SHA256.Create().ComputeHash(data);
            // Each byte becomes two uppercase hex digits, so a SHA-256 result is always 64
            // characters long.
            return string.Concat(hash.Select(b => b.ToString("X2")));
        }
    }
}
