using System;
using System.Data;
using exnLib;
using exnMsrmnts2d;
using HostServices;

namespace exnMsrmntsBase
{
	/// <summary>
	/// A measurement object of the project: created new or loaded from the project's tables, changed
	/// in memory and written back by Save.
	/// </summary>
	public abstract partial class MsrmntBase
	{
		protected MsrmntBase(Guid operationId, IProjectDomainExt proj)
		{
			OperationId = operationId;
			Proj = proj;
		}

		public IProjectDomainExt Proj { get; private set; }

		public Guid OperationId { get; private set; }

		public MeasurementOpMode OperationMode { get; set; }

		/// <summary>
		/// A new measurement of the project (not stored until Save), on the given sheet of the given
		/// drawing (Guid.Empty for a non-drawing measurement). Its type is -1 until set.
		/// </summary>
		public static MsrmntBase AddMeasurement(Guid operationId, IProjectDomainExt proj, Guid drawingGID, Guid sheetGID,
			MsrmntClassType type, string actionCode, object doc, object layer)
		{
			return Msrmnt2d.CreateNew(operationId, proj, sheetGID, doc);
		}

		/// <summary>Loads a stored measurement; doc is the open sheet document it is drawn in (null when not needed).</summary>
		public static MsrmntBase LoadMeasurement(Guid operationId, IProjectDomainExt proj, Guid msrmntId, MsrmntClassType type,
			object doc = null, object layer = null)
		{
			return Msrmnt2d.Load(operationId, proj, msrmntId, doc);
		}
	}

	/// <summary>How a measurement is saved.</summary>
	public partial class MsrmntSaveParams
	{
		/// <summary>Tell the views (project MeasurementsChanged) after saving.</summary>
		public bool NotifyAfterSave { get; set; }
		/// <summary>The sheet document of the measurement changed too and has to be saved with it.</summary>
		public bool SaveMeasurementDoc { get; set; }
	}

	/// <summary>Where a duplicate goes.</summary>
	public class MsrmntDuplicateInfo
	{
		/// <summary>The sheet of the duplicate (Guid.Empty for a non-drawing measurement).</summary>
		public Guid ParentId { get; set; }
		/// <summary>The duplicate gets its own layer in the sheet, so its description must be unique on the sheet.</summary>
		public bool AddLayer { get; set; }
	}

	/// <summary>Columns of the measurement-to-work-item links (TblMeasurementWPs, TblMeasurementInstancesWPs).</summary>
	public enum MsrmntWPFields
	{
		ProjGID,
		MSRMNTGID,
		WPGID,
		Func,
		Value,
		ConvertToWPUnit,
		Params,
	}

	/// <summary>Columns of the measurement instances (TblMeasurementInstances).</summary>
	public enum MsrmntInstncFields
	{
		InstanceId,
		MIValue,
	}
}
