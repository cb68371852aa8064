/*
 * Holds an element as an immutable pair of identification and content strings, set once by the
 * constructor and exposed through IElement.
 */
using Quanotra.Payment.Storage.Store;

namespace Quanotra.Payment.Storage.Implementation.Store
{
    internal class Element : IElement
    {
        /// <summary>
        /// Both values are stored as given, with no checks.
        /// </summary>
        public Element(string identification, string content)
        {
            Identification = identification;
            Content = content;
        }

        public string Identification { get; }

        public string Content { get; }
    }
}
