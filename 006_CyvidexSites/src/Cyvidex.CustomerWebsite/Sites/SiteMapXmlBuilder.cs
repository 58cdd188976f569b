/*
 * Writes each given URL, in input order, as a loc element inside a sitemap urlset and returns the
 * finished XML document as a string.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

[assembly: InternalsVisibleTo("Cyvidex.CustomerWebsite.Tests")]

namespace Cyvidex.Sites;

/// <summary>
/// Builds a <c>sitemap.xml</c> body from a pre-resolved list of URLs.
/// XML-escapes <c>&lt;loc&gt;</c> via <c>XmlWriter</c>.
/// Pure function, no I/O.
/// </summary>
public static class SiteMapXmlBuilder
{
    public static string Build(IEnumerable<string> absoluteUrls)
    {
        // UTF8Encoding(false) writes no byte order mark, so the decoded string does not begin with
        // one.
        var settings = new XmlWriterSettings
        {
            Indent = true,
            OmitXmlDeclaration = false,
            Encoding = new UTF8Encoding(false)
        };

        using var stream = new MemoryStream();
        // The writer is disposed before the stream is read, so every closing tag is already in the
        // buffer.
        using (var writer = XmlWriter.Create(stream, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("urlset", "http://www.sitemaps.org/schemas/sitemap/0.9");
            // An empty sequence still yields the declaration and an empty urlset.
            foreach (var url in absoluteUrls)
            {
                writer.WriteStartElement("url");
                writer.WriteElementString("loc", url);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
        }

        return Encoding.UTF8.GetString(stream.ToArray());
    }
}
