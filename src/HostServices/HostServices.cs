namespace HostServices
{
	/// <summary>The class of a measurement object, which decides how MsrmntBase loads it.</summary>
	public enum MsrmntClassType
	{
		/// <summary>2-D measurement (Msrmnt2d); MSRMNTType 0..4.</summary>
		Measurement2d = 1,
		/// <summary>Measurement of the factory module; its MSRMNTType values start at 100.</summary>
		MsrmntFactory = 100,
		/// <summary>Factory measurement whose figures alternate between instances (MSRMNTType 101).</summary>
		MsrmntFactoryFigByFig = 101,
	}

	/// <summary>Job types of factory measurement instances.</summary>
	public enum MsrmntJobType
	{
		CumulativeDepthLength = 101,
		CumulativePlainDepthLength = 102,
		Height = 103,
	}

	/// <summary>What a sheet is opened for.</summary>
	public enum DrawingOperationMode
	{
		DrawingGUI,
		Measurements,
		ExecuteOperationInDocumentRead,
	}

	/// <summary>How an object of the project may be used.</summary>
	public enum ObjectUseMode
	{
		ReadOnlyReport,
		OpenForUse,
		ForEdit,
	}

	/// <summary>
	/// A kind of project data that the project services load or lock. DefDelimeter separates the
	/// ids in lists of keys.
	/// </summary>
	public sealed class DataItem
	{
		public const string DefDelimeter = ";";

		public static readonly DataItem Sheet = new DataItem("Sheet");
		public static readonly DataItem DrawingObject = new DataItem("DrawingObject");
		public static readonly DataItem QntTakeOffByWorkItemGID = new DataItem("QntTakeOffByWorkItemGID");
		public static readonly DataItem ProjMeasurementsLight = new DataItem("ProjMeasurementsLight");

		private readonly string m_Name;

		private DataItem(string name)
		{
			m_Name = name;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
