/*
 * Formats the layer can recognise. FormatExtensions needs a pattern entry for each member, or
 * IsOfType throws for it.
 */
namespace Quanotra.Payment.Business.Format
{
    public enum FileFormats
    {
        Pain001,  
        Pain002, 
        Pain008,  
        Camt052,
        Camt053,
        Camt054,
        Tiff,
        V11,
        Dta,
        TarGz,
        Zip
    }
}
