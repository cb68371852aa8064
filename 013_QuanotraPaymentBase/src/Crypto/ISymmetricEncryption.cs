/*
 * Contract for encrypting and decrypting strings with a key the caller supplies.
 */
namespace Quanotra.Payment.Base.Crypto
{
    public interface ISymmetricEncryption
    {
        string EncryptString(string plainText, string key);

        string DecryptString(string encryptedText, string key);
    }
}
