using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using ILStandardLIB;

namespace ILVSLib
{
	/// <summary>Application settings that switch parts of the screens on or off.</summary>
	public class ilAppFlags
	{
		public bool EnableWPs { get; set; } = true;
		public bool ShowWPId { get; set; } = true;
		public bool ShowWPCode { get; set; } = true;
		public bool ShowWPCodeOnMainForm { get; set; } = true;
		public bool CalcInTrees { get; set; }
	}

	/// <summary>What the module asks of the application's main window.</summary>
	public interface IMainFrmIntfc
	{
		bool LayoutRestoredFromRegistry { get; }
	}

	public static partial class ilLIB
	{
		private static readonly ilAppFlags m_AppFlags = new ilAppFlags();
		private static readonly Random m_Random = new Random();

		// Keys of the field map handed to ExportGridToExcelEx ("ColorFields=f1,f2;ExpressionFields=f3").
		public const string ColorFields = "ColorFields";
		public const string ExpressionFields = "ExpressionFields";

		public static ilAppFlags AppFlags { get { return m_AppFlags; } }
		public static bool DevMode { get; set; }
		/// <summary>The application's main window, set by the host; owner of messages and tool windows.</summary>
		public static Form MainForm { get; set; }
		public static IMainFrmIntfc MainFrmIntfc { get; set; }

		#region Tokens ("key=value" parts joined by a separator)
		/// <summary>The value of the key's part of data (key case ignored), or "" when the key is absent.</summary>
		public static string ReadToken(string key, string data, string separator)
		{
			string[] parts = ilStandardLIB.TokenParts(data, separator);
			int i = ilStandardLIB.TokenIndex(parts, key);
			if (i < 0)
				return "";
			int eq = parts[i].IndexOf('=');
			return eq < 0 ? "" : parts[i].Substring(eq + 1);
		}

		public static bool TokenExists(string key, string data, string separator)
		{
			return ilStandardLIB.TokenIndex(ilStandardLIB.TokenParts(data, separator), key) >= 0;
		}

		/// <summary>Data with the key's value replaced, or with "key=value" added at the end when absent.</summary>
		public static string WriteToken(string key, string data, string value, string separator)
		{
			data = data ?? "";
			string[] parts = ilStandardLIB.TokenParts(data, separator);
			int i = ilStandardLIB.TokenIndex(parts, key);
			if (i >= 0)
			{
				int eq = parts[i].IndexOf('=');
				parts[i] = (eq < 0 ? parts[i] : parts[i].Substring(0, eq)) + "=" + value;
				return string.Join(separator, parts);
			}
			string token = key + "=" + value;
			return data == "" ? token : data.EndsWith(separator) ? data + token : data + separator + token;
		}
		#endregion

		#region Conversions
		// Numbers are stored ("calc" form) with the invariant rules and shown ("view" form) with the
		// user's culture.
		private static string ViewDecimal { get { return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; } }

