using System;
using System.Globalization;

namespace exnLib
{
	/// <summary>The row types (ObjType) of the work-item tree.</summary>
	public static class exnLibUtils
	{
		public const string WIRow = "WI";
		public const string GroupRow = "GRP";
		public const string MeasurementRow = "MSRMNT";

		public static bool IsMeasurementRow(string objType)
		{
			return string.Equals(objType, MeasurementRow, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsWIRow(string objType)
		{
			return string.Equals(objType, WIRow, StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsGroupRow(string objType)
		{
			return string.Equals(objType, GroupRow, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static class numericExt
	{
		private const double Epsilon = 1e-9;

		public static bool IsEqual(double a, double b)
		{
			return Math.Abs(a - b) < Epsilon;
		}

		/// <summary>
		/// The slope given as text: a ratio ("0.25"), a percentage ("25%") or an angle in degrees
		/// ("14°" or "14d"); "" is no slope. Returns the rise per run; throws FormatException on
		/// other text and on an angle of 90° or more.
		/// </summary>
		public static double GetSlope(this string slope)
		{
			string s = (slope ?? "").Trim().Replace(',', '.');
			if (s == "")
				return 0;
			double v;
			if (s.EndsWith("%"))
				return double.Parse(s.Substring(0, s.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture) / 100.0;
			if (s.EndsWith("°") || s.EndsWith("d", StringComparison.OrdinalIgnoreCase))
			{
				v = double.Parse(s.Substring(0, s.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture);
				if (Math.Abs(v) >= 90)
					throw new FormatException("Slope angle must be below 90 degrees: " + slope);
				return Math.Tan(v * Math.PI / 180.0);
			}
			return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Column names of the application library's tables.</summary>
	public static class LibData
	{
		/// <summary>Flag column of a custom measurement parameter: "1" = its value may be measured in the drawing.</summary>
		public const string GetValueInDrawing = "GetValueInDrawing";
	}
}
