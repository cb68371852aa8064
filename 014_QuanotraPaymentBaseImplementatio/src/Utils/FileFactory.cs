/*
 * Creates File objects directly or from JSON and writes them back to JSON with Json.NET default
 * settings.
 */
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Implementation.Utils
{
    internal class FileFactory : IFileFactory, IJsonSerializable<IFile>
    {
        public IFile Create(string fileName, byte[] content)
        {
            return new File(fileName, content);
        }

        public IFile CreateFromJson(string json)
        {
            // Json.NET fills the get-only properties through the constructor, whose parameter
            // names match them.
            return JsonConvert.DeserializeObject<File>(json);
        }

        public string ExportToJson(IFile file)
        {
            return JsonConvert.SerializeObject(file);
        }
    }
}
