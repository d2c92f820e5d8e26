using System;
using System.Collections.Generic;
using System.Globalization;

namespace ILStandardLIB
{
	/// <summary>What a unit measures; the values are those of the measurement types.</summary>
	public enum eUnitType
	{
		None = 0,
		Count = 1,
		Length = 2,
		Area = 3,
		Volume = 4
	}

	/// <summary>
	/// The shown spellings of units ("m²", "cm³" ...) mapped to their base code ("m2", "cm3").
	/// A unit that is no alias is its own base code.
	/// </summary>
	public class UnitAliases
	{
		private readonly Dictionary<string, string> m_Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "m²", "m2" }, { "m³", "m3" }, { "cm²", "cm2" }, { "cm³", "cm3" }, { "mm²", "mm2" }, { "mm³", "mm3" },
		};

		public string Base(string unit)
		{
			string u = (unit ?? "").Trim();
			string b;
			return m_Aliases.TryGetValue(u, out b) ? b : u.ToLowerInvariant();
		}
	}

	/// <summary>How base unit codes are shown: powers of lengths as superscripts ("m2" → "m²").</summary>
	public class BaseToDisplayUnit
	{
		public string Display(string baseUnit)
		{
			string u = baseUnit ?? "";
			int power;
			string linear;
			if (UnitsLIB.SplitPower(u, out linear, out power) && power > 1)
				return linear + (power == 2 ? "²" : "³");
			return u;
		}
	}

	public static class UnitsLIB
	{
		// Length units in metres.
		private static readonly Dictionary<string, double> m_Linear = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
		{
			{ "mm", 0.001 }, { "cm", 0.01 }, { "dm", 0.1 }, { "m", 1 }, { "km", 1000 },
		};

		private const string CountUnit = "pcs";

		// Size of a count mark in metres when the user has not chosen one.
		private const double DefaultMarkSizeM = 0.25;

		/// <summary>"cm2" → ("cm", 2); "m" → ("m", 1). False when the code is no known length power.</summary>
		internal static bool SplitPower(string code, out string linear, out int power)
		{
			code = (code ?? "").Trim();
			power = 1;
			linear = code;
			if (code.Length > 1 && (code.EndsWith("2") || code.EndsWith("3")))
			{
				power = code[code.Length - 1] - '0';
				linear = code.Substring(0, code.Length - 1);
			}
			return m_Linear.ContainsKey(linear);
		}

		public static string GetDisplayUnit(BaseToDisplayUnit b2d, string baseUnit)
		{
			return b2d == null ? baseUnit ?? "" : b2d.Display(baseUnit);
		}

		public static eUnitType UnitType(UnitAliases aliases, string unit)
		{
			string b = aliases.Base(unit);
			if (string.Equals(b, CountUnit, StringComparison.OrdinalIgnoreCase))
				return eUnitType.Count;
			string linear;
			int power;
			if (!SplitPower(b, out linear, out power))
				return eUnitType.None;
			return power == 3 ? eUnitType.Volume : power == 2 ? eUnitType.Area : eUnitType.Length;
		}

		/// <summary>
		/// Factor that turns a quantity in fromUnit into toUnit (both of the same power). Units
		/// that cannot be converted into each other give 1: the quantity is kept as it is.
		/// </summary>
		public static double UnitToUnitCoef(UnitAliases aliases, string fromUnit, string toUnit)
		{
			string lf, lt;
			int pf, pt;
			if (!SplitPower(aliases.Base(fromUnit), out lf, out pf) || !SplitPower(aliases.Base(toUnit), out lt, out pt) || pf != pt)
				return 1;
			return Math.Pow(m_Linear[lf] / m_Linear[lt], pf);
		}

		/// <summary>
		/// Unit of a measurement of type msrmntType (1 count, 2 length, 3 area, 4 volume) on a
		/// drawing drawn in drngUnit. A drawing unit that is not a length (unitType) is kept.
		/// </summary>
		public static string StandardUnit(UnitAliases aliases, BaseToDisplayUnit b2d, int unitType, string drngUnit, int msrmntType)
		{
			if (msrmntType == (int)eUnitType.Count)
				return GetDisplayUnit(b2d, CountUnit);
			string linear;
			int power;
			if (unitType != (int)eUnitType.Length || !SplitPower(aliases.Base(drngUnit), out linear, out power) || power != 1
				|| msrmntType < (int)eUnitType.Length || msrmntType > (int)eUnitType.Volume)
				return GetDisplayUnit(b2d, drngUnit);
			int p = msrmntType - 1;
			return GetDisplayUnit(b2d, p == 1 ? linear : linear + p.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Default size of a count mark, in the drawing unit (metres when it is unknown).</summary>
		public static double GetDefaultBlockMarkSize(string unit)
		{
			double f;
			return m_Linear.TryGetValue((unit ?? "").Trim(), out f) ? DefaultMarkSizeM / f : DefaultMarkSizeM;
		}
	}
}
