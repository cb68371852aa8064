/*
 * Reads a TElement from JSON by handing the object's text to a factory resolved as TFactory, which
 * must also implement IJsonSerializable of TElement; writing is not supported.
 */
using System;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Api.Responses;
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Resources;
using Quanotra.Payment.Base.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  sealed class FactoryElementConverter<TFactory, TElement> : JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(TElement);
    }

    public override object ReadJson(
      JsonReader reader,
      Type objectType,
      object existingValue,
      JsonSerializer serializer)
    {
      JObject json = JObject.Load(reader);

      var factory = InterfaceProvider.Provide<TFactory>();

      // The JSON is loaded and turned back into a string so the factory parses it itself; if the
      // provided factory lacks the interface, the cast throws InvalidCastException.
      return ((IJsonSerializable<TElement>)factory).CreateFromJson(json.ToString());
    }

    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }

    public override void WriteJson(
      JsonWriter writer,
      object value,
      JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }
  }
}
