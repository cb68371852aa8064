/*
 * Builds an ISortingInfo from no arguments and inherits IJsonSerializable for that type.
 */
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Model.Payment;


namespace Quanotra.Payment.Model.Sorting.Factories
{
    public interface ISortingInfoFactory : IJsonSerializable<ISortingInfo>
    {
        ISortingInfo Create();
    }
}
