/*
 * Contract for building an IStore from a user configuration.
 */
namespace Quanotra.Payment.Storage.Store
{
    using Base.Config;

    public interface IStoreFactory
    {
        IStore Create(IUserConfig config);
    }
}
