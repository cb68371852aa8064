/*
 * Reads an IFile's UTF-8 content as XML for an XmlSerializer, either deserializing it or only
 * testing whether the serializer accepts it.
 */
using Quanotra.Payment.Base.Extensions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Format;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Quanotra.Payment.Business.Implementation.Utils
{
    public static class XmlExtensions
    {
        public static T DeserializeXmlFile<T>(this XmlSerializer xmlSerializer, IFile file)
        {
            var reader = GenerateReader(file);
            return (T)xmlSerializer.Deserialize(reader);
        }

        public static bool CanDeserializeXmlFile<T>(this XmlSerializer xmlSerializer, IFile file)
        {
            try
            {
                var reader = GenerateReader(file);
                return xmlSerializer.CanDeserialize(reader); ;
            }
            catch (Exception)
            {
                // Any exception, such as malformed XML rejected by XDocument.Parse, counts as not
                // deserializable.
                return false;
            }
        }

        private static XmlReader GenerateReader(IFile file)
        {
            // XML Schema allows 24:00:00 as the end of a day, but DateTime cannot hold hour 24, so
            // such times are rewritten as 23:59:59 anywhere in the text before parsing.
            return XDocument.Parse(file.Content.ToUTF8String().Replace("T24:00:00", "T23:59:59")).CreateReader();
        }
    }
}
