// Stand-in for the AODL OpenDocument library, which no registry serves: only the members that
// ODTTools and ODTHelpGenerator call. TextDocument.SaveTo writes a real OpenDocument text file
// (the mimetype stored first, uncompressed, then META-INF/manifest.xml and content.xml) with
// the headings, paragraphs and bold or italic text runs added to the document.
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using AODL.Document.Content;
using AODL.Document.Content.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace AODL.Document.Content
{
	/// <summary>Something that writes itself into content.xml.</summary>
	public interface IContent
	{
		void write(StringBuilder xml);
	}
}

namespace AODL.Document.TextDocuments
{
	public class TextDocument
	{
		public List<IContent> Content = new List<IContent>();
		internal List<FormatedText> styled = new List<FormatedText>();

		public void SaveTo(string path)
		{
			StringBuilder body = new StringBuilder();
			foreach (IContent c in Content)
				c.write(body);
			StringBuilder styles = new StringBuilder();
			foreach (FormatedText ft in styled)
				styles.Append("<style:style style:name=\"" + SecurityElement.Escape(ft.styleName) + "\" style:family=\"text\"><style:text-properties"
					+ (ft.TextStyle.TextProperties.Bold != null ? " fo:font-weight=\"" + SecurityElement.Escape(ft.TextStyle.TextProperties.Bold) + "\"" : "")
					+ (ft.TextStyle.TextProperties.Italic != null ? " fo:font-style=\"" + SecurityElement.Escape(ft.TextStyle.TextProperties.Italic) + "\"" : "")
					+ "/></style:style>");
			string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
				+ "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\""
				+ " xmlns:style=\"urn:oasis:names:tc:opendocument:xmlns:style:1.0\""
				+ " xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\""
				+ " xmlns:fo=\"urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0\" office:version=\"1.2\">"
				+ "<office:automatic-styles>" + styles + "</office:automatic-styles>"
				+ "<office:body><office:text>" + body + "</office:text></office:body></office:document-content>";
			string manifest = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
				+ "<manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">"
				+ "<manifest:file-entry manifest:full-path=\"/\" manifest:version=\"1.2\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/>"
				+ "<manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/>"
				+ "</manifest:manifest>";
			using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
			{
				// plain zip entries, as OpenDocument readers expect
				zip.UseZip64 = UseZip64.Off;
				byte[] mime = Encoding.ASCII.GetBytes("application/vnd.oasis.opendocument.text");
				Crc32 crc = new Crc32();
				crc.Update(mime);
				ZipEntry first = new ZipEntry("mimetype");
				first.CompressionMethod = CompressionMethod.Stored;
				first.Size = mime.Length;
				first.Crc = crc.Value;
				zip.PutNextEntry(first);
				zip.Write(mime, 0, mime.Length);
				add(zip, "META-INF/manifest.xml", manifest);
				add(zip, "content.xml", content);
			}
		}

		private static void add(ZipOutputStream zip, string name, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			zip.PutNextEntry(new ZipEntry(name));
			zip.Write(data, 0, data.Length);
		}
	}
}

namespace AODL.Document.Content.Text
{
	using AODL.Document.TextDocuments;

	public enum Headings { Heading_20_1, Heading_20_2, Heading_20_3, Heading_20_4, Heading_20_5 }

	public class SimpleText : IContent
	{
		private string text;

		public SimpleText(TextDocument document, string text)
		{
			this.text = text;
		}

		public void write(StringBuilder xml)
		{
			xml.Append(SecurityElement.Escape(text));
		}
	}

	public class TextProperties
	{
		public string Bold = null;
		public string Italic = null;
	}

	public class TextStyle
	{
		public TextProperties TextProperties = new TextProperties();
	}

	public class FormatedText : IContent
	{
		internal string styleName;
		private string text;
		public TextStyle TextStyle = new TextStyle();

		public FormatedText(TextDocument document, string styleName, string text)
		{
			this.styleName = styleName;
			this.text = text;
			document.styled.Add(this);
		}

		public void write(StringBuilder xml)
		{
			xml.Append("<text:span text:style-name=\"" + SecurityElement.Escape(styleName) + "\">" + SecurityElement.Escape(text) + "</text:span>");
		}
	}

	public class Paragraph : IContent
	{
		public List<IContent> TextContent = new List<IContent>();

		public void write(StringBuilder xml)
		{
			xml.Append("<text:p text:style-name=\"Standard\">");
			foreach (IContent c in TextContent)
				c.write(xml);
			xml.Append("</text:p>");
		}
	}

	public static class ParagraphBuilder
	{
		public static Paragraph CreateStandardTextParagraph(TextDocument document)
		{
			return new Paragraph();
		}
	}

	public class Header : IContent
	{
		private Headings heading;
		public string OutLineLevel = "1";
		public List<IContent> TextContent = new List<IContent>();

		public Header(TextDocument document, Headings heading)
		{
			this.heading = heading;
		}

		public void write(StringBuilder xml)
		{
			xml.Append("<text:h text:style-name=\"" + heading + "\" text:outline-level=\"" + SecurityElement.Escape(OutLineLevel) + "\">");
			foreach (IContent c in TextContent)
				c.write(xml);
			xml.Append("</text:h>");
		}
	}
}
