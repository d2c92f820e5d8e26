// Plain stand-in for the application's sheet analysis screen: the analysis grid (as
// MeasurementAnalysisFrm) of every measurement drawn on the sheet.
using System;
using System.Linq;
using exnLib;
using VectorDraw.Professional.vdObjects;

namespace exnMsrmnts2d
{
	public class MeasurementsAnalysisFrm : MeasurementAnalysisFrm
	{
		public MeasurementsAnalysisFrm(IProjectDomainExt proj, vdDocument doc)
			: base(proj, doc.Layers.Select(Msrmnt2d.LayerMeasurementGID).Where(g => g != Guid.Empty).ToList(), "Measurements analysis")
		{
		}
	}
}
