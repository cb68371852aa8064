/*
 * Contract that computes an integer modulo 10 check value from a number given as a string.
 */
namespace Quanotra.Payment.Business.Utils
{
    public interface IChecksumUtils
    {
        int ChecksumModulo10(string number);
    }
}
