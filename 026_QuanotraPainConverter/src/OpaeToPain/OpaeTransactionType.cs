/*
 * Record kinds of an OPAE file: a header, numbered transaction types, and a footer.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    internal enum OpaeTransactionType
    {
        Header,

        Opae22, Opae24,

        Opae27, Opae28,

        Opae32, Opae34,

        Opae37, Opae38,

        Footer
    }
}
