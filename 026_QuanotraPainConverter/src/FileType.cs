/*
 * Input file formats the converter tells apart: DTA and OPAE.
 */
namespace Quanotra.Pain.Converter
{
    internal enum FileType
    {
        Dta,
        Opae
    }
}
