/*
 * Base for the engines: it holds the store it is given and leaves disposal to each subclass.
 */
using Quanotra.Payment.Storage.Store;
namespace Quanotra.Payment.Engine
{
    internal abstract class Engine : IEngine
    {
        protected readonly IStore Store;

        public abstract void Dispose();

        public Engine(IStore store)
        {
            this.Store = store;
        }
    }
}
