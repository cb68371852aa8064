/*
 * Maps template keywords to replacement text for InvoiceProducer, which reads Template as the
 * resource name and calls Resolve for each token. A subclass supplies the template name and can
 * override ApplyPostProcessing and IsRawXml. Values become text when added, so a later change to
 * DefaultDateFormat leaves existing entries as they are.
 */
using System;
using System.Collections.Generic;

namespace Gardemex.Tools.Billing.Shared.Xml
{
    public abstract class InvoiceResolver
    {
        protected readonly string template;

        protected readonly Dictionary<string, string> Dict;

        public InvoiceResolver(string template)
        {
            Dict = new Dictionary<string, string>();
            DefaultDateFormat = "yyyyMMdd";           
            this.template = template;
        }

        public virtual string ApplyPostProcessing(string input)
        {
            return input;
        }

        /// <summary>
        /// Keywords whose values are ready-made XML fragments, inserted without escaping.
        /// </summary>
        public virtual bool IsRawXml(string keyword)
        {
            return false;
        }

        public string Resolve(string keyword)
        {
            string value;

            if (Dict.TryGetValue(keyword, out value))
            {
                return value;
            }

            throw new ArgumentException(string.Format("{0} cannot be resolved", keyword));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a keyword already present, so use Change to
        /// replace a value; null is stored as empty text.
        /// </summary>
        public void Add(string keyword, string value)
        {
            Dict.Add(keyword, value ?? "");
        }

        public void Add(string keyword, DateTime dateTime)
        {
            Add(keyword, dateTime.ToString(DefaultDateFormat));
        }

        /// <summary>
        /// The 0.00 format follows the current culture, and commas then become dots, so 12.5 is
        /// stored as 12.50 whichever separator the culture uses.
        /// </summary>
        public void Add(string keyword, decimal amount)
        {
            Add(keyword, amount.ToString("0.00").Replace(",", "."));
        }

        public void Add(string keyword, byte[] attachment)
        {
            if (attachment == null || attachment.Length == 0)
            {
                Add(keyword, "");
                return;
            }

            Add(keyword, Convert.ToBase64String(attachment));
        }

        /// <summary>
        /// Removing first lets Change work whether or not the keyword exists.
        /// </summary>
        public void Change(string keyword, string value)
        {
            Dict.Remove(keyword);
            Add(keyword, value);
        }

        public void Change(string keyword, DateTime dateTime)
        {
            Dict.Remove(keyword);
            Add(keyword, dateTime);
        }

        public void Change(string keyword, decimal amount)
        {
            Dict.Remove(keyword);
            Add(keyword, amount);
        }

        public void Change(string keyword, byte[] attachment)
        {
            Dict.Remove(keyword);
            Add(keyword, attachment);
        }

        public void Remove(string keyword)
        {
            Dict.Remove(keyword);
        }

        public string DefaultDateFormat { get; set; }

        public string Template { get { return template; } }
    }
}
