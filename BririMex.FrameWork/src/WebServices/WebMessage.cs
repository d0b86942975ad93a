/*
 * Holds a message for the product licence server as a content kind and a string of data, and turns
 * it to and from XML through one static ObjectXMLSerializer that every Serialize and Deserialize
 * call shares. A new message starts as the Message kind with empty data, so only fields a caller
 * sets differ from that.
 */
using System;
using System.Xml.Serialization;

namespace BririMex.FrameWork.WebServices
{
    /// <summary>
    /// A message exchanged with the product licence server: what it contains and its data.
    /// </summary>
    [XmlRoot(Namespace = "http://www.BririMex.example/WebMessage.xsd")]
    public class WebMessage
    {
        public enum EMessageContents
        {
            TrialRequest,
            ActivationRequest,
            ProductLicense,
            Message
        }

        private static readonly ObjectXMLSerializer<WebMessage> serializer = new ObjectXMLSerializer<WebMessage>();
        private EMessageContents contType = EMessageContents.Message;
        private string data = string.Empty;

        public EMessageContents ContType
        {
            get { return contType; }
            set { contType = value; }
        }

        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        public static string Serialize(WebMessage wm)
        {
            return serializer.ToXMLString(wm);
        }

        public static WebMessage Deserialize(string xml)
        {
            return serializer.FromXMLString(xml);
        }
    }
}