		/// <summary>A stored number; 0 for "", "?" or any text that is no number.</summary>
		public static double s2d(this string s)
		{
			double d;
			return double.TryParse((s ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		/// <summary>A number in stored form; s2d reads it back.</summary>
		public static string d2s(this double d)
		{
			return d.ToString(CultureInfo.InvariantCulture);
		}

		public static string ToStr(this double d)
		{
			return d2s(d);
		}

		/// <summary>Calc form to view form: the decimal point becomes the culture's decimal separator.</summary>
		public static string Num2View(string calc)
		{
			return (calc ?? "").Replace(".", ViewDecimal);
		}

		/// <summary>View form to calc form, the reverse of Num2View.</summary>
		public static string Num2Calc(string view)
		{
			return (view ?? "").Replace(ViewDecimal, ".");
		}

		/// <summary>
		/// An expression in view form: with a decimal comma the argument commas become the culture's
		/// list separator before the decimal points become commas.
		/// </summary>
		public static string Func2View(string func)
		{
			func = func ?? "";
			if (ViewDecimal == ",")
				func = func.Replace(",", CultureInfo.CurrentCulture.TextInfo.ListSeparator);
			return Num2View(func);
		}

		/// <summary>A number for display; fmt is a token list whose "F" token is the .NET format (e.g. "F=n2").</summary>
		public static string Double2Str(object v, string fmt)
		{
			if (IsNull(v))
				return "";
			double d = v is string ? s2d((string)v) : Convert.ToDouble(v, CultureInfo.InvariantCulture);
			string f = ReadToken("F", fmt, ";");
			return d.ToString(f == "" ? "G" : f, CultureInfo.CurrentCulture);
		}

		/// <summary>Reads a number typed by the user (culture form, or calc form).</summary>
		public static bool ToDoubleEx(string s, out double d)
		{
			s = (s ?? "").Trim();
			return double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d)
				|| double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		public static bool IsZero(double d)
		{
			return Math.Abs(d) < 1e-9;
		}

		public static bool IsEqual(string a, string b)
		{
			return string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsNull(object v)
		{
			return v == null || v is DBNull;
		}

		public static string o2s(object v)
		{
			return IsNull(v) ? "" : v.ToString();
		}

		public static int ToInt(object v, int dflt)
		{
			if (IsNull(v))
				return dflt;
			if (v is string)
			{
				int i;
				return int.TryParse(((string)v).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : dflt;
			}
			try
			{
				return Convert.ToInt32(v, CultureInfo.InvariantCulture);
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
			{
				return dflt;
			}
		}

		public static int o2i(object v, int dflt = 0)
		{
			return ToInt(v, dflt);
		}

		public static ulong ToULong(string s, ulong dflt)
		{
			ulong u;
			return ulong.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out u) ? u : dflt;
		}

		public static bool IsGuid(string s)
		{
			Guid g;
			return Guid.TryParse(s ?? "", out g);
		}

		/// <summary>The GUID written in s, or Guid.Empty when s holds none.</summary>
		public static Guid GetGuid(string s)
		{
			Guid g;
			return Guid.TryParse(s ?? "", out g) ? g : Guid.Empty;
		}

		/// <summary>A table with one column per public property of T and one row per item.</summary>
		public static DataTable ToDataTable<T>(IEnumerable<T> items, string tableName)
		{
			DataTable dt = new DataTable(tableName);
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
			foreach (PropertyDescriptor p in props)
				dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
			foreach (T item in items)
			{
				DataRow r = dt.NewRow();
				foreach (PropertyDescriptor p in props)
					r[p.Name] = p.GetValue(item) ?? DBNull.Value;
				dt.Rows.Add(r);
			}
			return dt;
		}

		public static Color GetRandomColor()
		{
			lock (m_Random)
				return Color.FromArgb(255, m_Random.Next(256), m_Random.Next(256), m_Random.Next(256));
		}
		#endregion

		#region Messages
		public static void MsgBox(string msg)
		{
			MsgBox(msg, MessageBoxIcon.Information);
		}

		private static void MsgBox(string msg, MessageBoxIcon icon)
		{
			if (MainForm != null && !MainForm.IsDisposed)
				MessageBox.Show(MainForm, msg, Application.ProductName, MessageBoxButtons.OK, icon);
			else
				MessageBox.Show(msg, Application.ProductName, MessageBoxButtons.OK, icon);
		}

		/// <summary>Shows the resource text of key, as a warning unless warning is false.</summary>
		public static void MsgBoxRsrc(string rsrcKey, bool warning = true)
		{
			MsgBox(ilStandardLIB.RsrcMngr.GetStrRsrc(rsrcKey), warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
		}

		/// <summary>Stops the running command with a message for the user.</summary>
		public static void MessageException(string msg)
		{
			throw new ApplicationException(msg);
		}

		public static void MessageExceptionRsrc(string rsrcKey)
		{
			MessageException(ilStandardLIB.RsrcMngr.GetStrRsrc(rsrcKey));
		}

		/// <summary>A state that should not happen ("SNH") was reached.</summary>
		public static void ThrowExceptionSNH(string msg)
		{
			throw new InvalidOperationException("Should not happen: " + msg);
		}
		#endregion

		#region Files and layouts
		/// <summary>Opens a file with the program the system has for it.</summary>
		public static void OpenFile(string fileName)
		{
			ilStandardLIB.OpenUri(fileName);
		}

		/// <summary>Asks for a file to write; "" when the user cancels.</summary>
		public static string GetFileToSave(string filter, string fileName = "", object owner = null)
		{
			using (SaveFileDialog dlg = new SaveFileDialog { Filter = filter, FileName = fileName ?? "", OverwritePrompt = true })
				return dlg.ShowDialog(owner as IWin32Window ?? MainForm) == DialogResult.OK ? dlg.FileName : "";
		}

		/// <summary>The settings folder in which layouts are kept (under the user's application data).</summary>
		internal static string LayoutsFolder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "norriVel", "Layouts"); }
		}

		private static string LayoutFile(string ctrlName, string key)
		{
			string name = ctrlName + "." + key;
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return Path.Combine(LayoutsFolder, name + ".xml");
		}

		/// <summary>
		/// Keeps the form's place, size and state under the key, in one XML file per form and key.
		/// The third argument is passed as null by every caller here.
		/// </summary>
		public static void SaveControlLayout(Form frm, string key, object extra = null)
		{
			Rectangle b = frm.WindowState == FormWindowState.Normal ? frm.Bounds : frm.RestoreBounds;
			XElement x = new XElement("Layout",
				new XAttribute("X", b.X), new XAttribute("Y", b.Y),
				new XAttribute("Width", b.Width), new XAttribute("Height", b.Height),
				new XAttribute("Maximized", frm.WindowState == FormWindowState.Maximized));
			Directory.CreateDirectory(LayoutsFolder);
			x.Save(LayoutFile(frm.GetType().Name, key));
		}

		/// <summary>Puts the form back where SaveControlLayout left it, if that place is on a screen.</summary>
		public static void RestoreControlLayout(Form frm, string key)
		{
			string file = LayoutFile(frm.GetType().Name, key);
			if (!File.Exists(file))
				return;
			XElement x = XElement.Load(file);
			Rectangle b = new Rectangle((int)x.Attribute("X"), (int)x.Attribute("Y"), (int)x.Attribute("Width"), (int)x.Attribute("Height"));
			if (b.Width <= 0 || b.Height <= 0 || !Screen.GetWorkingArea(b).IntersectsWith(b))
				return;
			frm.StartPosition = FormStartPosition.Manual;
			frm.Bounds = b;
			if ((bool)x.Attribute("Maximized"))
				frm.WindowState = FormWindowState.Maximized;
		}
		#endregion
	}
}
