using System;
using System.Drawing;
using DevExpress.Utils;

namespace exnLib
{
	/// <summary>
	/// The predefined line weights of measurement figures, in hundredths of a millimetre (the ISO pen
	/// widths), with a sample image of each.
	/// </summary>
	public static class MsrmntLines
	{
		public static readonly int[] LineWeights = { 13, 18, 25, 35, 50, 70, 100, 140, 200 };

		/// <summary>The thickest predefined weight.</summary>
		public static int GetMaxLineWidth()
		{
			return LineWeights[LineWeights.Length - 1];
		}

		/// <summary>The weight as shown to the user, e.g. "0.25 mm".</summary>
		public static string WeightText(int weight)
		{
			return (weight / 100.0).ToString("0.00") + " mm";
		}

		/// <summary>One image per predefined weight, keyed "img" plus the weight: a line that thick (4 px per mm, at least 1 px).</summary>
		public static ImageCollection BuildLineWeights()
		{
			ImageCollection ic = new ImageCollection();
			ic.ImageSize = new Size(96, 16);
			foreach (int w in LineWeights)
			{
				Bitmap bmp = new Bitmap(ic.ImageSize.Width, ic.ImageSize.Height);
				using (Graphics g = Graphics.FromImage(bmp))
				using (Pen p = new Pen(Color.Black, Math.Max(1, (int)Math.Round(w / 25.0))))
				{
					g.Clear(Color.White);
					g.DrawLine(p, 4, bmp.Height / 2, bmp.Width - 4, bmp.Height / 2);
				}
				ic.AddImage(bmp, "img" + w);
			}
			return ic;
		}
	}
}
