/*
 * Detects a marker file named e-bill.dummy in a folder; RunMode waits three seconds and returns a
 * result with no exception, which Report logs as success.
 */
using Gardemex.Tools.Billing.Shared.Core;
using System.IO;
using System.Threading;

namespace Gardemex.Tools.Billing.Shared
{
    public class DummyMode
    {
        public static bool IsModeActive(string folder)
        {
            return FileManager.FileExists(Path.Combine(folder, "e-bill.dummy"));
        }

        public static ResultSet RunMode(string path)
        {
            Thread.Sleep(3000);

            return new ResultSet(path);
        }
    }
}
