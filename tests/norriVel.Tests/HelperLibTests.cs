using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using ClosedXML.Excel;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using ILVSLib;
using Xunit;

namespace norriVel.Tests
{
	public class HelperLibTests
	{
		[Fact]
		public void TokensAreReadReplacedAndAdded()
		{
			string data = "Height=2.5;BaseOffset=;Slope=?";
			Assert.Equal("2.5", ilLIB.ReadToken("height", data, ";"));
			Assert.Equal("?", ilLIB.ReadToken("Slope", data, ";"));
			Assert.Equal("", ilLIB.ReadToken("Width", data, ";"));
			Assert.True(ilLIB.TokenExists("BaseOffset", data, ";"));
			Assert.False(ilLIB.TokenExists("Width", data, ";"));
			Assert.Equal("Height=3;BaseOffset=;Slope=?", ilLIB.WriteToken("Height", data, "3", ";"));
			Assert.Equal(data + ";Width=1.2", ilLIB.WriteToken("Width", data, "1.2", ";"));
			Assert.Equal("Width=1", ilLIB.WriteToken("Width", "", "1", ";"));
			Assert.Equal("1", Extensions.StringExtensions.ReadToken("IsVisible=1;SheetGID=x", "IsVisible", ";"));
		}

		[Fact]
		public void NumbersGoToViewFormAndBack()
		{
			CultureInfo old = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("el-GR");
				Assert.Equal("12,75", ilLIB.Num2View("12.75"));
				Assert.Equal("12.75", ilLIB.Num2Calc(ilLIB.Num2View("12.75")));
				Assert.Equal(12.75, ilLIB.s2d(ilLIB.Num2Calc("12,75")));
				Assert.Equal(0, ilLIB.s2d("?"));
				Assert.Equal("1234.5678", 1234.5678.ToStr());
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = old;
			}
		}

		[Fact]
		public void FlexCelWorkbookKeepsValuesAndFormats()
		{
			string file = Path.Combine(Path.GetTempPath(), "norriVel-" + Guid.NewGuid().ToString("N") + ".xlsx");
			try
			{
				ExcelFile xls = new XlsFile(true);
				xls.NewFile(1);
				TFlxFormat head = xls.GetDefaultFormat;
				head.FillPattern.Pattern = TFlxPatternStyle.Solid;
				head.FillPattern.FgColor = Color.LightGray;
				int headId = xls.AddFormat(head);
				TFlxFormat blue = xls.GetDefaultFormat;
				blue.Font.Color = Color.Blue;
				blue.Font.Style = TFlxFontStyles.Bold;
				int blueId = xls.AddFormat(blue);
				xls.SetCellValue(1, 1, "Quantity");
				xls.SetCellFormat(1, 1, headId);
				xls.SetCellValue(2, 1, 12.5);
				xls.SetCellFormat(2, 1, blueId);
				xls.AutofitCol(1, false, 1.1f);
				xls.Save(file);

				using (XLWorkbook wb = new XLWorkbook(file))
				{
					IXLWorksheet ws = wb.Worksheet(1);
					Assert.Equal("Quantity", ws.Cell(1, 1).GetString());
					Assert.Equal(XLFillPatternValues.Solid, ws.Cell(1, 1).Style.Fill.PatternType);
					Assert.Equal(Color.LightGray.ToArgb(), ws.Cell(1, 1).Style.Fill.BackgroundColor.Color.ToArgb());
					Assert.Equal(12.5, ws.Cell(2, 1).GetDouble());
					Assert.Equal(Color.Blue.ToArgb(), ws.Cell(2, 1).Style.Font.FontColor.Color.ToArgb());
					Assert.True(ws.Cell(2, 1).Style.Font.Bold);
					Assert.False(ws.Cell(1, 1).Style.Font.Bold);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
