/*
 * Records the outcome for one input path and writes it to a log file named after that path plus
 * .log, overwritten on each call. On success it writes one line holding the biller ID, 1 and the
 * success code. On failure it writes the biller ID, 0 and the error code, then the logger content
 * for that path, a shortened message with its stack trace, and the user message.
 */
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Xml;
using System;
using System.IO;
using System.Linq;

namespace Gardemex.Tools.Billing.Shared
{
    public sealed class ResultSet
    {
        public ResultSet(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public BillingException Exception { get; set; }

        public void Report()
        {
            using (var writer = new StreamWriter(Path + ".log", false, Encoding.Iso))
            {
                string billerId = BaseExtractor.GetBillerIdFromFilePath(Path);
                if (Exception != null)
                {
                    string[] lines = Exception.Message.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    if (lines.Length > 12)
                    {
                        lines[11] = "...";
                        lines = lines.Take(12).ToArray();
                    }

                    string errorContent = string.Join(Environment.NewLine, lines);
                    
                    errorContent += Environment.NewLine + Environment.NewLine + Exception.StackTrace;

                    writer.WriteLine("{0};0;{1}", billerId, Exception.Error.Code);
                    writer.WriteLine(Logger.PullLogContent(Path));
                    writer.WriteLine(errorContent);
                    // Written with WriteLine(string), not a format call, so both braces appear
                    // literally around the user message.
                    writer.WriteLine("{{" + Exception.UserMessage + "}}");

                    // The same shortened text goes to the global error log, without the user
                    // message.
                    Logger.ReportError("<global>", errorContent);
                }
                else
                {
                    writer.WriteLine("{0};1;{1}", billerId, ErrorHandlers.Correct.Code);
                }
            }
        }
    }
}
