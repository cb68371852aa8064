/*
 * Immutable record of a file's identification, file name, type and format, set once in the
 * constructor; Transmitter builds one per payment file upload.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    internal class FileDefinition
    {
        public FileDefinition(string identification, string filename, string type, string format)
        {
            this.Identification = identification;
            this.FileName = filename;
            this.Type = type;
            this.Format = format;
        }

        public string FileName { get; }
        public string Identification { get; }
        public string Type { get; }
        public string Format { get; }
    }
}
