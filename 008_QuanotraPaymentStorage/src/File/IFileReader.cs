/*
 * Contract for reading a file at a path under a user configuration as one string, as lines or as
 * bytes, each in a synchronous and a task-based form.
 */
namespace Quanotra.Payment.Storage.File
{
    using Base.Config;
    using System.Threading.Tasks;

    public interface IFileReader
    {
        string Read(IUserConfig config, string path);
        string[] ReadLines(IUserConfig config, string path);
        byte[] ReadBytes(IUserConfig config, string path);
        Task<string> ReadAsync(IUserConfig config, string path);
        Task<string[]> ReadLinesAsync(IUserConfig config, string path);
        Task<byte[]> ReadBytesAsync(IUserConfig config, string path);
    }
}
