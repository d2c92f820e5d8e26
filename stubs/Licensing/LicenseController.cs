// Stand-in for the application's licence check: there is no licence here, so it refuses every
// feature and says no to every product question. No key, setting or date can make it pass.
namespace Licensing
{
	/// <summary>
	/// The product questions asked of the licence. This build holds no licensed product.
	/// </summary>
	public sealed class LicenseInfo
	{
		internal LicenseInfo()
		{
		}

		public bool IsAMPProduct { get { return false; } }
		public bool IsAMPHYMProduct { get { return false; } }
		public bool IsAMPKHYMProduct { get { return false; } }
	}

	public static class LicenseController
	{
		// Feature names asked for by the module.
		public const string dwg = "dwg";
		public const string WPs = "WPs";
		public const string MultipleWPsPerMsrmnt = "MultipleWPsPerMsrmnt";
		public const string NonDrgnMeasurement = "NonDrgnMeasurement";
		public const string CopyMsrmnt = "CopyMsrmnt";
		public const string CopyMsrmnts = "CopyMsrmnts";
		public const string DrgnTools = "DrgnTools";
		public const string CustomMeasurements = "CustomMeasurements";

		private static readonly LicenseInfo m_LicCtrl = new LicenseInfo();

		public static LicenseInfo LicCtrl { get { return m_LicCtrl; } }

		/// <summary>
		/// No licence is held, so no feature is supported.
		/// </summary>
		public static bool FeatureSupported(string feature)
		{
			return false;
		}
	}
}
