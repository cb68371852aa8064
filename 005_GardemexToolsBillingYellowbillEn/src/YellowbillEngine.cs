/*
 * Runs one Yellowbill command-line verb. Execute reads the verb, web-service user, password and
 * biller ID from the arguments and checks that the biller ID has 17 characters. It then passes a
 * YellowbillManager built from the credentials to a handler chosen by the verb's text before the
 * first hyphen. The upload verbs send invoice files and return one ResultSet per file, while the
 * get verbs write lists, invoices, protocols or registrations to files or a log and return an
 * empty list. Every download path goes through CombineDownloadPath before WriteDownloadFile writes
 * the bytes. If dummy mode is active for any input directory, the dummy results replace that
 * upload batch entirely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardemex.Tools.Billing.Shared;
using Gardemex.Tools.Billing.Shared.Core;
using Gardemex.Tools.Billing.Shared.Exception;
using Gardemex.Tools.Billing.Shared.Messages;
using Gardemex.Tools.Billing.Yellowbill.Connector;
using Gardemex.Tools.Billing.Yellowbill.Connector.B2B;

namespace Gardemex.Tools.Billing.Yellowbill.Engine
{
    public class YellowbillEngine : ServiceEngine
    {
        public YellowbillEngine(IWaitForm form) : base(form)
        {

        }

        /// <summary>
        /// Needs at least four arguments. For yb-upload, args[3] is the first invoice path and the
        /// biller ID comes from that file's name; for the other verbs, args[3] is the biller ID
        /// itself. Results are appended to the inherited resultSets list.
        /// </summary>
        public override void Execute(string[] args)
        {
            var verb = args[0];
            var wsUser = args[1];
            var wsPassword = args[2];
            var billerId = args[3];

            if (verb == "yb-upload")
            {
                billerId = YellowbillExtractor.GetBillerIdFromFilePath(args[3]);
            }

            // This catches biller IDs passed directly by the other verbs, because an ID from
            // GetBillerIdFromFilePath always has 17 characters.
            if (billerId.Length != 17)
            {
                Logger.ReportError("<global>", $"Invalid biller ID: {billerId}");
                throw new Exception($"Invalid biller ID: {billerId}");
            }

            resultSets.AddRange(ExecutePostFinanceVerb(form, verb, wsUser, wsPassword, billerId, args));
        }


        /// <summary>
        /// Only the part before the first hyphen selects the handler, so getpayerlist-archive runs
        /// the getpayerlist handler, which reads its own suffixes from the full verb. Only the two
        /// upload handlers return results; the others fall through to the empty list, and an
        /// unknown prefix throws ArgumentException.
        /// </summary>
        private static List<ResultSet> ExecutePostFinanceVerb(IWaitForm form, string verb, string wsUser, string wsPassword, string billerId, string[] args)
        {
            var b2b = new YellowbillManager(wsUser, wsPassword, billerId);

            switch (verb.Split('-')[0])
            {
                case "yb":
                    return ExecuteYb(b2b, form, verb, args);

                case "upload":
                    return ExecuteUpload(b2b, form, verb, args);

                case "getpayerlist":
                    ExecuteGetPayerList(b2b, form, verb, args);
                    break;

                case "getallpayerinvoices":
                    ExecuteGetAllPayerInvoices(b2b, form, verb, args);
                    break;

                case "getinvoicelist":
                    ExecuteGetInvoiceList(b2b, form, verb, args);
                    break;

                case "getprocessprotocollist":
                    ExecuteGetProcessProtocolList(b2b, form, verb, args);
                    break;

                case "getregistrationlist":
                    ExecuteGetRegistrationList(b2b, form, verb, args);
                    break;

                default:
                    throw new ArgumentException($"Unknown verb: {verb}");
            }

            return new List<ResultSet>();
        }

        private static List<ResultSet> ExecuteYb(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            // Skipping three arguments keeps args[3], which for yb-upload is the first invoice
            // path and not a biller ID.
            var files = args.Skip(3).ToArray();
            return UploadGardemexInvoices(form, b2b, files);
        }

        private static List<ResultSet> ExecuteUpload(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            // For upload, args[3] is the biller ID, so invoice paths start at args[4].
            var files = args.Skip(4).ToArray();
            return UploadNativeInvoices(b2b, files);
        }

        private static void ExecuteGetPayerList(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            var archive = verb.EndsWith("-archive");
            var billerId = b2b.BillerID;
            var logFile = args[4];
            DownloadPayerList(form, b2b, archive, billerId, logFile);
        }

        private static void ExecuteGetAllPayerInvoices(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            // The -trustcheck flag may appear anywhere in the verb, but -archive counts only at
            // the end. args[4] is the log file and args[5] is the directory the downloaded files
            // go into.
            var trust = verb.Contains("-trustcheck");
            var archive = verb.EndsWith("-archive");
            var billerId = b2b.BillerID;
            var logFile = args[4];
            var prefix = args[5];
            DownloadPayerInvoices(form, b2b, trust, archive, billerId, logFile, prefix);
        }

        private static void ExecuteGetInvoiceList(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            var archive = verb.EndsWith("-archive");
            DownloadInvoiceList(form, b2b, archive);
        }

        private static void ExecuteGetRegistrationList(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            var archive = verb.EndsWith("-archive");
            var path = args[4];
            DownloadRegistrationList(form, b2b, path, archive);
        }

        private static void ExecuteGetProcessProtocolList(YellowbillManager b2b, IWaitForm form, string verb, string[] args)
        {
            var archive = verb.EndsWith("-archive");
            var path = args[4];
            DownloadProcessProtocolList(form, b2b, path, archive);
        }

        /// <summary>
        /// Builds the invoice list first, then returns only dummy results if dummy mode is active
        /// for any path's directory. Otherwise it uploads the whole batch in one call and marks
        /// each path containing the extensionless name of a file the service reported as failed. A
        /// NetworkException from the upload is attached to every path; other exceptions propagate.
        /// </summary>
        private static List<ResultSet> UploadNativeInvoices(YellowbillManager b2b, string[] paths)
        {
            var invoices = b2b.CreateInvoiceList(InvoiceSourceWrapper.NativeXml, paths);

            var uploadResults = new List<ResultSet>();

            foreach (var path in paths)
                if (DummyMode.IsModeActive(Path.GetDirectoryName(path)))
                {
                    uploadResults.Add(DummyMode.RunMode(path));
                }

            if (uploadResults.Count > 0)
            {
                return uploadResults;
            }


            try
            {
                // The returned names of failed files ("<billerId>_<transactionId>.<TYPE>") are
                // matched against each path by their name without the type.
                var exceptionFiles = b2b.UploadInvoice(invoices).ToList();

                foreach (var path in paths)
                {
                    var uploadResult = new ResultSet(path);

                    if (exceptionFiles.Exists(s => path.Contains(Path.GetFileNameWithoutExtension(s))))
                    {
                        uploadResult.Exception = new NetworkException("The yellowbill transaction failed",
                            UserMessages.NetworkMsg.Get());
                    }

                    uploadResults.Add(uploadResult);
                }
            }
            catch (NetworkException e)
            {
                foreach (var path in paths)
                {
                    var uploadResult = new ResultSet(path) { Exception = e };
                    uploadResults.Add(uploadResult);
                }
            }

            return uploadResults;
        }

        /// <summary>
        /// Fetches each listed invoice by ID and keeps only the RGXMLSIG and PDF types; invoices of
        /// other types are fetched and then dropped. Each kept file is written under prefix and
        /// logged as year-month-day;type;path with a two-digit day and month, and the log file is
        /// replaced on each run.
        /// </summary>
        static void DownloadPayerInvoices(IWaitForm form, YellowbillManager b2b, Boolean trust, Boolean archive, string eBillAccountId, string logfile, string prefix)
        {
            using (var log = new StreamWriter(logfile, false, Encoding.Iso))
            {
                foreach (var report in b2b.GetInvoiceListOfIds(eBillAccountId, archive))
                {
                    var day = report.DeliveryDate.Day;
                    var month = report.DeliveryDate.Month;
                    var year = report.DeliveryDate.Year;

                    var invoice = b2b.GetPayerInvoiceById(eBillAccountId, report.BillerId, report.TransactionId, report.FileType);

                    if (report.FileType == "RGXMLSIG")
                    {
                        if (invoice.FileName != null && invoice.Data != null)
                        {
                            if (form != null)
                                form.Message = report.DeliveryDate.ToShortDateString() + " " + invoice.FileName;

                            var fileName = CombineDownloadPath(prefix, invoice.FileName);
                            var verified = false;
                            // The file must be on disk before the check below, which reads it
                            // back.
                            WriteDownloadFile(invoice, fileName);

                            // Without trust, or for a file not ending in _sig.xml, verified stays
                            // false and the line is logged with the type RGXMLbad. Only a file
                            // containing the verification-ok element is logged as RGXMLSIG.
                            if (fileName.ToLowerInvariant().EndsWith("_sig.xml") & trust)
                            {
                                if(File.ReadAllText(fileName).Contains("<Verification State=\"ok\">"))
                                {
                                    verified = true;
                                }
                                else
                                {
                                    verified = false;
                                }
                            }
                            log.WriteLine("{2}-{1}-{0};{3};{4}", day.ToString("00"), month.ToString("00"), year.ToString("0000"), verified ? report.FileType : "RGXMLbad", fileName);
                        }
                    }

                    if (report.FileType == "PDF")
                    {
                        if (invoice.FileName != null && invoice.Data != null)
                        {
                            if (form != null)
                                form.Message = report.DeliveryDate.ToShortDateString() + " " + invoice.FileName;

                            string fileName = CombineDownloadPath(prefix, invoice.FileName);
                            // In this branch the log line comes before the file write, so a
                            // failing write still leaves its entry in the log.
                            log.WriteLine("{2}-{1}-{0};{3};{4}", day.ToString("00"), month.ToString("00"), year.ToString("0000"), report.FileType, fileName);
                            WriteDownloadFile(invoice, fileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line per listed invoice as year-month-day;transaction ID;file type, padded by
        /// the format specifiers. Nothing is downloaded.
        /// </summary>
        static void DownloadPayerList(IWaitForm form, YellowbillManager b2b, Boolean archive, string eBillAccountId, string logfile)
        {
            using (var log = new StreamWriter(logfile, false, Encoding.Iso))
            {
                foreach (var report in b2b.GetInvoiceListOfIds(eBillAccountId, archive))
                {
                    var day = report.DeliveryDate.Day;
                    var month = report.DeliveryDate.Month;
                    var year = report.DeliveryDate.Year;
                    log.WriteLine("{2:0000}-{1:00}-{0:00};{3};{4}", day, month, year, report.TransactionId, report.FileType);
                }
            }
        }

        /// <summary>
        /// Checks every path before anything is sent. Each path must be an extensionless name made
        /// of the biller ID, an underscore and a ten-character transaction ID, and both its .xml
        /// and .pdf companions join the batch. One failed check cancels the upload for the whole
        /// batch, and the returned list holds one ResultSet per path in input order.
        /// </summary>
        static List<ResultSet> UploadGardemexInvoices(IWaitForm form, YellowbillManager b2b, string[] paths)
        {
            List<ResultSet> uploadResults = new List<ResultSet>();
            List<string> failures = new List<string>();

            // add all paths as errors
            failures.AddRange(paths);

            // Any check failure clears this, and it decides whether the batch is sent.
            bool shouldUpload = true;

            foreach (var path in paths)
                if (DummyMode.IsModeActive(Path.GetDirectoryName(path)))
                {
                    uploadResults.Add(DummyMode.RunMode(path));
                }
            
            if(uploadResults.Count > 0)
            {
                return uploadResults;
            }

            var invoices = new List<InvoiceWrapper>();

            // validate files
            foreach (var path in paths)
            {
                var uploadResult = new ResultSet(path);
                try
                {
                    // find billerId
                    // check first 17 chars forms a valid billerId
                    var billerId = YellowbillExtractor.GetBillerIdFromFilePath(path);
                    // must be 10-digit transactionId
                    var transactionId = GetTransactionIdFromFilePath(path);

                    var invoiceName = Path.GetFileName(path);

                    // A path ending in 12345678901234567_0123456789 rebuilds to the same name and
                    // passes. The same name with an extension does not match and is rejected.
                    if ((billerId + "_" + transactionId) != invoiceName)
                    {
                        throw new ProcessingException($"Invalid file name: {invoiceName}", 
                            UserMessages.InvalidFileNameMsg.Get(invoiceName));
                    }
                    
                    b2b.CreateInvoice(invoices, path + ".xml", InvoiceSourceWrapper.GardemexXml);
                    b2b.CreateInvoice(invoices, path + ".pdf", InvoiceSourceWrapper.GardemexXml);
                }
                catch (Exception e)
                {
                    shouldUpload = false;
                    uploadResult.Exception = new UnknownException(e.Message, e);
                }

                uploadResults.Add(uploadResult);
            }

            if (shouldUpload)
            {
                try
                {
                    var exceptionFiles = b2b.UploadInvoice(invoices).ToList();

                    foreach (var path in paths)
                    {
                        // Finds the result that was created for this path during the checks.
                        var uploadResult = uploadResults.Find(r => r.Path == path);

                        if (exceptionFiles.Exists(s => path.Contains(Path.GetFileNameWithoutExtension(s))))
                        {
                            uploadResult.Exception =
                                new NetworkException("The yellowbill transaction failed", UserMessages.NetworkMsg.Get());
                        }
                    }

                    // After both calls, failures holds only the paths whose .xml name and .pdf
                    // name both end with a reported failed name.
                    RemoveSuccessfulUploads(failures, exceptionFiles.ToArray(), ".xml");
                    RemoveSuccessfulUploads(failures, exceptionFiles.ToArray(), ".pdf");
                }
                catch (NetworkException e)
                {
                    // Replaces any earlier result on every path, so each path reports the same
                    // network failure.
                    foreach (var uploadResult in uploadResults)
                    {
                        uploadResult.Exception = e;
                    }
                }
            }
            else
            {
                // Nothing was sent, so the invoices that passed the checks failed too.
                foreach (var uploadResult in uploadResults.Where(r => r.Exception == null))
                    uploadResult.Exception = new ProcessingException("Not uploaded: another invoice of the batch failed the checks",
                        UserMessages.NetworkMsg.Get());
            }

            return uploadResults;
        }

        private static string GetTransactionIdFromFilePath(string path)
        {
            // Takes the ten characters after the 17-character biller ID and its separator:
            // positions 18 to 27 of 12345678901234567_0123456789 give 0123456789. A shorter name
            // throws ArgumentOutOfRangeException.
            return Path.GetFileNameWithoutExtension(path).Substring(18, 10);
        }

        /// <summary>
        /// Keeps in failures only the entries whose name plus target ends with one of the
        /// lowercased failed names, and removes the rest in place. Example: failures [a, b], failed
        /// [b.xml], target .xml. a.xml matches nothing and is removed at index 0, then b.xml
        /// matches at index 0, the index moves to 1 and the loop ends with [b].
        /// </summary>
        private static void RemoveSuccessfulUploads(List<string> failures, string[] failed, string target)
        {
            int index = 0;
            while (index < failures.Count)
            {
                string filePath = failures[index] + target;
                bool isFailed = false;
               
                foreach (var failedName in failed)
                    if (filePath.EndsWith(failedName.ToLower()))
                    {
                        isFailed = true;
                        break;
                    }

                // only if it was in failed, we want to increment, because otherwise
                // remove shifts the remaining entries
                if (isFailed)
                {
                    index++;
                    continue;
                }

                failures.RemoveAt(index);
            }
        }

        /// <summary>
        /// Files are written to the current working directory.
        /// </summary>
        static void DownloadInvoiceList(IWaitForm form, YellowbillManager b2b, Boolean archive)
        {
            // Each report groups the files of one delivery date, and only dates with a nonzero
            // count are fetched.
            foreach (var report in b2b.GetInvoiceList(b2b.BillerID, archive))
            {
                Logger.WriteLine("<global>", "{0}, {1} files, {2} format{3}", report.DeliveryDate.ToShortDateString(), report.Count, report.FileType, archive ? "" : ", *** new ***");

                if (report.Count > 0)
                    WriteDownloadFiles(b2b.GetInvoice(b2b.BillerID, report.DeliveryDate, archive), Directory.GetCurrentDirectory());
            }
        }

        static void DownloadProcessProtocolList(IWaitForm form, YellowbillManager b2b, string prefix, Boolean archive)
        {
            foreach (var report in b2b.GetProcessProtocolList(b2b.BillerID, archive))
            {
                Logger.WriteLine("<global>", "{0}, {1} format{2}", report.CreationDate.ToShortDateString(), report.FileType, archive ? "" : ", *** new ***");
                // There is no count check here, so every listed protocol date is fetched and
                // written under prefix.
                WriteDownloadFiles(b2b.GetProcessProtocol(b2b.BillerID, report.CreationDate, archive), prefix);
            }
        }

        static void DownloadRegistrationList(IWaitForm form, YellowbillManager b2b, string prefix, Boolean archive)
        {
            foreach (var report in b2b.GetRegistrationList(b2b.BillerID, archive))
            {
                Logger.WriteLine("<global>", "{0}, {1} format{2}", report.CreationDate.ToShortDateString(), report.FileType, archive ? "" : ", *** new ***");
                WriteDownloadFiles(b2b.GetRegistration(b2b.BillerID, report.CreationDate, archive), prefix);
            }
        }

        /// <summary>
        /// Entries that lack a name or data are skipped without logging.
        /// </summary>
        internal static void WriteDownloadFiles(DownloadFileWrapper[] files, string pathPrefix)
        {
            foreach (var file in files)
                if (file.FileName != null && file.Data != null)
                {
                    Logger.WriteLine("<global>", "Writing '{0}' to '{1}'", file.FileName, pathPrefix);
                    var path = CombineDownloadPath(pathPrefix, file.FileName);

                    WriteDownloadFile(file, path);
                }
        }

        /// <summary>
        /// Throws InvalidDataException when a file name resolves outside the target directory. The
        /// full combined path must start with the full prefix path plus a trailing separator,
        /// compared case-insensitively, and an empty prefix means the current directory. Example:
        /// prefix out with name ..\x.pdf resolves outside out\ and throws, as does a rooted name
        /// that points elsewhere, since Path.Combine returns it unchanged.
        /// </summary>
        private static string CombineDownloadPath(string prefix, string fileName)
        {
            var path = Path.Combine(prefix, fileName);
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(prefix) ? "." : prefix);
            // The trailing separator stops a sibling directory such as out2 from passing the
            // prefix check against out.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            if (!Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException($"Invalid file name: {fileName}");

            return path;
        }

        internal static void WriteDownloadFile(DownloadFileWrapper f, string path)
        {
            // FileMode.Create replaces any existing file at that path.
            using (var fs = new FileStream(path, FileMode.Create))
            using (var bw = new BinaryWriter(fs)) bw.Write(f.Data);
        }
    }
}
