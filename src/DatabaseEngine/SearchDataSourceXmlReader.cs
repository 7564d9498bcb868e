/*
 * Opens an XmlReader over the data file named by an element's "directory" attribute, either
 * directly or, when a "translator" attribute names an XSLT stylesheet, over that stylesheet's
 * output buffered in memory. Reader stays null when the element or the attribute is missing, when
 * the plain file does not exist, or when loading or transforming fails. The instance holds both
 * the reader and the buffer, and Dispose or Close releases them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class SearchDataSourceXmlReader : IDisposable
    {
        private XmlReader reader = null;
        private Stream stream = null;

        public SearchDataSourceXmlReader(XElement item)
        {
            if (item == null) return;

            XAttribute directoryAttr = item.Attribute("directory");
            if (directoryAttr == null) return;

            XAttribute translatorAttr = item.Attribute("translator");
            if (translatorAttr == null)
            {
                // Without a translator the file is read as it is, and a missing file leaves Reader
                // null instead of throwing.
                if (File.Exists((string)directoryAttr))
                {
                    reader = XmlReader.Create((string)directoryAttr);
                }
                return;
            }

            reader = this.translateXMLSource((string)directoryAttr, (string)translatorAttr);
        }

        public XmlReader Reader { get { return this.reader; } }

        public void Dispose()
        {
            if (reader != null) reader.Close();
            if (stream != null) stream.Dispose();
        }

        public void Close()
        {
            this.Dispose();
        }

        private XmlReader translateXMLSource(string sourcePath, string xsltFilePath)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            // Allows the stylesheet's document() function but not embedded script, and the secure
            // resolver grants access based on the stylesheet's own directory.
            var settings = new XsltSettings(true, false);
            var resolver = new XmlSecureResolver(new System.Xml.XmlUrlResolver(), Path.GetDirectoryName(xsltFilePath));

            stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream))
            {
                try
                {
                    transform.Load(xsltFilePath, settings, resolver);
                    using (var source = XmlReader.Create(sourcePath))
                        transform.Transform(source, null, writer, resolver);

                }
                catch (Exception)
                {
                    return null;
                }

            }

            // The writer has been disposed by this point, so its output is flushed; rewinding lets
            // the new reader start at the first byte.
            this.stream.Position = 0;
            return XmlReader.Create(this.stream);
        }
    }
}
