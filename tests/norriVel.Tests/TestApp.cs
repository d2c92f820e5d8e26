using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using exnLib;
using exnLib.exnServices;
using exnMediatorLib;
using exnMsrmntsBaseUI;
using exnProject;
using ILVSLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norriVel.Tests
{
	/// <summary>
	/// The application as the start joins it, on a copy of data/ in a temporary folder: the project,
	/// the mediator, the project UI with its panel and sheet tabs, and Msrmnts2dUIIntf.
	/// </summary>
	internal sealed class TestApp : IDisposable, IMainFrmIntfc
	{
		public readonly string Folder;
		public readonly ProjectDomain Proj;
		public readonly MediatorBase Mediator;
		public readonly Form MainForm = new Form();
		public readonly TabControl Panels = new TabControl { Dock = DockStyle.Left };
		public readonly TabControl Sheets = new TabControl { Dock = DockStyle.Fill };

		public bool LayoutRestoredFromRegistry { get { return false; } }

		public TestApp()
		{
			string data = Path.GetDirectoryName(ModelTests.SampleFile);
			Folder = Path.Combine(Path.GetTempPath(), "norriVel.Tests." + Guid.NewGuid().ToString("N"));
			foreach (string f in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(Folder, f.Substring(data.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			Proj = ProjectDomain.Open(Path.Combine(Folder, "Sample.xml"));
			ExnAppServices.Lib = new AppLibrary(Proj.Data);
			ilLIB.MainForm = MainForm;
			ilLIB.MainFrmIntfc = this;
			MainForm.Controls.Add(Sheets);
			MainForm.Controls.Add(Panels);
			Mediator = new MediatorBase(Proj);
			Proj.ProjUI = new ProjectUI(Proj, Mediator, Panels, Sheets);
			new Msrmnts2dUIIntf(Mediator, Proj);
		}

		/// <summary>The panel the module gives for the action, shown on its own tab as the start shows it.</summary>
		public T Panel<T>(ProjMdtrActions action) where T : Control
		{
			T panel = (T)Mediator.Exec(action, null);
			TabPage page = new TabPage(action.ToString());
			panel.Dock = DockStyle.Fill;
			page.Controls.Add(panel);
			Panels.TabPages.Add(page);
			Panels.SelectedTab = page;
			if (!MainForm.Visible)
				MainForm.Show();
			panel.CreateControl();
			return panel;
		}

		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c as T ?? Find<T>(c);
				if (found != null)
					return found;
			}
			return null;
		}

		public static TreeListNode NodeByKey(TreeList tl, object key)
		{
			TreeListNode n = tl.FindNodeByKeyID(key);
			Assert.NotNull(n);
			return n;
		}

		/// <summary>Raises a control's event as a user's action would (OnDoubleClick, OnKeyDown ...).</summary>
		public static void Raise(Control c, string onMethod, EventArgs e)
		{
			typeof(Control).GetMethod(onMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e });
		}

		public void Dispose()
		{
			MainForm.Dispose();
			MsrmntsBaseUIIntfc.SetCurDoc(null, null);
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
