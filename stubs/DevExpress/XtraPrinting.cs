// Stand-in for DevExpress: a small working replacement built on Windows Forms.
// DevExpress.XtraPrinting: a printing link that previews the image of its control in a PrintPreviewDialog.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
	public class SheetExportOptions
	{
		public string SheetName { get; set; } = "";
	}

	public class ExportOptions
	{
		public SheetExportOptions Xls { get; } = new SheetExportOptions();
		public SheetExportOptions Xlsx { get; } = new SheetExportOptions();
	}

	public class PrintingSystem : Component, ISupportInitialize
	{
		public PrintingSystem(IContainer container)
		{
			container?.Add(this);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public ExportOptions ExportOptions { get; } = new ExportOptions();
		public Utils.DxCollection<object> Links { get; } = new Utils.DxCollection<object>();
	}

	public class PrintableComponentLink : Component
	{
		public PrintableComponentLink(IContainer container)
		{
			container?.Add(this);
		}

		public IComponent Component { get; set; }
		public PrintingSystem PrintingSystemBase { get; set; }

		public void ShowPreview()
		{
			if (Component is Control c)
				Preview(c);
		}

		/// <summary>Prints the control as it is shown, scaled to the page width, in a print preview.</summary>
		internal static void Preview(Control control)
		{
			using (Bitmap bmp = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height)))
			using (PrintDocument doc = new PrintDocument())
			using (PrintPreviewDialog dlg = new PrintPreviewDialog { Document = doc, Width = 800, Height = 600 })
			{
				using (Graphics g = Graphics.FromImage(bmp))
					Paint(control, g);
				doc.PrintPage += (s, e) =>
				{
					Rectangle m = e.MarginBounds;
					float scale = Math.Min(1f, (float)m.Width / bmp.Width);
					e.Graphics.DrawImage(bmp, m.X, m.Y, bmp.Width * scale, bmp.Height * scale);
				};
				dlg.ShowDialog(control.FindForm());
			}
		}

		/// <summary>
		/// Paints the control and, over it, its visible children at their places (Mono's DrawToBitmap
		/// paints the control alone, so a grid inside a panel came out blank).
		/// </summary>
		private static void Paint(Control control, Graphics g)
		{
			PaintEventArgs e = new PaintEventArgs(g, new Rectangle(Point.Empty, control.Size));
			foreach (string m in new[] { "OnPaintBackground", "OnPaint" })
				typeof(Control).GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { e });
			for (int i = control.Controls.Count - 1; i >= 0; i--)
			{
				Control c = control.Controls[i];
				if (!c.Visible)
					continue;
				System.Drawing.Drawing2D.GraphicsState state = g.Save();
				g.TranslateTransform(c.Left, c.Top);
				g.IntersectClip(new Rectangle(Point.Empty, c.Size));
				Paint(c, g);
				g.Restore(state);
			}
		}
	}
}
