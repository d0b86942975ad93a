/*
 * Layers of XML serialization for business objects. ObjectXMLSerializer converts a T to and from
 * XML text with XmlSerializer, turning read errors into null. BaseSerilaizbleObject adds virtual
 * Serialize and Deserialize plus file reading and writing. BaseSecureObject overrides those two to
 * nest the XML inside a SecureMessage, so the file methods pick up that form through virtual
 * dispatch. BaseDBObject instead surrounds incoming text with a fixed header and footer before
 * reading, and derived types pass themselves as T so ToString and ToXmlDocument can serialize
 * this.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using GT = BririMex.FrameWork.ExceptionManagement;

namespace BririMex.FrameWork
{
    /// <summary>
    /// This class will serialize the object to an XMLstring or desrialize the object
    /// </summary>
    /// 
    [Serializable()]
    public class ObjectXMLSerializer<T> where T : class
    {
        public string ToXMLString(T obj)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                xmlSerializer.Serialize(stringWriter, obj);
                return stringWriter.ToString();
            }
        }

        public T FromXMLString(string str)
        {
            T obj = default(T);

            // Any failure, including malformed XML or a root element of another type, is swallowed
            // and gives null, so callers cannot tell an error from an empty result.
            try
            {
                using (StringReader stringReader = new StringReader(str))
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    obj = xmlSerializer.Deserialize(stringReader) as T;
                }
            }
            catch (Exception )
            {
            }
            return obj;
        }
        public override string ToString()
        {
            // this as T is null unless the runtime object is a T, as when a class passes itself as
            // T; otherwise null is handed to ToXMLString.
            return this.ToXMLString(this as T);
        }
        public virtual System.Xml.XmlDocument ToXmlDocument()
        {
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            // The document is parsed from the text ToXMLString produced, and LoadXml throws if
            // that text is not well-formed.
            xmldoc.LoadXml(ToXMLString(this as T));
            return xmldoc;

        }
        public virtual System.Xml.XmlDocument ToXmlDocument(T obj)
        {
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.LoadXml(ToXMLString(obj));
            return xmldoc;
        }


    }

    //These methods will help you serialize the Business objects to XML Strings and files

    [Serializable()]
    public class BaseSerilaizbleObject<T> : ObjectXMLSerializer<T> where T : class
    {
        public BaseSerilaizbleObject():base()
        {
        }
        /// <summary>
        /// Virtual so BaseSecureObject can wrap the text; FileSerialize and FileDeserialize call
        /// through here and get that override.
        /// </summary>
        public virtual string Serialize(T data)
        {
            return ToXMLString(data);
        }
        public virtual T Deserialize(String xml)
        {
            return FromXMLString(xml);
        }
        public virtual T FileDeserialize(string path)
        {
            T obj = default(T);
            String content = String.Empty;

            try
            {
                // A missing file or an empty file returns null rather than throwing.
                if (System.IO.File.Exists(path))
                {
                    StreamReader stream = new StreamReader(path);
                    content = stream.ReadToEnd();
                    stream.Close();

                    if (content != null && content != string.Empty)
                    {
                        obj = Deserialize(content);
                    }
                }

            }
            catch (SerializationException ex)
            {
                // Only SerializationException is rewrapped with the path and content; IO errors
                // pass through unchanged, and XML errors from FromXMLString already became null.
                throw new GT.GTException(GT.ESeverity.Sever, String.Format("FileDeserialize faild for :{0} , {1}", path, content), ex);
            }

            return obj;
        }
        public virtual void FileSerialize(string path, T obj)
        {
            try
            {
                string xml = this.Serialize(obj);
                // The old file is removed first; the writer then creates it afresh, and WriteLine
                // adds a trailing newline after the XML.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }
                StreamWriter stream = new StreamWriter(path);
                stream.WriteLine(xml);
                stream.Flush();
                stream.Close();

            }
            catch (SerializationException ex)
            {
                throw new GT.GTException(GT.ESeverity.Sever, "FileSerialize Failed ", ex);
            }
        }
    }

    /// <summary>
    /// This class will encrype the xml string and provide a way to handel secure strings
    /// </summary>
    /// 
    [Serializable]
    public class BaseSecureObject<T> : BaseSerilaizbleObject<T> where T : class
    {
        public BaseSecureObject() : base()
        {

        }
        public override string Serialize(T data)
        {

            BririMex.FrameWork.Cryptography.SecureMessage sm = new BririMex.FrameWork.Cryptography.SecureMessage();
            // The plain XML from the base class becomes the Data of a SecureMessage, and that
            // message's own serialized form is returned; Deserialize undoes these steps in reverse
            // order.
            sm.Data = base.Serialize(data);
            return (BririMex.FrameWork.Cryptography.SecureMessage.Serialize(sm));
        }
        public override T Deserialize(string str)
        {
            BririMex.FrameWork.Cryptography.SecureMessage sm;
            sm = BririMex.FrameWork.Cryptography.SecureMessage.Deserialize(str);
            // A null SecureMessage gives null rather than passing missing data to the base reader.
            return sm == null ? null : base.Deserialize(sm.Data);
        }
    }
    
    /// <summary>
    /// This is a base class. The purpose of this base class is to handle the data by adding a header and footer to the document
    /// which is being read in before it is deserialized
    /// </summary>
    [Serializable()]
    public class BaseDBObject<T> : ObjectXMLSerializer<T> where T : class
    {
        /// <summary>
        /// Stored once at construction; FixXML places them around each string passed to
        /// Deserialize.
        /// </summary>
        private string header = string.Empty;
        private string footer = string.Empty;

        public BaseDBObject(string hdr, string ftr) : base()
        {
           
            header = hdr;
            footer = ftr;
        }
        
        /// <summary>
        /// The output carries no header or footer; those are added only when reading.
        /// </summary>
        public String Serialize(T data)
        {
            return ToXMLString(data);
        }
        public T Deserialize(String xml)
        {
            // With header "<Rows>", footer "</Rows>" and xml "<Row/><Row/>", the parsed text is
            // "<Rows><Row/><Row/></Rows>". A fragment with several top-level elements thus reads
            // as one document.
            return this.FromXMLString(HelperMethods.FixXML(header, xml, footer));
        }
    }

}
