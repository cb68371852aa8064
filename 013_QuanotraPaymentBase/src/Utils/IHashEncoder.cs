namespace Quanotra.Payment.Base.Utils
{
    /// <summary>
    /// The interface abstracting the encoder that produces hashed strings
    /// from arbitrary objects; typically used for passwords, logins, etc.
    /// NOTE: The obj parameter usually refers to a string.
    /// </summary>
    public interface IHashEncoder
    {
        /// <summary>
        /// Produces the SHA256 hash string of the specified object.
        /// </summary>
        string EncodeWithSha256(object obj);

        /// <summary>
        /// Produces the salted SHA256 hash string of the specified object.
        /// </summary>
        string EncodeWithSha256WithSalt(object obj);

    }
}
