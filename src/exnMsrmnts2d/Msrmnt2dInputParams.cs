using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using exnLib;

namespace exnMsrmnts2d
{
	/// <summary>How the line width of a measurement's figures is set.</summary>
	public enum LineMode
	{
		PredefinedFixed = 0,
		UserDefinedVariable = 1,
	}

	/// <summary>
	/// The values typed in the measurement dialog (bindable). Store keeps them, per drawing unit,
	/// for the next measurement of the session; Load brings them back.
	/// </summary>
	public class Msrmnt2dInputParams : INotifyPropertyChanged, IMsrmnt2dInputParams
	{
		private static readonly Dictionary<string, Msrmnt2dInputParams> m_Stored =
			new Dictionary<string, Msrmnt2dInputParams>(StringComparer.OrdinalIgnoreCase);

		public event PropertyChangedEventHandler PropertyChanged;
		// The dialog binds its editors to these values; Mono's Binding follows "<Name>Changed"
		// events only, not PropertyChanged.
		public event EventHandler CoefNum2dChanged, BlockVal2dChanged, Height2dChanged, Width2dChanged, SlopeAngle2dChanged, BaseOffset2dChanged, MarkBlockSize2dChanged;

		private double m_CoefNum2d, m_BlockVal2d, m_Height2d, m_Width2d, m_BaseOffset2d, m_MarkBlockSize2d, m_LineWidth;
		private string m_SlopeAngle2d = "";
		private int m_LineWeight, m_LinePosition, m_LineColorTransparency;
		private LineMode m_LineMode;

		private void Set<T>(ref T field, T value, EventHandler changed = null, [CallerMemberName] string name = "")
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			if (changed != null)
				changed(this, EventArgs.Empty);
		}

		/// <summary>The drawing unit the values are in.</summary>
		public string Unit { get; set; }
		public double CoefNum2d { get { return m_CoefNum2d; } set { Set(ref m_CoefNum2d, value, CoefNum2dChanged); } }
		public double BlockVal2d { get { return m_BlockVal2d; } set { Set(ref m_BlockVal2d, value, BlockVal2dChanged); } }
		public double Height2d { get { return m_Height2d; } set { Set(ref m_Height2d, value, Height2dChanged); } }
		public double Width2d { get { return m_Width2d; } set { Set(ref m_Width2d, value, Width2dChanged); } }
		public string SlopeAngle2d { get { return m_SlopeAngle2d; } set { Set(ref m_SlopeAngle2d, value ?? "", SlopeAngle2dChanged); } }
		public double BaseOffset2d { get { return m_BaseOffset2d; } set { Set(ref m_BaseOffset2d, value, BaseOffset2dChanged); } }
		public double MarkBlockSize2d { get { return m_MarkBlockSize2d; } set { Set(ref m_MarkBlockSize2d, value, MarkBlockSize2dChanged); } }
		public int LineWeight { get { return m_LineWeight; } set { Set(ref m_LineWeight, value); } }
		public LineMode LineMode { get { return m_LineMode; } set { Set(ref m_LineMode, value); } }
		public int LinePosition { get { return m_LinePosition; } set { Set(ref m_LinePosition, value); } }
		public int LineColorTransparency { get { return m_LineColorTransparency; } set { Set(ref m_LineColorTransparency, value); } }
		public double LineWidth { get { return m_LineWidth; } set { Set(ref m_LineWidth, value); } }

		public Msrmnt2dInputParams Clone()
		{
			Msrmnt2dInputParams c = (Msrmnt2dInputParams)MemberwiseClone();
			c.PropertyChanged = null;
			c.CoefNum2dChanged = c.BlockVal2dChanged = c.Height2dChanged = c.Width2dChanged = c.SlopeAngle2dChanged = c.BaseOffset2dChanged = c.MarkBlockSize2dChanged = null;
			return c;
		}

		/// <summary>Keeps the line settings and mark size for the next measurement in this unit.</summary>
		public void Store()
		{
			m_Stored[Unit ?? ""] = Clone();
		}

		/// <summary>
		/// The line settings and mark size stored for the unit (widths rounded to decimals); false,
		/// with nothing changed, when none are stored.
		/// </summary>
		public bool Load(string unit, int decimals)
		{
			Unit = unit;
			Msrmnt2dInputParams s;
			if (!m_Stored.TryGetValue(unit ?? "", out s))
				return false;
			LineMode = s.LineMode;
			LinePosition = s.LinePosition;
			LineColorTransparency = s.LineColorTransparency;
			LineWeight = s.LineWeight;
			LineWidth = Math.Round(s.LineWidth, decimals);
			MarkBlockSize2d = Math.Round(s.MarkBlockSize2d, decimals);
			return true;
		}
	}
}
