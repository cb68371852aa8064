/*
 * Turns a JSON object into the concrete command it describes, chosen by its "Type" field; only
 * reading is supported, and writing is left to the serializer's default.
 */
using System;
using System.Globalization;
using Quanotra.Payment.Api.Commands;
using Quanotra.Payment.Base.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quanotra.Payment.Api.Implementation.Commands
{
  sealed class CommandConverter : JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      // Only the interface itself matches, so the concrete type passed to ToObject below is not
      // routed back into this converter.
      return objectType == typeof(ICommand);
    }

    public override object ReadJson(
      JsonReader reader,
      Type objectType,
      object existingValue,
      JsonSerializer serializer)
    {
      JObject json = JObject.Load(reader);

      var commandType = ((string)json["Type"]).ToEnum<CommandTypes>();

      // A "Type" of Logout resolves "<namespace of Command>.LogoutCommand"; without an assembly
      // name, Type.GetType searches only the calling assembly and mscorlib.
      var type = Type.GetType(
        string.Format(
          CultureInfo.InvariantCulture,
          "{0}.{1}Command",
          typeof(Command).Namespace,
          commandType.ToString()));

      return json.ToObject(type, serializer);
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
