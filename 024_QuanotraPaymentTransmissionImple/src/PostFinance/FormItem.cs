/*
 * Immutable name and data pair for a form field, with an optional file name that stays null unless
 * the caller passes one.
 */
namespace Quanotra.Payment.Transmission.Implementation.PostFinance
{
    internal class FormItem
    {
        public FormItem(string name, string data, string filename = null)
        {
            this.Name = name;
            this.Filename = filename;
            this.Data = data;
        }

        public string Name { get; }
        public string Filename { get; }
        public string Data { get; }
    }
}
