using System;
using System.Net;
using System.Text;
using System.Xml;

namespace mum
{
	/// <summary>The long texts of work items (TextLong XML) as the application shows them.</summary>
	public static class mumUtils
	{
		/// <summary>
		/// The HTML page of a work item's long text: the text's paragraphs (P), line breaks (BR) and
		/// bold, italic and underlined runs (B, I, U), under the item's position. Empty text gives an
		/// empty page.
		/// </summary>
		public static string Convert_TextLongXML2HTML(string textLongXml, string objPos)
		{
			StringBuilder body = new StringBuilder();
			string text = (textLongXml ?? "").Trim();
			if (text != "")
			{
				body.Append("<h1>").Append(WebUtility.HtmlEncode(objPos ?? "")).Append("</h1>\n");
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(text);
				AppendNodes(doc.DocumentElement.ChildNodes, body);
			}
			return "<html>\n<body>\n" + body + "</body>\n</html>\n";
		}

		private static void AppendNodes(XmlNodeList nodes, StringBuilder html)
		{
			foreach (XmlNode n in nodes)
			{
				if (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA || n.NodeType == XmlNodeType.SignificantWhitespace)
				{
					html.Append(WebUtility.HtmlEncode(n.Value));
					continue;
				}
				if (n.NodeType != XmlNodeType.Element)
					continue;
				string tag = n.Name.ToUpperInvariant();
				if (tag == "BR")
				{
					html.Append("<br>");
					continue;
				}
				string h = tag == "P" ? "p" : tag == "B" ? "b" : tag == "I" ? "i" : tag == "U" ? "u" : null;
				if (h != null)
					html.Append('<').Append(h).Append('>');
				AppendNodes(n.ChildNodes, html);
				if (h != null)
					html.Append("</").Append(h).Append('>').Append(h == "p" ? "\n" : "");
			}
		}
	}
}
