/*
 * Tests the measurement model without any UI, opening the sample project from data/Sample.xml in
 * every test so that edits never leak between tests. Instance wraps one instance row of a
 * Msrmnt2d. EnableParam decides which parameters are editable from the measurement type, the
 * instance's job type and the MIData tokens. GetInstanceValues parses those tokens into Height,
 * Width, BlockVal and BaseOffset, and SetInstanceValues writes edited values back only where they
 * changed. The last test saves a changed project to a temporary file and opens it again.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using exnLib;
using exnLib.exnServices;
using exnMsrmnts2d;
using exnMsrmntsBase;
using exnProject;
using HostServices;
using ILVSLib;
using Xunit;

namespace norriVel.Tests
{
	/// <summary>The project model on the sample project: Instance rules and the file round trip.</summary>
	public class ModelTests
	{
		/// <summary>
		/// Walks up from the test binaries' folder through each parent until data/Sample.xml
		/// exists, so the tests run from any output depth; it throws once the root has been passed.
		/// </summary>
		internal static string SampleFile
		{
			get
			{
				for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
				{
					string f = Path.Combine(d.FullName, "data", "Sample.xml");
					if (File.Exists(f))
						return f;
				}
				throw new FileNotFoundException("data/Sample.xml not found above " + AppDomain.CurrentDomain.BaseDirectory);
			}
		}

		internal static ProjectDomain OpenSample()
		{
			ProjectDomain proj = ProjectDomain.Open(SampleFile);
			// Replaces the shared ExnAppServices.Lib with a library over this project's data, so
			// that static always reflects the sample opened most recently.
			ExnAppServices.Lib = new AppLibrary(proj.Data);
			return proj;
		}

		/// <summary>
		/// Deterministic sample GUIDs: kind times 0x11111111 fills the first group and n the last,
		/// so Id(7, 3) is 77777777-0000-4000-8000-000000000003. From kind 8 the int product wraps
		/// negative, but x8 still prints its two's-complement digits, so Id(8, 1) starts with
		/// 88888888.
		/// </summary>
		internal static Guid Id(int kind, int n)
		{
			return new Guid(string.Format("{0:x8}-0000-4000-8000-{1:x12}", kind * 0x11111111, n));
		}

		/// <summary>A new measurement of the given type with one instance (number 1) of the given job type and data.</summary>
		private static Msrmnt2d MeasurementWithInstance(ProjectDomain proj, int type, int jobType, string data)
		{
			// Every type except Project is placed on sheet Id(5, 1); a Project measurement gets no
			// sheet.
			Msrmnt2d m = (Msrmnt2d)MsrmntBase.AddMeasurement(proj.OperationId, proj, Guid.Empty, type == (int)eMsrmntBase.Project ? Guid.Empty : Id(5, 1),
				MsrmntClassType.Measurement2d, "B003", null, null);
			m.MSRMNTType = type;
			// Instance 1 is requested with true, and its job type and MIData are then set
			// directly, so each case controls exactly what EnableParam or SetInstanceValues sees.
			DataRow r = m.MeasurementInstanceRow(1, true);
			r["MIJobType"] = jobType;
			r["MIData"] = data;
			return m;
		}

		/// <summary>
		/// Each case gives the measurement type, the job type, the MIData token string, the
		/// parameter asked about and whether it should be editable.
		/// </summary>
		[Theory]
		[InlineData(0, 1, "Height=2", "Height", false)]              // non-drawing: nothing editable
		[InlineData(1, 1, "", "Height", true)]                       // count follows the volume rules
		[InlineData(1, 1, "", "Volume", false)]
		[InlineData(2, 9, "Length=1.5", "Length", true)]             // length by counting objects
		[InlineData(2, 9, "Length=?", "Length", false)]              // a "?" token is never editable
		[InlineData(2, 9, "Length=1.5", "Height", false)]
		[InlineData(2, 4, "ExtraLen=?", "Length", false)]            // other length jobs
		[InlineData(3, 3, "Height=2.8;BaseOffset=", "Height", true)] // area perpendicular to the drawing
		[InlineData(3, 3, "BaseOffset=", "Height", false)]           // ... Height only with its token
		[InlineData(3, 3, "Height=2.8;BaseOffset=", "BaseOffset", true)]
		[InlineData(3, 10, "Area=1.89", "Area", true)]               // area by counting
		[InlineData(3, 10, "Area=1.89", "Height", false)]
		[InlineData(3, 1, "Slope=0.3;BaseOffset=", "Slope", true)]   // area on the drawing level
		[InlineData(3, 1, "Slope=0.3;BaseOffset=", "Height", false)]
		[InlineData(4, 3, "Width=0.3;Height=0.5;BaseOffset=", "Width", true)] // volume of a linear item
		[InlineData(4, 5, "Volume=2", "Volume", true)]               // volume by counting
		[InlineData(4, 5, "Volume=?", "Volume", false)]
		[InlineData(4, 1, "Height=0.2;BaseOffset=", "Width", false)] // volume on the drawing level
		[InlineData(4, 1, "Height=0.2;BaseOffset=", "Height", true)]
		public void EnableParamFollowsTypeJobAndData(int type, int jobType, string data, string param, bool expected)
		{
			Msrmnt2d m = MeasurementWithInstance(OpenSample(), type, jobType, data);
			Assert.Equal(expected, new Instance(m).EnableParam(1, param));
		}

		[Theory]
		[InlineData(3, 2, 0, 1.89, 0, 0)]      // openings: Area=1.89 (BlockVal's token follows the type)
		[InlineData(5, 2, 0.5, 0, 0.3, 0)]     // beam: Width=0.3;Height=0.5
		public void GetInstanceValuesReadsTheSampleInstances(int msrmnt, int instanceNo, double height, double blockVal, double width, double baseOffset)
		{
			ProjectDomain proj = OpenSample();
			Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(proj.OperationId, proj, Id(7, msrmnt), MsrmntClassType.Measurement2d);
			DataRow r = m.MeasurementInstanceRow(instanceNo, false);
			// src is filled from the stored instance row, and GetInstanceValues copies its text
			// fields and parses the numbers from its Data tokens.
			Instance src = new Instance(m) { Id = instanceNo, Descr = (string)r["MIDescr"], Sign = (int)r["MISign"], Data = m.MIData(instanceNo), Params = (string)r["MIParams"] };
			Instance inst = new Instance(m);
			inst.GetInstanceValues(src);
			Assert.Equal(src.Descr, inst.Descr);
			Assert.Equal(src.Sign, inst.Sign);
			// Six decimals absorb the parsing of decimal text into doubles.
			Assert.Equal(height, inst.Height, 6);
			Assert.Equal(blockVal, inst.BlockVal, 6);
			Assert.Equal(width, inst.Width, 6);
			Assert.Equal(baseOffset, inst.BaseOffset, 6);
		}

		[Fact]
		public void GetInstanceValuesLoadsTheCustomParameters()
		{
			ProjectDomain proj = OpenSample();
			Msrmnt2d m = (Msrmnt2d)MsrmntBase.LoadMeasurement(proj.OperationId, proj, Id(7, 3), MsrmntClassType.Measurement2d);
			Instance inst = new Instance(m);
			// Params holds code=value pairs separated by ';'; they become ParamsTbl rows in their
			// order, and PrepareMeasurementParams turns the table back into the identical string.
			inst.GetInstanceValues(new Instance(m) { Id = 1, Data = m.MIData(1), Params = "H=3.1;T=0.25" });
			Assert.Equal(new[] { "H", "T" }, inst.ParamsTbl.Rows.Cast<DataRow>().Select(r => r["Code"].ToString()).ToArray());
			Assert.Equal(3.1, ilLIB.s2d(inst.ParamsTbl.Rows[0]["Value"].ToString()), 6);
			Assert.Equal("H=3.1;T=0.25", m.PrepareMeasurementParams(inst.ParamsTbl));
		}

		/// <summary>
		/// Each case gives the type, the job, the starting data, the token to change, the new value
		/// and whether SetInstanceValues should report a change.
		/// </summary>
		[Theory]
		[InlineData(0, 1, "Height=2", "Height", 5.0, false)]                   // non-drawing: nothing written
		[InlineData(2, 9, "Length=1.5", "Length", 2.5, true)]                  // BlockVal goes to Length
		[InlineData(2, 9, "Length=1.5", "Length", 1.5, false)]                 // same value: Data kept
		[InlineData(3, 3, "Height=2.8;BaseOffset=", "Height", 3.0, true)]
		[InlineData(3, 10, "Area=1.89", "Area", 2.0, true)]                    // BlockVal goes to Area
		[InlineData(4, 3, "Width=0.3;Height=0.5;BaseOffset=", "Width", 0.4, true)]
		[InlineData(4, 5, "Volume=2", "Volume", 3.0, true)]                    // BlockVal goes to Volume
		public void SetInstanceValuesWritesEnabledChangedTokens(int type, int jobType, string data, string token, double value, bool changed)
		{
			Msrmnt2d m = MeasurementWithInstance(OpenSample(), type, jobType, data);
			Instance inst = new Instance(m);
			// Both instances read the same starting data; only edited is then changed, and inst
			// takes its values from it.
			inst.GetInstanceValues(new Instance(m) { Id = 1, Data = data, Params = "" });
			Instance edited = new Instance(m);
			edited.GetInstanceValues(new Instance(m) { Id = 1, Data = data, Params = "" });
			switch (token)
			{
				case "Height": edited.Height = value; break;
				case "Width": edited.Width = value; break;
				// Any token other than Height or Width travels in BlockVal, whose token name
				// follows the type and job, as the Length, Area and Volume cases show.
				default: edited.BlockVal = value; break;
			}
			// On a reported change the token in inst.Data must parse to the new value; otherwise
			// Data must remain exactly the starting string.
			Assert.Equal(changed, inst.SetInstanceValues(edited));
			if (changed)
				Assert.Equal(value, ilLIB.s2d(ilLIB.ReadToken(token, inst.Data, ";")), 6);
			else
				Assert.Equal(data, inst.Data);
		}

		/// <summary>Saving the project (what closing the start's window offers) writes every table and a change, and opens back.</summary>
		[Fact]
		public void ProjectFileRoundTripKeepsTablesAndChanges()
		{
			ProjectDomain proj = OpenSample();
			proj.WBS.Select("WPGID = '" + Id(2, 2) + "'").Single()["WPDescr"] = "Walls changed";
			// A unique temporary name keeps repeated runs apart, and the finally deletes the file
			// even when an assertion fails.
			string file = Path.Combine(Path.GetTempPath(), "norriVel-roundtrip-" + Guid.NewGuid() + ".xml");
			try
			{
				proj.SaveAs(file);
				ProjectDomain back = ProjectDomain.Open(file);
				// Each table is looked up by name in the reopened project and must keep its row
				// count.
				foreach (DataTable t in proj.Data.Tables)
					Assert.Equal(t.Rows.Count, back.Data.Tables[t.TableName].Rows.Count);
				Assert.Equal("Walls changed", back.WBS.Select("WPGID = '" + Id(2, 2) + "'").Single()["WPDescr"]);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
