// Plain stand-in for the application's measurement analysis screen: a grid of the measurement's
// instances (or of the instances of the measurements of a work item) with their quantities and
// values, and a total row per measurement.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using exnLib;
using exnProject;
using ILVSLib;

namespace exnMsrmnts2d
{
	public class MeasurementAnalysisFrm : Form
	{
		/// <summary>The measurement's analysis, or, with Guid.Empty for it, that of the work item's measurements.</summary>
		public MeasurementAnalysisFrm(IProjectDomainExt proj, Guid wpGID, Guid msrmntGID)
			: this(proj, msrmntGID != Guid.Empty ? new[] { msrmntGID } : WPMeasurements(proj, wpGID), "Measurement analysis")
		{
		}

		protected MeasurementAnalysisFrm(IProjectDomainExt proj, IEnumerable<Guid> msrmntIds, string caption)
		{
			SetUpGrid(this, caption, AnalysisTable(proj, msrmntIds));
			Button close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
			Controls.Add(close);
			CancelButton = close;
		}

		/// <summary>The window of a read-only grid of the rows given (this screen and the measurement images screen).</summary>
		internal static void SetUpGrid(Form frm, string caption, object rows)
		{
			frm.Text = caption;
			frm.StartPosition = FormStartPosition.CenterParent;
			frm.Size = new System.Drawing.Size(760, 460);
			frm.ShowInTaskbar = false;
			frm.Controls.Add(new DataGridView
			{
				Dock = DockStyle.Fill,
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
				DataSource = rows,
			});
		}

		private static IEnumerable<Guid> WPMeasurements(IProjectDomainExt proj, Guid wpGID)
		{
			DataTable links = (DataTable)proj.MdtrExec(ProjMdtrActions.GetMsrmntWPs, null);
			return links.Select(string.Format("WPGID = '{0}'", wpGID)).Select(r => (Guid)r["MSRMNTGID"]).Distinct().ToList();
		}

		/// <summary>One row per instance of each measurement (in order), then the measurement's total row.</summary>
		private static DataTable AnalysisTable(IProjectDomainExt proj, IEnumerable<Guid> msrmntIds)
		{
			DataTable t = new DataTable("Analysis");
			t.Columns.Add("Measurement", typeof(string));
			t.Columns.Add("Instance", typeof(string));
			t.Columns.Add("Description", typeof(string));
			t.Columns.Add("Sign", typeof(string));
			foreach (string c in new[] { "Count", "Length", "Area", "Value" })
				t.Columns.Add(c, typeof(double));
			t.Columns.Add("Unit", typeof(string));
			DataTable instances = ((ProjectDomain)proj).Data.Tables[ProjectDomain.TblMeasurementInstances];
			foreach (Guid id in msrmntIds)
			{
				DataRow m = proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", id)).FirstOrDefault();
				if (m == null)
					continue;
				string descr = ilLIB.o2s(m["MSRMNTDescr"]), unit = ilLIB.o2s(m["MSRMNTUnit"]);
				foreach (DataRow i in instances.Select(string.Format("MSRMNTGID = '{0}'", id), "InstanceId"))
					t.Rows.Add(descr, i["InstanceId"].ToString(), i["MIDescr"], i["MISign"] is int && (int)i["MISign"] != 1 ? "-" : "+",
						i["MICount"], i["MILength"], i["MIArea"], i["MIValue"], unit);
				t.Rows.Add(descr, "Total", ilLIB.o2s(m["MSRMNTExpr"]), "", m["MSRMNTCount"], m["MSRMNTLength"], m["MSRMNTArea"], m["MSRMNTValue"], unit);
			}
			return t;
		}
	}
}
