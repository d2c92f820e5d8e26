using System;
using System.IO;
using ILStandardLIB;
using VectorDraw.Professional.vdPrimaries;

namespace exnLib
{
	/// <summary>Application-wide names and folders, and plain reads of extended properties.</summary>
	public static class exnLibExt
	{
		/// <summary>Name of the main window's resource container, which panels are localized from.</summary>
		public const string RsrcMainFrmName = "MainFrm";

		private const string CountBlocksFolder = "CountBlocks";
		private static string m_CountBlocksPath;

		/// <summary>
		/// The folder of the count-mark blocks: one drawing file per block, named after the block
		/// (data/CountBlocks/*.vdml). It is the first "data/CountBlocks" or "CountBlocks" folder
		/// found from the program's folder upwards; without one, an empty "CountBlocks" folder is
		/// made beside the program.
		/// </summary>
		public static string CountBlocksPath
		{
			get
			{
				if (m_CountBlocksPath != null && Directory.Exists(m_CountBlocksPath))
					return m_CountBlocksPath;
				string start = ilStandardLIB.ExecutingAssemblyFolder;
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					foreach (string f in new[] { Path.Combine(d.FullName, "data", CountBlocksFolder), Path.Combine(d.FullName, CountBlocksFolder) })
						if (Directory.Exists(f))
							return m_CountBlocksPath = f;
				}
				m_CountBlocksPath = Path.Combine(start, CountBlocksFolder);
				Directory.CreateDirectory(m_CountBlocksPath);
				return m_CountBlocksPath;
			}
		}

		/// <summary>The value of an extended property as text; "" when the object or the property is missing.</summary>
		public static string XPropValStr(vdPrimary obj, string name)
		{
			vdXProperty p = obj == null ? null : obj.XProperties.FindName(name);
			object v = p == null ? null : p.Value;
			return v == null ? "" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
