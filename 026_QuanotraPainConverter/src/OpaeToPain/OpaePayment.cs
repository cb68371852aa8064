/*
 * Reads an OPAE file and turns each of its payment lines into a record-specific OpaePayment
 * subclass, which then builds a pain Payment. ReadOpaePayments streams 700-character Latin-1
 * lines, and GetOpaePayment reads each line's header to pick the record type and construct the
 * matching part and payment. Header and footer lines are filtered out. The base class keeps the
 * parsed header and the salary flag, and gives subclasses the end-to-end id, execution date and
 * payment purpose.
 */
namespace Quanotra.Pain.Converter.OpaeToPain
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Quanotra.Common.Support.Extensions;
    using Quanotra.Pain.Generator.CreditTransfer;
    using Quanotra.Pain.Generator.Tools;
    using Builder = Quanotra.Pain.Converter.Tools.Builder;

    internal abstract class OpaePayment
    {
        private readonly OpaeHeaderPart header;
        private readonly bool isGardemexSalary;

        public abstract Payment GetPayment();

        protected OpaePayment(OpaeHeaderPart header, bool isGardemexSalary)
        {
            header.ThrowIfNull("header");
            this.header = header;
            this.isGardemexSalary = isGardemexSalary;
        }

        protected OpaeHeaderPart Header
        {
            get
            {
                return this.header;
            }
        }

        protected SwiftString1To35 GetEndToEndIdentification()
        {
            // Produces a fresh 32-digit hex GUID on every call, so calling GetPayment twice for
            // the same record yields two different ids.
            var endToEndId = Guid.NewGuid().ToString("N");
            var id = Builder.GetEndToEndIdentification(endToEndId);
            return id;
        }

        protected Date GetRequestedExecutionDate()
        {
            var requestedExecutionDate = this.Header.RequestedExecutionDate;
            var date = Builder.GetRequestedExecutionDate(requestedExecutionDate);
            return date;
        }

        /// <summary>
        /// When the salary flag is set the purpose is SALA; otherwise no purpose is set.
        /// </summary>
        protected PaymentPurpose? GetPaymentPurpose()
        {
            if (this.isGardemexSalary)
            {
                return PaymentPurpose.SALA;
            }

            return null;
        }

        /// <summary>
        /// The argument is checked at once, but the file is opened only when the result is
        /// enumerated, so format and parse errors surface during that enumeration rather than here.
        /// </summary>
        public static IEnumerable<OpaePayment> ReadOpaePayments(FileInfo file, bool isGardemexSalary)
        {
            file.ThrowIfNull("file");

            return GetStrings(file)
                .Select(data => new { data, payment = GetOpaePayment(data, isGardemexSalary) })
                .Where(d => d.payment != null)
                .Select(d => d.payment);
        }

        private static OpaePayment GetOpaePayment(string data, bool isGardemexSalary)
        {
            var header = new OpaeHeaderPart(data);
            var transactionType = header.TransactionType;
            // Types 22, 27, 28 and 37 produce payments. Header and footer give null, which the
            // Where filter drops, and the other types throw, stopping the whole enumeration at
            // that line.
            switch (transactionType)
            {
                case OpaeTransactionType.Header:
                case OpaeTransactionType.Footer:
                    return null;
                case OpaeTransactionType.Opae22:
                    return GetOpae22Payment(data,  header, isGardemexSalary);
                case OpaeTransactionType.Opae27:
                    return GetOpae27Payment(data, header, isGardemexSalary);
                case OpaeTransactionType.Opae28:
                    return GetOpae28Payment(data,  header, isGardemexSalary);
                case OpaeTransactionType.Opae37:
                    return GetOpae37Payment(data,  header, isGardemexSalary);
                case OpaeTransactionType.Opae24:
                case OpaeTransactionType.Opae32:
                case OpaeTransactionType.Opae34:
                case OpaeTransactionType.Opae38:
                    throw new NotImplementedException();
                default:
                    throw new NotImplementedException();
            }
        }

        private static IEnumerable<string> GetStrings(FileInfo file)
        {
            var path = file.FullName;
            // Code page 28591 is ISO-8859-1. Each line read must be exactly 700 characters, or a
            // FormatException stops the reading.
            var latin1 = Encoding.GetEncoding(28591); // Latin1
            using (var reader = new StreamReader(path, latin1))
            {
                var line = reader.ReadLine();
                while (line != null)
                {
                    if (line.Length != 700)
                    {
                        throw new FormatException("Invalid line length");
                    }

                    yield return line;
                    line = reader.ReadLine();
                }
            }
        }

        /// <summary>
        /// Each factory parses the same line a second time through the record-specific part, so one
        /// line backs both the header fields and the payment fields.
        /// </summary>
        private static Opae22Payment GetOpae22Payment(string data, OpaeHeaderPart header, bool isGardemexSalary)
        {
            var opae22Part = new Opae22Part(data);
            return new Opae22Payment(header, opae22Part, isGardemexSalary);
        }

        private static Opae27Payment GetOpae27Payment(string data, OpaeHeaderPart header, bool isGardemexSalary)
        {
            var opae27Part = new Opae27Part(data);
            return new Opae27Payment(header, opae27Part, isGardemexSalary);
        }

        private static Opae28Payment GetOpae28Payment(string data, OpaeHeaderPart header, bool isGardemexSalary)
        {
            var opae28Part = new Opae28Part(data);
            return new Opae28Payment(header, opae28Part, isGardemexSalary);
        }

        private static Opae37Payment GetOpae37Payment(string data, OpaeHeaderPart header, bool isGardemexSalary)
        {
            var opae37Part = new Opae37Part(data);
            return new Opae37Payment(header, opae37Part, isGardemexSalary);
        }
    }
}
