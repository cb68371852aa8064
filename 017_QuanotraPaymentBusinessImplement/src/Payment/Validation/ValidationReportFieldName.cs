/*
 * Dotted path of field names for validation messages. Add returns a new instance with one more
 * level and does not change the one it is called on, so sibling checks can extend the same parent.
 * "Payment", then "Debtor", then "Name" renders as "Payment.Debtor.Name".
 */
using System.Linq;
using System.Collections.Generic;

namespace Quanotra.Payment.Business.Implementation.Payment.Validation
{
    internal class ValidationReportFieldName
    {
        private readonly IEnumerable<string> Levels;

        public ValidationReportFieldName() : this(new List<string>()) { }
        public ValidationReportFieldName(string level) : this(new List<string>() { level }) { }
        public ValidationReportFieldName(IEnumerable<string> levels)
        {
            this.Levels = levels;
        }

        public ValidationReportFieldName Add(string level)
        {
            return new ValidationReportFieldName(
                levels: this.Levels.Concat(new List<string>() { level }).ToList());
        }

        public override string ToString()
        {
            return string.Join(".", this.Levels);
        }

        public static readonly ValidationReportFieldName Empty = new ValidationReportFieldName();
    }
}
