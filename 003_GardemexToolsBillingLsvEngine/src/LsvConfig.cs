/*
 * The LSV-specific values that LsvExtractor reads from a bill's XML, on top of the shared base
 * configuration. LsvRecordBuilder later lays them out as fixed-width records.
 */
using Gardemex.Tools.Billing.Shared.Xml;
using System;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public sealed class LsvConfig : BaseConfig
    {
        public string LsvSenderId { get; set; }

        public DateTime LsvCreationDate { get; set; }

        public string LsvMode { get; set; }

        public DateTime LsvProcessingDate { get; set; }

        public string LsvDebNum { get; set; }

        public string LsvCrNum { get; set; }

        public string LsvDebAccount { get; set; }

        public string LsvCrAccount { get; set; }

        public string LsvMessage { get; set; }
    }
}
