/*
 * Sends form requests to the PostFinance server for one logged-in session and checks the status of
 * each answer before its text is used. Downloads, acknowledgements and logout go through PostForm
 * as url-encoded forms. The upload builds its own multipart body but applies the same status
 * check. A download first lists the files of one type, then fetches each one by its id and turns
 * the base64 content into a file object. The login's session id goes with every request, and the
 * addresses are fixed from the configured base address when the single instance is created.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Quanotra.Payment.Base;
    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Extensions;
    using Quanotra.Payment.Base.Utils;

    using Quanotra.Payment.Transmission.Implementation.Communication;

    /// <summary>
    /// File operations on the PostFinance server within a logged-in session: list and download,
    /// acknowledgement, upload and logout. Every answer's status is checked as in the login.
    /// </summary>
    internal class PostFinanceTransmitter
    {
        /// <summary>
        /// Lists the files of one type, then downloads them one by one. Each file is emitted with
        /// its progression (files done / files listed); status errors end the stream.
        /// </summary>
        public IObservable<ITransmissionPacket> DownloadFiles(IUserConfig config, PostFinanceLoginSession session, FileTypes fileType, bool archive)
        {
            // Observable.Create makes the stream cold: nothing is sent until someone subscribes,
            // and each subscription lists and downloads again. When the lambda finishes, the
            // stream completes and a thrown exception becomes OnError. The token is cancelled when
            // the subscriber disposes, which also cancels the pending request.
            return Observable.Create<ITransmissionPacket>(async (observer, token) =>
            {
                var listData = new Dictionary<string, string>();
                listData.Add("p_sess_id", session.SessionId);
                listData.Add("p_file_typ", fileType.ToString());
                listData.Add("p_archiv", archive ? "1" : "0");

                var listText = await this.PostForm(config, this.FileListUrl, listData, token).ConfigureAwait(false);
                // A list answer that is not XML or has no DATA element gives no elements, so the
                // loop is skipped and the stream completes without packets.
                var files = DataExtractor.Instance.ExtractElements(listText, "DATA", "FILE").ToList();

                // Files are fetched one after another in list order, and the next request starts
                // only after the previous packet has been emitted.
                for (var i = 0; i < files.Count; i++)
                {
                    // The explicit string conversion of a missing element gives null rather than
                    // throwing, so an entry without FILE_ID or FILE_NAME passes null on.
                    var fileId = (string) files[i].Element("FILE_ID");
                    var fileName = (string) files[i].Element("FILE_NAME");

                    var downloadData = new Dictionary<string, string>();
                    downloadData.Add("p_sess_id", session.SessionId);
                    downloadData.Add("p_file_id", fileId);

                    var fileText = await this.PostForm(config, this.DownloadUrl, downloadData, token).ConfigureAwait(false);
                    // If the answer has no FILE_CONTENT, the extractor gives null and
                    // Convert.FromBase64String throws ArgumentNullException, which ends the stream
                    // with an error.
                    var content = Convert.FromBase64String(DataExtractor.Instance.ExtractTextElement(fileText, "DATA", "FILE_CONTENT"));
                    var file = InterfaceProvider.Provide<IFileFactory>().Create(fileName, content);

                    // The cast to double comes before the division. With 3 files the progressions
                    // are 1/3, 2/3 and 1.0, whereas integer division would give 0, 0 and 1.
                    observer.OnNext(new TransmissionPacket(fileId, file, (double) (i + 1) / files.Count));
                }
            });
        }

        /// <summary>
        /// Sends the id and name of a downloaded file. There is no result of its own, so a refused
        /// acknowledgement shows only as the exception from the status check in PostForm.
        /// </summary>
        public async Task AckFile(IUserConfig config, PostFinanceLoginSession session, string fileName, string fileId, CancellationToken token)
        {
            var formData = new Dictionary<string, string>();
            formData.Add("p_sess_id", session.SessionId);
            formData.Add("p_file_id", fileId);
            formData.Add("p_file_name", fileName);

            await this.PostForm(config, this.AckUrl, formData, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the file as a multipart form with its definition and label. A refused file
        /// throws through the status check.
        /// </summary>
        public async Task<bool> UploadFile(IUserConfig config, PostFinanceLoginSession session, string label, FileDefinition fileDefinition, string content, CancellationToken token)
        {
            var formItems = new List<FormItem>();
            formItems.Add(new FormItem("p_sess_id", session.SessionId));
            formItems.Add(new FormItem("p_ident", fileDefinition.Identification));
            formItems.Add(new FormItem("p_file_name", fileDefinition.FileName));
            formItems.Add(new FormItem("p_file_typ", fileDefinition.Type));
            formItems.Add(new FormItem("p_format", fileDefinition.Format));
            formItems.Add(new FormItem("p_label", label));
            formItems.Add(new FormItem("p_file", content, fileDefinition.FileName));

            // The boundary must not occur inside any part, and a fresh GUID in N format (32 hex
            // digits) makes that unlikely. The same string goes to both the encoder and the
            // Content-Type header, which must agree for the server to split the parts.
            var boundary = "----" + Guid.NewGuid().ToString("N");
            var requestData = DataFormEncoder.Instance.EncodeAsMultipart(formItems, boundary);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, this.UploadUrl, DataFormEncoder.Instance.GetContentTypeMultipart(boundary), requestData, token).ConfigureAwait(false);
            ResponseStatusChecker.Instance.CheckResponseStatus(responseData.ToUTF8String());
            // Returns true whenever the status check did not throw; no path returns false.
            return true;
        }

        public async Task<bool> Logout(IUserConfig config, PostFinanceLoginSession session, CancellationToken token)
        {
            var formData = new Dictionary<string, string>();
            formData.Add("p_sess_id", session.SessionId);

            await this.PostForm(config, this.LogoutUrl, formData, token).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Shared path of the url-encoded requests: the status is checked before the text is
        /// returned, so callers only parse answers that passed the check.
        /// </summary>
        private async Task<string> PostForm(IUserConfig config, string url, Dictionary<string, string> formData, CancellationToken token)
        {
            var requestData = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), requestData, token).ConfigureAwait(false);
            var responseText = responseData.ToUTF8String();
            ResponseStatusChecker.Instance.CheckResponseStatus(responseText);
            return responseText;
        }

        public static PostFinanceTransmitter Instance
        {
            get
            {
                if (PostFinanceTransmitter.instance == null)
                {
                    PostFinanceTransmitter.instance = new PostFinanceTransmitter();
                }

                return PostFinanceTransmitter.instance;
            }
        }

        private PostFinanceTransmitter()
        {
        }

        private static PostFinanceTransmitter instance;

        /// <summary>
        /// These fields read PostFinanceUrls.BaseUrl once, when the single instance is built, so a
        /// later change of the PostFinanceUrl setting does not reach this instance.
        /// </summary>
        private readonly string FileListUrl = PostFinanceUrls.BaseUrl + "onl_kdl_file.sw_file_list_get";
        private readonly string DownloadUrl = PostFinanceUrls.BaseUrl + "cgi/sw_file_dwld";
        private readonly string AckUrl = PostFinanceUrls.BaseUrl + "onl_kdl_file.sw_file_ack";
        private readonly string UploadUrl = PostFinanceUrls.BaseUrl + "cgi/upldsoftw_2";
        private readonly string LogoutUrl = PostFinanceUrls.BaseUrl + "onl_kdl_sess.sw_logout";
    }
}
