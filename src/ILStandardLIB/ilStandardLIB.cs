using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ILStandardLIB
{
	/// <summary>
	/// Looks texts and images up by key. No resource files are shipped, so a key has no text of its
	/// own and the key itself is returned; images are drawn from the key.
	/// </summary>
	public class ilResourceManager
	{
		public string GetStrRsrc(string key)
		{
			return key ?? "";
		}

		public string rsrcGetMessage(string key)
		{
			return key ?? "";
		}

		public object GetObject(string key)
		{
			return KeyImage(key, new Size(16, 16));
		}

		/// <summary>
		/// Adds one image per ';'-separated key, under that key, in the order given, so that image
		/// indexes follow the key list.
		/// </summary>
		public void LoadImages(ImageList il, string keys)
		{
			foreach (string key in (keys ?? "").Split(';'))
			{
				string k = key.Trim();
				if (k != "")
					il.Images.Add(k, KeyImage(k, il.ImageSize));
			}
		}

		// A plain icon for a key: a square in a colour taken from the key, with its first letter.
		private static Bitmap KeyImage(string key, Size size)
		{
			key = key ?? "";
			int hash = 17;
			foreach (char c in key)
				hash = unchecked(hash * 31 + c);
			Color back = Color.FromArgb(255, 64 + (hash & 0x7F), 64 + ((hash >> 7) & 0x7F), 64 + ((hash >> 14) & 0x7F));
			Bitmap bmp = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			using (Graphics g = Graphics.FromImage(bmp))
			using (SolidBrush b = new SolidBrush(back))
			using (Font f = new Font(FontFamily.GenericSansSerif, Math.Max(1, bmp.Height * 0.5f), GraphicsUnit.Pixel))
			{
				g.Clear(Color.Transparent);
				g.FillRectangle(b, 1, 1, bmp.Width - 2, bmp.Height - 2);
				if (key != "")
					g.DrawString(key.Substring(0, 1), f, Brushes.White, 1, 1);
			}
			return bmp;
		}
	}

	public static class MsgsConsts
	{
		// Exports are written as .xlsx workbooks.
		public const string XLSFileFilter = "Excel workbook (*.xlsx)|*.xlsx";
	}

	public static class ilStandardLIB
	{
		private static readonly ilResourceManager m_RsrcMngr = new ilResourceManager();

		public static ilResourceManager RsrcMngr { get { return m_RsrcMngr; } }

		/// <summary>Starts the names under which panels store their layouts.</summary>
		public const string CtrlAuxNamePrefix = "norriVel.";

		/// <summary>The folder the assembly was loaded from (its CodeBase: a shadow copy's Location is elsewhere).</summary>
		public static string ExecutingAssemblyFolder
		{
			get { return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath); }
		}

		/// <summary>Opens a link or file with the program the system has for it.</summary>
		public static void OpenUri(string uri)
		{
			if (string.IsNullOrWhiteSpace(uri))
				return;
			Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
		}

		/// <summary>
		/// Returns the text before the first token and removes it, with the token, from s. Without
		/// the token the whole of s is returned and s becomes "".
		/// </summary>
		public static string StrUpToToken(ref string s, string token)
		{
			s = s ?? "";
			int i = string.IsNullOrEmpty(token) ? -1 : s.IndexOf(token, StringComparison.Ordinal);
			string head;
			if (i < 0)
			{
				head = s;
				s = "";
			}
			else
			{
				head = s.Substring(0, i);
				s = s.Substring(i + token.Length);
			}
			return head;
		}

		/// <summary>
		/// Index of the "name=value" part named key (case ignored), or -1.
		/// </summary>
		internal static int TokenIndex(string[] parts, string key)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				int eq = parts[i].IndexOf('=');
				string name = (eq < 0 ? parts[i] : parts[i].Substring(0, eq)).Trim();
				if (name != "" && string.Equals(name, (key ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}

		internal static string[] TokenParts(string data, string separator)
		{
			return (data ?? "").Split(new[] { separator }, StringSplitOptions.None);
		}

		/// <summary>Removes the key's "key=value" part from data; the other parts keep their order.</summary>
		public static string RemoveToken(string key, string data, string separator)
		{
			string[] parts = TokenParts(data, separator);
			int i = TokenIndex(parts, key);
			if (i < 0)
				return data ?? "";
			List<string> rest = new List<string>(parts);
			rest.RemoveAt(i);
			return string.Join(separator, rest);
		}

		/// <summary>Text stored as bytes (UTF-8 unless a byte order mark says otherwise).</summary>
		public static string ByteArrToStr(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
				return "";
			using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				return r.ReadToEnd();
		}
	}
}
