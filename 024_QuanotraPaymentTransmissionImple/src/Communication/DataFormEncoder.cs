namespace Quanotra.Payment.Transmission.Implementation.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Quanotra.Payment.Transmission.Implementation.PostFinance;

    /// <summary>
    /// Encodes form fields as the bodies of the form POSTs that RequestSubmitter sends.
    /// </summary>
    internal class DataFormEncoder
    {
        /// <summary>
        /// Encodes the fields as name=value pairs joined by '&amp;', UTF-8 and escaped; a null
        /// value is sent empty.
        /// </summary>
        public byte[] EncodeAsUrl(Dictionary<string, string> formData)
        {
            var pairs = formData.Select(item => Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value ?? ""));
            return Encoding.UTF8.GetBytes(string.Join("&", pairs));
        }

        public string GetContentTypeUrlEncoded()
        {
            return "application/x-www-form-urlencoded";
        }

        /// <summary>
        /// Encodes the fields as multipart/form-data parts; an item with a file name becomes a file
        /// part.
        /// </summary>
        public byte[] EncodeAsMultipart(IEnumerable<FormItem> formItems, string boundary)
        {
            var builder = new StringBuilder();

            foreach (var item in formItems)
            {
                builder.Append("--").Append(boundary).Append("\r\n");
                builder.Append("Content-Disposition: form-data; name=\"").Append(item.Name).Append("\"");

                if (item.Filename != null)
                {
                    builder.Append("; filename=\"").Append(item.Filename).Append("\"\r\n");
                    builder.Append("Content-Type: application/octet-stream");
                }

                builder.Append("\r\n\r\n").Append(item.Data ?? "").Append("\r\n");
            }

            builder.Append("--").Append(boundary).Append("--\r\n");
            return Encoding.UTF8.GetBytes(builder.ToString());
        }

        public string GetContentTypeMultipart(string boundary)
        {
            return "multipart/form-data; boundary=" + boundary;
        }

        public static DataFormEncoder Instance
        {
            get
            {
                if (DataFormEncoder.instance == null)
                {
                    DataFormEncoder.instance = new DataFormEncoder();
                }

                return DataFormEncoder.instance;
            }
        }

        private DataFormEncoder()
        {
        }

        private static DataFormEncoder instance;
    }
}
