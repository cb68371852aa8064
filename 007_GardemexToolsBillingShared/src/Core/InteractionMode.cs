/*
 * Four flags, all false by default, that tell Logger whether to use a temp log file (appending or
 * not), the console, or message boxes.
 */
namespace Gardemex.Tools.Billing.Shared.Core
{
    public class InteractionMode
    {
        public InteractionMode()
        {
            Graphical = false;
            Console = false;
            Global = false;
            Append = false;
        }

        public bool Graphical { get; set; }
        public bool Console { get; set; }
        public bool Global { get; set; }
        public bool Append { get; set; }
    }
}
