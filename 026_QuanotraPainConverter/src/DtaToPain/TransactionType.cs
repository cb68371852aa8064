/*
 * Transaction kinds a DTA header can name through its three-digit code.
 */
namespace Quanotra.Pain.Converter.DtaToPain
{
    internal enum TransactionType
    {
        TA826,
        TA827,
        TA830,
        TA836
    }
}
