using System.Globalization;
using ILVSLib;

namespace Extensions
{
	public static class StringExtensions
	{
		/// <summary>
		/// The value of key in the "key=value" parts of data joined by separator; "" when the key is
		/// absent. Same rule as ilLIB.ReadToken, with data first.
		/// </summary>
		public static string ReadToken(this string data, string key, string separator)
		{
			return ilLIB.ReadToken(key, data, separator);
		}

		/// <summary>The whole number written in s (a fractional part is dropped); 0 when there is none.</summary>
		public static int ToIntegerV2(this string s)
		{
			s = (s ?? "").Trim();
			int i;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				return i;
			double d;
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > int.MinValue && d < int.MaxValue)
				return (int)d;
			return 0;
		}
	}
}
