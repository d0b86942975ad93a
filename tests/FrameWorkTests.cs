/*
 * Tests the FrameWork XML serializers, the error record and the exception publishers. Row and Rows
 * are sample types: Rows writes each array element as a Row element directly under its root, with
 * no wrapping element, which is the shape the BaseDBObject test builds from a header, a body of
 * rows and a footer. Each publisher test installs its own publisher through the static
 * ExceptionManager.SetPublisher before publishing, and the text publisher's file and level come
 * from the static GTTextPublisher.Setup. xUnit runs the tests of one class one after another, so
 * these settings don't overlap.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using BririMex.FrameWork;
using BririMex.FrameWork.ExceptionManagement;
using Xunit;

namespace BririMex.Tests
{
    public class Row
    {
        public string Name;
    }

    public class Rows
    {
        [System.Xml.Serialization.XmlElement("Row")]
        public Row[] Items;
    }

    public class FrameWorkTests
    {
        [Fact]
        public void ObjectXMLSerializerRoundTripsStringsAndDocuments()
        {
            ObjectXMLSerializer<Row> serializer = new ObjectXMLSerializer<Row>();
            string xml = serializer.ToXMLString(new Row { Name = "first" });
            Assert.Equal("first", serializer.FromXMLString(xml).Name);
            XmlDocument doc = serializer.ToXmlDocument(new Row { Name = "second" });
            Assert.Equal("second", doc.DocumentElement["Name"].InnerText);
            // A root element other than Row, and null input, both give null rather than throwing.
            Assert.Null(serializer.FromXMLString("<Other/>"));
            Assert.Null(serializer.FromXMLString(null));
        }

        [Fact]
        public void BaseSerilaizbleObjectWritesAndReadsFiles()
        {
            BaseSerilaizbleObject<Row> serializer = new BaseSerilaizbleObject<Row>();
            string path = Path.GetTempFileName();
            serializer.FileSerialize(path, new Row { Name = "in a file" });
            Assert.Equal("in a file", serializer.FileDeserialize(path).Name);
            File.Delete(path);
            // Once the file is deleted, FileDeserialize gives null.
            Assert.Null(serializer.FileDeserialize(path));
        }

        [Fact]
        public void BaseSecureObjectKeepsItsFormEncrypted()
        {
            GTBaseApplication app = new GTBaseApplication();
            app.ApplicationName = "Hidden Product";
            // GTBaseApplication's serialized form doesn't show the name in plain text, and plain
            // XML from ObjectXMLSerializer is refused by its Deserialize, which gives null.
            string secure = app.Serialize(app);
            Assert.DoesNotContain("Hidden Product", secure);
            Assert.Equal("Hidden Product", app.Deserialize(secure).ApplicationName);
            Assert.Null(app.Deserialize(new ObjectXMLSerializer<GTBaseApplication>().ToXMLString(app)));
        }

        [Fact]
        public void BaseDBObjectAddsHeaderAndFooterOnDeserialize()
        {
            // The header and footer wrap the bare Row elements before deserializing, so the input
            // needs no Rows root of its own.
            BaseDBObject<Rows> serializer = new BaseDBObject<Rows>("<Rows>", "</Rows>");
            Rows rows = serializer.Deserialize("<Row><Name>a</Name></Row><Row><Name>b</Name></Row>");
            Assert.Equal(new[] { "a", "b" }, rows.Items.Select(r => r.Name));
            // Line breaks and spaces are stripped first, so formatting can't hide a Rows root
            // followed straight by a Row element.
            Assert.DoesNotContain("<Rows><Row>", serializer.Serialize(rows).Replace("\r", "").Replace("\n", "").Replace(" ", ""));
            // FixXML joins header, body and footer in that order.
            Assert.Equal("<a>b</a>", HelperMethods.FixXML("<a>", "b", "</a>"));
        }

        [Fact]
        public void ErrorInfoWritesItsFieldsAsAttributes()
        {
            ErrorInfo info = new ErrorInfo { ID = "7", Product = "P", ErrorData = "data" };
            XmlDocument doc = new XmlDocument();
            // Fields that are set come out as attributes of the root element, and an unset one
            // such as Info gets no attribute at all.
            doc.LoadXml(ErrorInfo.Serialize(info));
            Assert.Equal("7", doc.DocumentElement.GetAttribute("ID"));
            Assert.Equal("data", doc.DocumentElement.GetAttribute("ErrorData"));
            Assert.False(doc.DocumentElement.HasAttribute("Info"));
            Assert.Equal("P", ErrorInfo.Deserialize(doc.OuterXml).Product);
        }

        [Fact]
        public void GTTextPublisherWritesWhatIsAsSevereAsItsLevel()
        {
            string log = Path.GetTempFileName();
            // With the level at Warning, the Sever exception is written together with its extra
            // info as a "Module: tests" line, while the Diag one is dropped.
            GTTextPublisher.Setup(log, ESeverity.Warning);
            ExceptionManager.SetPublisher(new GTTextPublisher());
            NameValueCollection info = new NameValueCollection();
            info.Add("Module", "tests");
            ExceptionManager.Publish(new GTException(ESeverity.Sever, "disk is full", null), info);
            ExceptionManager.Publish(new GTException(ESeverity.Diag, "just a detail", null));
            string text = File.ReadAllText(log);
            Assert.Contains("Exception Severity: Sever", text);
            Assert.Contains("disk is full", text);
            Assert.Contains("Module: tests", text);
            Assert.DoesNotContain("just a detail", text);
            File.Delete(log);
        }

        [Fact]
        public void DefaultPublisherWritesToTheEventLog()
        {
            // A fresh GUID in the message lets the test find its own entry among older ones in the
            // Application log.
            string marker = "event " + Guid.NewGuid();
            ExceptionManager.SetPublisher(new DefaultPublisher("Application", "BririMexTests"));
            ExceptionManager.Publish(new GTException(ESeverity.Warning, marker, null));
            using (EventLog log = new EventLog("Application"))
            {
                EventLogEntry entry = log.Entries.Cast<EventLogEntry>().Last(e => e.Message.Contains(marker));
                Assert.Equal("BririMexTests", entry.Source);
                Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
            }
        }

        [Fact]
        public void ThePublishersOwnFailureGoesToTheTraceBuffer()
        {
            // The path lies in a folder that doesn't exist, so writing fails, and the failure,
            // naming the path, ends up in the HelperMethods trace buffer.
            GTTextPublisher.Setup("/no/such/folder/trace.log", ESeverity.Diag);
            ExceptionManager.SetPublisher(new GTTextPublisher());
            ExceptionManager.Publish(new GTException(ESeverity.Sever, "lost", null));
            Assert.Contains("/no/such/folder/trace.log", HelperMethods.GetTrace());
            HelperMethods.Trace("a traced line");
            // Trace ends each line it adds with Environment.NewLine.
            Assert.Contains("a traced line" + Environment.NewLine, HelperMethods.GetTrace());
        }
    }
}
