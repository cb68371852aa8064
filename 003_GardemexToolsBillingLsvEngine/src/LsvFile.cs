/*
 * An in-memory view of one LSV+ text file: a run of 588-character debit records followed by one
 * 43-character total record, with no separators. The constructor loads the file at once. Every
 * change edits the record list and rebuilds the total record from the record count and the running
 * amount. Nothing reaches disk until SaveFile or DeleteFile is called. The creation date, sender
 * and currency used in the total record come from the existing total record, or from the first
 * appended config when the file is new.
 */
using Gardemex.Tools.Billing.Shared.Core;
using System.Collections.Generic;
using System.Text;

namespace Gardemex.Tools.Billing.Lsv.Engine
{
    public class LsvFile
    {
        /// <summary>
        /// These lengths must equal what LsvRecordBuilder produces, since LoadFile cuts the content
        /// by them.
        /// </summary>
        private static int PartialRecordLength = 588;
        private static int TotalRecordLength = 43;

        private List<string> partialRecords;
        private string totalRecord;
        private System.DateTime creationDate;
        private string senderId;
        private string currency;

        public string FilePath { get; private set; }

        public LsvFile(string filePath)
        {
            this.FilePath = filePath;
            this.LoadFile();
        }

        public void SaveFile()
        {
            // Records are concatenated without line breaks, with the total record last.
            string debitRecords = string.Join("", this.partialRecords.ToArray());
            FileManager.Write(this.FilePath, debitRecords + this.totalRecord, null);
        }

        public void DeleteFile() => FileManager.Delete(this.FilePath);

        public void AppendRecord(LsvConfig config)
        {
            this.SetBasicConfig(config);
            // For a new file the total record is "", which reads as an amount of 0.
            decimal currentTotal = LsvRecordBuilder.ExtractAmountFromTotalRecord(this.totalRecord);
            // The sequence number is the record's 1-based position, so a third record gets
            // 0000003.
            this.partialRecords.Add(LsvRecordBuilder.BuildPartialRecord(config, this.partialRecords.Count + 1));
            // The total record's sequence is the count plus one, so three debit records give a
            // total sequence of 0000004.
            this.SetTotalRecord(currentTotal + config.TotalAmount);
        }

        public void UpdateRecord(int index, LsvConfig config)
        {
            decimal replacedAmount = LsvRecordBuilder.ExtractAmountFromPartialRecord(this.partialRecords[index]);
            // The total shifts by the difference. For example, a total of 300.00 with an old
            // amount of 100.00 and a new amount of 150.00 becomes 350.00.
            decimal amount = LsvRecordBuilder.ExtractAmountFromTotalRecord(this.totalRecord) - replacedAmount + config.TotalAmount;
            this.partialRecords[index] = LsvRecordBuilder.BuildPartialRecord(config, index + 1);
            this.SetTotalRecord(amount);
        }

        /// <summary>
        /// The total is reduced by the removed amount, and each later record's sequence is
        /// renumbered down by one. The method returns true when no debit records remain.
        /// </summary>
        public bool RemoveRecord(int index)
        {
            decimal removedAmount = LsvRecordBuilder.ExtractAmountFromPartialRecord(this.partialRecords[index]);
            decimal amount = LsvRecordBuilder.ExtractAmountFromTotalRecord(this.totalRecord) - removedAmount;
            this.partialRecords.RemoveAt(index);
            for (int i = index; i < this.partialRecords.Count; ++i)
                this.partialRecords[i] = LsvRecordBuilder.DecreaseTransactionNumberFromPartialRecord(this.partialRecords[i]);
            this.SetTotalRecord(amount);
            return this.partialRecords.Count == 0;
        }

        private void SetTotalRecord(decimal amount) => this.totalRecord = LsvRecordBuilder.BuildTotalRecord(this.partialRecords.Count + 1, this.creationDate, this.senderId, this.currency, amount);

        private void SetBasicConfig(LsvConfig config)
        {
            // The values of a loaded or already-used file are kept; only the first append to a new
            // file sets them. A loaded file has non-null values here, because the extract methods
            // return "" rather than null.
            if (this.senderId != null && this.currency != null)
                return;
            this.creationDate = config.LsvCreationDate;
            this.senderId = config.LsvSenderId;
            this.currency = config.Currency;
        }

        private void ExtractBasicConfigFromTotalRecord()
        {
            this.creationDate = LsvRecordBuilder.ExtractCreationDateFromTotalRecord(this.totalRecord);
            this.senderId = LsvRecordBuilder.ExtractSenderIdFromTotalRecord(this.totalRecord);
            this.currency = LsvRecordBuilder.ExtractCurrencyFromTotalRecord(this.totalRecord);
        }

        private void LoadFile()
        {
            this.partialRecords = new List<string>();
            string content = FileManager.Read(this.FilePath, null);
            if (string.IsNullOrEmpty(content))
            {
                this.totalRecord = "";
            }
            else
            {
                // Integer division counts the whole debit records. For example, 2×588+43 = 1219
                // characters gives 2 records, with the total record read at offset 1176.
                int recordCount = content.Length / LsvFile.PartialRecordLength;
                for (int index = 0; index < recordCount; ++index)
                    this.partialRecords.Add(content.Substring(index * LsvFile.PartialRecordLength, LsvFile.PartialRecordLength));
                this.totalRecord = content.Substring(recordCount * LsvFile.PartialRecordLength, LsvFile.TotalRecordLength);
                this.ExtractBasicConfigFromTotalRecord();
            }
        }
    }
}
