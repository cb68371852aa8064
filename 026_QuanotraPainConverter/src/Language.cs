/*
 * Two languages the converter tells apart: French and German.
 */
namespace Quanotra.Pain.Converter
{
    internal enum Language
    {
        French,
        German
    }
}
