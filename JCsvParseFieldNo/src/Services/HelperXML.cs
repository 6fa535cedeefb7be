/*
 * Serializes any object to an XML string with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace JCsvParseFieldNo.Services
{
    public static class HelperXML
    { 
        public static string GetXMLFromList(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                 // The serializer is built from the runtime type rather than object, so it sees
                 // the concrete members, and that type needs a public parameterless constructor.
                 XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType());
                xmlSerializer.Serialize(writer, obj);
                return writer.ToString(); // XML document
            }
        } 
    }
}
