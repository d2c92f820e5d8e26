using System.Data;
using VectorDraw.Professional.vdObjects;

namespace exnMsrmnts2d
{
	/// <summary>What the panels ask of the active 2-D measurement module (IProjectUI.ActiveModule).</summary>
	public interface IProjectModuleMsrmnts2dUI
	{
		/// <summary>The document of the sheet shown (null when none is open).</summary>
		vdDocument CurDoc { get; }
		/// <summary>Whether measurements may be drawn and changed in the shown sheet.</summary>
		bool CurDocIsEditable { get; }
		/// <summary>Whether copied measurements can be pasted into the shown sheet.</summary>
		bool CanPaste { get; }
		/// <summary>Copies the measurements visible in the shown sheet.</summary>
		void CopyVisible();
		/// <summary>Pastes the copied measurements into the shown sheet, or only their values as text.</summary>
		void PasteMeasurements(bool asText);
		/// <summary>Sums a column over the rows of the measurements visible in the shown sheet.</summary>
		void SumVisibleMeasurements(DataTable tbl, string column);
	}
}
