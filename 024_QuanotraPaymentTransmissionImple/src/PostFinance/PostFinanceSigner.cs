/*
 * Logs in to the ServerDestinations.PostFinance service in two steps, either with a passcode
 * challenge or with a mobile flow. Each step URL-encodes a form, posts it through RequestSubmitter
 * and decodes the reply as UTF-8. The reply then goes to ResponseStatusChecker, which throws
 * unless the header reports Ok, and values are pulled from the DATA element. The first step of
 * each flow posts to Login1Url and returns a temporary session id; the second step posts that id
 * to Login2Url and returns a PostFinanceLoginSession. Each second step casts its argument to the
 * concrete type made by the matching first step or JSON factory.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Quanotra.Payment.Base.Config;
    using Quanotra.Payment.Base.Extensions;

    using Quanotra.Payment.Transmission.Exceptions;
    using Quanotra.Payment.Transmission.Login;
    using  Quanotra.Payment.Transmission.Implementation.Login;

    using Quanotra.Payment.Transmission.Implementation.Communication;
    using  PostFinance = Quanotra.Payment.Transmission.PostFinance;

    internal class PostFinanceSigner : IPostFinanceSigner
    {
        public async Task<PostFinance.IPostFinanceLoginChallenge> LoginPhase1
        (
            IUserConfig config,
            ILoginCredentials credentials,
            CancellationToken token
        )
        {
            // The credentials must be a PostFinanceLoginCredentials; any other type leaves
            // loginData null, and the next line throws NullReferenceException.
            var loginData = credentials as PostFinanceLoginCredentials;

            // The finance number and the password are validated before any network call. The user
            // id is sent as given, even if it is empty.
            if (string.IsNullOrWhiteSpace(loginData.FinanceNumber))
            {
                throw new CredentialsException("Missing E-Finance number", CredentialsException.Errors.MissingEFinanceNumber);
            }

            if (string.IsNullOrWhiteSpace(loginData.Password))
            {
                throw new CredentialsException("Missing password", CredentialsException.Errors.MissingPassword);
            }

            var formData = new Dictionary<string, string>();
            formData.Add("p_etn_nr", loginData.FinanceNumber);
            formData.Add("p_userid", loginData.UserId);
            formData.Add("p_passw", loginData.Password);
            formData.Add("p_spr_cd", "2");
            formData.Add("p_ursprung", this.VendorId);
            formData.Add("p_ursprung_vers", this.Version);
            formData.Add("p_ss_vers_major", "7");
            formData.Add("p_ss_vers_minor", "20");
            // This is the only form field that differs from MobileLoginPhase1, which sends
            // MobileSignature here instead.
            formData.Add("p_log_ver", "PFID");

            var requestData = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, this.Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), requestData, token);
            var responseText = responseData.ToUTF8String();
            // The status check runs before extraction, so a blocked service, an expired session or
            // another reported error surfaces as its own exception rather than as missing data.
            ResponseStatusChecker.Instance.CheckResponseStatus(responseText);
            var challenge = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "CHALLENGE");
            var tempSessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_TEMP_ID");
            // Both values travel together, but LoginPhase2 reads only the temporary id, alongside
            // the passcode the caller supplies.
            return new PostFinanceLoginChallenge(challenge, tempSessionId);
        }

        public async Task<ILoginSession> LoginPhase2
        (
            IUserConfig config,
            PostFinance.IPostFinanceLoginChallenge loginChallenge,
            string passcode,
            CancellationToken token
        )
        {
            // Only a PostFinanceLoginChallenge built by LoginPhase1 or by the challenge factory
            // works here; any other implementation leaves the cast null and fails on the temporary
            // id.
            var postFinanceLoginChallenge = loginChallenge as PostFinanceLoginChallenge;

            var formData = new Dictionary<string, string>();
            formData.Add("p_passcode", passcode);
            formData.Add("p_sess_temp_id", postFinanceLoginChallenge.TemporarySessionId);

            var requestData = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, this.Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), requestData, token);
            var responseText = responseData.ToUTF8String();
            // A reply whose status is IncorrectPasscode makes the checker throw LoginException.
            ResponseStatusChecker.Instance.CheckResponseStatus(responseText);
            var sessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_ID");
            return new PostFinanceLoginSession(sessionId);
        }

        public async Task<PostFinance.IPostFinanceMobileSession> MobileLoginPhase1
        (
            IUserConfig config,
            ILoginCredentials credentials,
            CancellationToken token
        )
        {
            var loginData = credentials as PostFinanceLoginCredentials;

            if (string.IsNullOrWhiteSpace(loginData.FinanceNumber))
            {
                throw new CredentialsException("Missing E-Finance number", CredentialsException.Errors.MissingEFinanceNumber);
            }

            if (string.IsNullOrWhiteSpace(loginData.Password))
            {
                throw new CredentialsException("Missing password", CredentialsException.Errors.MissingPassword);
            }

            var formData = new Dictionary<string, string>();
            formData.Add("p_etn_nr", loginData.FinanceNumber);
            formData.Add("p_userid", loginData.UserId);
            formData.Add("p_passw", loginData.Password);
            formData.Add("p_spr_cd", "2");
            formData.Add("p_ursprung", this.VendorId);
            formData.Add("p_ursprung_vers", this.Version);
            formData.Add("p_ss_vers_major", "7");
            formData.Add("p_ss_vers_minor", "20");
            formData.Add("p_log_ver", "MobileSignature");

            var requestData = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, this.Login1Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), requestData, token);
            var responseText = responseData.ToUTF8String();
            // Unlike the challenge flow, only the temporary id is read; no CHALLENGE element is
            // extracted.
            ResponseStatusChecker.Instance.CheckResponseStatus(responseText);
            var tempSessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_TEMP_ID");
            return new PostFinanceMobileSession(tempSessionId);
        }

        public async Task<ILoginSession> MobileLoginPhase2
        (
            IUserConfig config,
            PostFinance.IPostFinanceMobileSession mobileSession,
            CancellationToken token
        )
        {
            // The session must come from MobileLoginPhase1 or from the mobile session factory; any
            // other implementation makes the cast null, and the next field access throws.
            var session = mobileSession as PostFinanceMobileSession;

            var formData = new Dictionary<string, string>();
            formData.Add("p_sess_temp_id", session.TempSessionId);

            var requestData = DataFormEncoder.Instance.EncodeAsUrl(formData);
            var responseData = await RequestSubmitter.Instance.PostAsync(config, this.Login2Url, DataFormEncoder.Instance.GetContentTypeUrlEncoded(), requestData, token);
            var responseText = responseData.ToUTF8String();
            ResponseStatusChecker.Instance.CheckResponseStatus(responseText);
            var sessionId = DataExtractor.Instance.ExtractTextElement(responseText, "DATA", "SESS_ID");

            // With an Ok status but no SESS_ID element, the method returns null, so callers must
            // treat null as no session established.
            if (sessionId != null)
            {
                return new PostFinanceLoginSession(sessionId);
            }

            return null;
        }

        /// <summary>
        /// VendorId and Version are sent as p_ursprung and p_ursprung_vers in both first-step
        /// forms.
        /// </summary>
        private readonly string VendorId = "VENDOR_ID";
        private readonly string Version = "1.0.0";
        private readonly string Login1Url = PostFinanceUrls.BaseUrl + "onl_kdl_sess.sw_login_a";
        private readonly string Login2Url = PostFinanceUrls.BaseUrl + "onl_kdl_sess.sw_login_b";
    }
}
