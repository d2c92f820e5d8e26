// Stand-in for FlexCel: the ExcelFile / XlsFile / TFlxFormat members the module calls, handing on
// to ClosedXML. Cell values and formats (solid fill, font colour, bold) reach a real .xlsx file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ClosedXML.Excel;

namespace FlexCel.Core
{
	public enum TFlxPatternStyle
	{
		None,
		Solid
	}

	[Flags]
	public enum TFlxFontStyles
	{
		None = 0,
		Bold = 1
	}

	public class TFlxFillPattern
	{
		public TFlxPatternStyle Pattern = TFlxPatternStyle.None;
		public Color FgColor = Color.Empty;
	}

	public class TFlxFont
	{
		public Color Color = Color.Empty;
		public TFlxFontStyles Style = TFlxFontStyles.None;
	}

	/// <summary>
	/// A cell format. GetDefaultFormat hands out a new one each time, so changing it leaves the
	/// workbook's formats alone until it is added with AddFormat.
	/// </summary>
	public class TFlxFormat
	{
		public TFlxFillPattern FillPattern = new TFlxFillPattern();
		public TFlxFont Font = new TFlxFont();

		internal TFlxFormat Clone()
		{
			TFlxFormat f = new TFlxFormat();
			f.FillPattern.Pattern = FillPattern.Pattern;
			f.FillPattern.FgColor = FillPattern.FgColor;
			f.Font.Color = Font.Color;
			f.Font.Style = Font.Style;
			return f;
		}
	}

	public abstract class ExcelFile
	{
		public abstract void NewFile(int sheetCount);
		public abstract TFlxFormat GetDefaultFormat { get; }
		/// <summary>Registers a format and returns its index for SetCellFormat.</summary>
		public abstract int AddFormat(TFlxFormat format);
		/// <summary>Row and column are 1-based, on the active (first) sheet.</summary>
		public abstract void SetCellValue(int row, int col, object value);
		public abstract void SetCellFormat(int row, int col, int formatIndex);
		/// <summary>Sizes a column to its longest shown text, times adjustment.</summary>
		public abstract void AutofitCol(int col, bool ignoreStrings, float adjustment);
		public abstract void Save(string fileName);
	}
}

namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;

	/// <summary>
	/// ExcelFile written through a ClosedXML workbook.
	/// </summary>
	public class XlsFile : ExcelFile
	{
		private readonly bool m_AllowOverwritingFiles;
		private XLWorkbook m_Workbook;
		private IXLWorksheet m_Sheet;
		private readonly List<TFlxFormat> m_Formats = new List<TFlxFormat>();

		public XlsFile(bool allowOverwritingFiles)
		{
			m_AllowOverwritingFiles = allowOverwritingFiles;
		}

		public override void NewFile(int sheetCount)
		{
			m_Workbook = new XLWorkbook();
			for (int i = 1; i <= Math.Max(1, sheetCount); i++)
				m_Workbook.AddWorksheet("Sheet" + i);
			m_Sheet = m_Workbook.Worksheet(1);
			m_Formats.Clear();
			m_Formats.Add(new TFlxFormat());
		}

		public override TFlxFormat GetDefaultFormat
		{
			get { return m_Formats.Count > 0 ? m_Formats[0].Clone() : new TFlxFormat(); }
		}

		public override int AddFormat(TFlxFormat format)
		{
			m_Formats.Add(format.Clone());
			return m_Formats.Count - 1;
		}

		private IXLCell Cell(int row, int col)
		{
			return m_Sheet.Cell(row, col);
		}

		public override void SetCellValue(int row, int col, object value)
		{
			IXLCell cell = Cell(row, col);
			if (value == null || value is DBNull)
				cell.Value = Blank.Value;
			else if (value is string s)
				cell.Value = s;
			else if (value is bool b)
				cell.Value = b;
			else if (value is DateTime d)
				cell.Value = d;
			else if (value is IConvertible && !(value is char) && !(value is Enum))
				cell.Value = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
			else
				cell.Value = value.ToString();
		}

		public override void SetCellFormat(int row, int col, int formatIndex)
		{
			TFlxFormat f = m_Formats[formatIndex];
			IXLStyle style = Cell(row, col).Style;
			if (f.FillPattern.Pattern == TFlxPatternStyle.Solid && !f.FillPattern.FgColor.IsEmpty)
			{
				style.Fill.PatternType = XLFillPatternValues.Solid;
				// A spreadsheet fill has no transparency.
				style.Fill.BackgroundColor = XLColor.FromColor(Color.FromArgb(255, f.FillPattern.FgColor));
			}
			else
				style.Fill.PatternType = XLFillPatternValues.None;
			if (!f.Font.Color.IsEmpty)
				style.Font.FontColor = XLColor.FromColor(Color.FromArgb(255, f.Font.Color));
			style.Font.Bold = (f.Font.Style & TFlxFontStyles.Bold) != 0;
		}

		public override void AutofitCol(int col, bool ignoreStrings, float adjustment)
		{
			int longest = 0;
			foreach (IXLCell cell in m_Sheet.Column(col).CellsUsed())
			{
				if (ignoreStrings && cell.DataType == XLDataType.Text)
					continue;
				longest = Math.Max(longest, cell.GetFormattedString().Length);
			}
			if (longest > 0)
				m_Sheet.Column(col).Width = (longest + 2) * adjustment;
		}

		public override void Save(string fileName)
		{
			if (!m_AllowOverwritingFiles && File.Exists(fileName))
				throw new IOException("File already exists: " + fileName);
			m_Workbook.SaveAs(fileName);
		}
	}
}
