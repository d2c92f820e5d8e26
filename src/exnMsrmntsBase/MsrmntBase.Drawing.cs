using System;
using exnLib;
using exnMsrmnts2d;
using HostServices;
using VectorDraw.Professional.vdObjects;

namespace exnMsrmntsBase
{
	/// <summary>A measurement as the drawing mode hands it on (a stored or new measurement object).</summary>
	public interface IMsrmntBase
	{
	}

	public abstract partial class MsrmntBase : IMsrmntBase
	{
		/// <summary>
		/// The measurement that a layer of an open sheet belongs to (its MSRMNTGID XProperty), loaded
		/// with that sheet's document; null when the layer is no measurement's or the measurement is
		/// not in the project.
		/// </summary>
		public static IMsrmntBase GetMeasurement(IProjectDomainExt proj, vdLayer layer, Guid operationId)
		{
			Guid gid = Msrmnt2d.LayerMeasurementGID(layer);
			if (gid == Guid.Empty || proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", gid)).Length != 1)
				return null;
			return LoadMeasurement(operationId, proj, gid, MsrmntClassType.Measurement2d, layer.Document, layer);
		}
	}

	/// <summary>How a measurement is saved: with the undo action of the change (recorded once saved).</summary>
	public partial class MsrmntSaveParams
	{
		public IAction Action { get; set; }
	}
}
