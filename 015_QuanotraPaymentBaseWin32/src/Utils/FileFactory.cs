/*
 * Creates, reads and writes File objects. The JSON carries FileName and Content, with Content
 * written as a base64 string, and reading fills both through File's constructor.
 */
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;

namespace Quanotra.Payment.Base.Win32.Utils
{
    /// <summary>
    /// Factory for the <see cref="File"/> class in the Quanotra implementation.
    /// </summary>
    internal class FileFactory : IFileFactory, IJsonSerializable<IFile>
    {
        public IFile Create(string fileName, byte[] content)
        {
            return new File(fileName, content);
        }

        public IFile CreateFromJson(string json)
        {
            return JsonConvert.DeserializeObject<File>(json);
        }

        public string ExportToJson(IFile file)
        {
            return JsonConvert.SerializeObject(file);
        }
    }
}
