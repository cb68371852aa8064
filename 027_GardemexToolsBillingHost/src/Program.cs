/*
 * Starts one billing engine from the command line and turns its outcome into the exit code. It
 * returns 0 after the engine has run and reported, and 1 after any exception, which is written to
 * the global log. The verb in the first argument selects the engine, and the whole argument array,
 * verb included, is handed to that engine. A waiting dialog is shown during the run and passed to
 * the engine as its IWaitForm.
 */
using Gardemex.Tools.Billing.DebitDirect.Engine;
using Gardemex.Tools.Billing.Factoring.Fis.Engine;
using Gardemex.Tools.Billing.Lsv.Engine;
using Gardemex.Tools.Billing.Paynet.Engine;
using Gardemex.Tools.Billing.Shared;
using Gardemex.Tools.Billing.Shared.Core;
using System;

namespace Gardemex.Tools.Billing.Host
{
    /// <summary>
    /// Command-line start of the billing engines: args[0] is the verb, the rest is read by the
    /// engine; each processed invoice gets its "&lt;path&gt;.log" result file.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for the waiting dialog.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // The logger is set up before the try so that the finally block can dispose it, even
            // when the initialization below fails.
            Logger.Initialize("Gardemex.Tools.Billing", new InteractionMode { Console = true, Global = true });
            try
            {
                SystemSettings.Initialize();
                Platform.Initialize();

                using (var form = new WaitForm())
                {
                    form.Show();
                    // With no arguments, args[0] throws IndexOutOfRangeException, and an unknown
                    // verb throws ArgumentException; both end in the catch with exit code 1.
                    ServiceEngine engine = CreateEngine(args[0], form);
                    engine.Execute(args);
                    // Results are reported only after Execute returns normally, and the dialog is
                    // disposed before the exit code is returned.
                    engine.ReportResults();
                }
                return 0;
            }
            catch (System.Exception e)
            {
                Logger.WriteLine(Logger.GlobalContent, e);
                return 1;
            }
            finally
            {
                Logger.Dispose();
            }
        }

        /// <summary>
        /// The one place where a verb picks its engine.
        /// </summary>
        private static ServiceEngine CreateEngine(string verb, IWaitForm form)
        {
            // Verbs are matched exactly and case-sensitively, so "LSV+-sub" counts as unknown.
            // Several verbs share one engine, which receives the full args, verb included, in
            // Execute.
            switch (verb)
            {
                case "add-lsv+":
                case "lsv+-sub":
                    return new LsvEngine(form);

                case "add-dd":
                case "dd-sub":
                    return new DDEngine(form);

                case "fis":
                    return new FisEngine(form);

                case "paynet":
                    return new PaynetEngine(form);

                case "yb-upload":
                case "upload":
                case "getpayerlist":
                case "getpayerlist-archive":
                case "getallpayerinvoices":
                case "getallpayerinvoices-archive":
                case "getallpayerinvoices-trustcheck":
                case "getallpayerinvoices-trustcheck-archive":
                case "getinvoicelist":
                case "getinvoicelist-archive":
                case "getprocessprotocollist":
                case "getprocessprotocollist-archive":
                case "getregistrationlist":
                case "getregistrationlist-archive":
                    return new Yellowbill.Engine.YellowbillEngine(form);

                default:
                    throw new ArgumentException("Unknown verb: " + verb);
            }
        }
    }
}
