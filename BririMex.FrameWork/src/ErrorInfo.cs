/*
 * Holds an error record as four string attributes and converts it to and from XML text with
 * XmlSerializer. Deserialize reads the form that Serialize writes, and both build a new serializer
 * on each call.
 */
using System;
using System.Xml;

namespace BririMex.FrameWork
{
    public class ErrorInfo
    {
        /// <summary>
        /// Each field is written as an attribute of the root element rather than as a child
        /// element, so a field left null is omitted from the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string ID;
        [System.Xml.Serialization.XmlAttribute()]
        public string Product;
        [System.Xml.Serialization.XmlAttribute()]
        public string ErrorData;
        [System.Xml.Serialization.XmlAttribute()]
        public string Info;
        public ErrorInfo()
        {

        }
        public static ErrorInfo Deserialize(string xml)
        {
            ErrorInfo di = null;
            System.IO.StringReader stringReader = new System.IO.StringReader(xml);

            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ErrorInfo));
            // Malformed text or an unexpected root element makes XmlSerializer throw, and nothing
            // here catches it.
            di = xmlSerializer.Deserialize(stringReader) as ErrorInfo;

            return di;
        }
        public static String Serialize(ErrorInfo ei)
        {
            String xml = String.Empty;
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();

            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ErrorInfo));
            xmlSerializer.Serialize(stringWriter, ei);
            xml = stringWriter.ToString();

            return xml;
        }

    }
}
