/*
 * Tests XmlHelper's two ways of working. Static calls open a file for a single read or write,
 * while an instance loads a file once and is then queried, edited and saved back to the same path.
 * The constructor gives each test a new temporary folder, which Dispose deletes with its contents.
 * Paths are XPath, relative to the root element unless they start with a slash, and missing nodes
 * and attributes read as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Elvidor.Util;
using Xunit;

namespace Elvidor.Util.Tests
{
    public class XmlHelperTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ElvidorUtilXml" + Guid.NewGuid().ToString("N"));

        public XmlHelperTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteFile(string name, string xml)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Two server elements in a fixed order, so first-match reads and indexed paths can be told
        /// apart.
        /// </summary>
        private const string Servers =
            "<config><server port=\"80\"><host>one</host></server><server port=\"81\"><host>two</host></server></config>";

        [Fact]
        public void StaticReadsTakeTheFirstMatchInTheFile()
        {
            string path = WriteFile("servers.xml", Servers);
            // Both static reads return the first server's data.
            Assert.Equal("one", XmlHelper.GetValue(path, "server/host"));
            Assert.Equal("80", XmlHelper.GetAttributeValue(path, "server", "port"));
        }

        [Fact]
        public void ObjectListsRoundTripThroughAFile()
        {
            string path = Path.Combine(_dir, "startups.xml");
            var startups = new List<StartupInfo>
            {
                new StartupInfo { StartupDate = new DateTime(2026, 1, 2, 3, 4, 5), TelleliaRunState = TelleliaRunState.Running },
                new StartupInfo { StartupDate = new DateTime(2026, 2, 3), TelleliaRunState = TelleliaRunState.Stopped },
            };
            // The list is written as one file and read back in order; both dates and enum values
            // survive the round trip.
            XmlHelper.SerializeObjs(startups, path);

            List<StartupInfo> read = XmlHelper.GetObjsFromXml<StartupInfo>(path);
            Assert.Equal(2, read.Count);
            Assert.Equal(startups[0].StartupDate, read[0].StartupDate);
            Assert.Equal(TelleliaRunState.Running, read[0].TelleliaRunState);
            Assert.Equal(TelleliaRunState.Stopped, read[1].TelleliaRunState);
            // A missing file reads as null, but writing into a missing folder throws the
            // recoverable exception.
            Assert.Null(XmlHelper.GetObjsFromXml<StartupInfo>(Path.Combine(_dir, "missing.xml")));
            Assert.Throws<TelleliaRecoverableException>(() => XmlHelper.SerializeObjs(startups, Path.Combine(_dir, "missing", "startups.xml")));
        }

        [Fact]
        public void AnOpenedDocumentIsReadNodeByNode()
        {
            var xml = new XmlHelper(WriteFile("servers.xml", Servers));
            Assert.Equal("one", xml.GetNode("server/host").InnerText);
            Assert.Null(xml.GetNode("missing"));
            // XPath indexes start at 1, so server[2] is the second server.
            Assert.Equal("two", xml.GetValue("server[2]/host"));
            Assert.Null(xml.GetValue("missing"));
            Assert.Equal("81", xml.GetAttributeValue("server[2]", "port"));
            Assert.Null(xml.GetAttributeValue("server", "missing"));

            // GetFirstNode and GetNextNode walk sibling elements, and after the last server the
            // next node is null.
            XmlNode first = xml.GetFirstNode("server");
            XmlNode second = xml.GetNextNode(first);
            Assert.Equal("one", xml.GetElementValue(first, "host"));
            Assert.Equal("two", xml.GetElementValue(second, "host"));
            Assert.Null(xml.GetNextNode(second));
            Assert.Null(xml.GetElementValue(first, "missing"));
        }

        [Fact]
        public void AnEditedDocumentIsSaved()
        {
            string path = WriteFile("servers.xml", Servers);
            var xml = new XmlHelper(path);
            var other = new XmlDocument();
            other.LoadXml("<server port=\"82\"><host>three</host></server>");
            // The node belongs to another XmlDocument, which plain AppendChild would reject, so
            // AppendNode has to bring it into the helper's document; it lands as the root's last
            // child.
            xml.AppendNode(other.DocumentElement);
            // RemoveNode takes an absolute path. Removing the first server leaves the other two in
            // the order shown once Save writes to the path given at construction.
            xml.RemoveNode("/config/server[1]");
            xml.Save();

            var saved = new XmlDocument();
            saved.Load(path);
            Assert.Equal("<config><server port=\"81\"><host>two</host></server><server port=\"82\"><host>three</host></server></config>",
                saved.OuterXml);
        }

        [Fact]
        public void ANewDocumentIsBuiltFromTheReturnedRoot()
        {
            string path = Path.Combine(_dir, "new.xml");
            // With false the helper starts empty for a path that has no file yet.
            var xml = new XmlHelper(path, false);
            // The root is returned so that children made by CreateNewNode, which are not yet
            // attached, can be appended to it.
            XmlElement root = xml.CreateRootNode("devices", "version", "1");
            XmlElement device = xml.CreateNewNode("device");
            device.InnerText = "phone";
            root.AppendChild(device);
            xml.Save();

            Assert.Equal("phone", XmlHelper.GetValue(path, "device"));
            // The attribute given to CreateRootNode is found through the root's absolute path.
            Assert.Equal("1", XmlHelper.GetAttributeValue(path, "/devices", "version"));

            // A root with no children is never saved.
            string emptyPath = Path.Combine(_dir, "empty.xml");
            var empty = new XmlHelper(emptyPath, false);
            empty.CreateRootNode("plain");
            empty.Save();
            Assert.False(File.Exists(emptyPath));
            // Once a child is appended, the next Save does create the file.
            empty.AppendNode(empty.CreateNewNode("item"));
            empty.Save();
            Assert.True(File.Exists(emptyPath));
        }

        [Fact]
        public void AFileThatIsNotWellFormedIsDeletedOnOpenAndNotSavedAgain()
        {
            string path = WriteFile("broken.xml", "<config><server>");
            // Opening a file that is not well-formed deletes it; the helper then acts as empty,
            // lookups return null, and Save writes nothing.
            var xml = new XmlHelper(path);
            Assert.False(File.Exists(path));
            Assert.Null(xml.GetNode("server"));
            xml.Save();
            Assert.False(File.Exists(path));
        }
    }
}
