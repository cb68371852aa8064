/*
 * Contract for turning any object into a SHA-256 hash string, with or without salt.
 */
namespace Quanotra.Payment.Base.Crypto
{
    public interface IHashEncoder
    {
        string EncodeWithSha256(object obj);

        string EncodeWithSha256WithSalt(object obj);
    }
}
