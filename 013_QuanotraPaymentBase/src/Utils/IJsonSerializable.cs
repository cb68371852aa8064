/*
 * Generic contract for converting values of T to and from JSON strings.
 */
namespace Quanotra.Payment.Base.Utils
{
    public interface IJsonSerializable<T>
    {
        T CreateFromJson(string json);

        string ExportToJson(T element);
    }
}
