using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using exnLib;
using exnLib.exnServices;
using exnMediatorLib;
using exnMsrmntsBaseUI;
using exnProject;
using ILVSLib;

namespace norriVel.Host
{
	/// <summary>The start: does the application's part and opens the main window.</summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			// The module ends a command by throwing its message (ilLIB.MessageException): the application shows it.
			Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.Message, "norriVel");
			string file = args.Length > 0 ? args[0] : FindSample();
			if (file == null || !File.Exists(file))
			{
				Console.Error.WriteLine("No project file: " + (file ?? "data/Sample.xml not found") + "\nUsage: Host.exe [project file]");
				return 1;
			}
			ProjectDomain proj = ProjectDomain.Open(file);
			// The application library (custom measurements, units) travels in the project file.
			ExnAppServices.Lib = new AppLibrary(proj.Data);
			MainFrm frm = new MainFrm(proj);
			Application.Run(frm);
			return 0;
		}

		/// <summary>data/Sample.xml in the exe's folder or one above it, or in the current folder.</summary>
		private static string FindSample()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
			{
				string f = Path.Combine(d.FullName, "data", "Sample.xml");
				if (File.Exists(f))
					return f;
			}
			string cur = Path.Combine(Environment.CurrentDirectory, "data", "Sample.xml");
			return File.Exists(cur) ? cur : null;
		}
	}

	/// <summary>
	/// The application's main window: the module's panels as tabs on the left, the sheet area on
	/// the right, where the panels open sheets (MsrmntsBaseUIIntfc.OpenSheet).
	/// </summary>
	class MainFrm : Form, IMainFrmIntfc
	{
		private readonly ProjectDomain m_Proj;

		public MainFrm(ProjectDomain proj)
		{
			m_Proj = proj;
			Text = "norriVel - " + (proj.ProjTitle == "" ? Path.GetFileName(proj.FileName) : proj.ProjTitle);
			Size = new Size(1200, 800);
			ilLIB.MainForm = this;
			ilLIB.MainFrmIntfc = this;

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
			TabControl panels = new TabControl { Dock = DockStyle.Fill };
			TabControl sheets = new TabControl { Dock = DockStyle.Fill };
			split.Panel1.Controls.Add(panels);
			split.Panel2.Controls.Add(sheets);
			Controls.Add(split);
			split.SplitterDistance = 480;

			MediatorBase mediator = new MediatorBase(proj);
			ProjectUI ui = new ProjectUI(proj, mediator, panels, sheets);
			proj.ProjUI = ui;
			new Msrmnts2dUIIntf(mediator, proj);
			ui.OpeningProject = true;
			AddPanel(panels, mediator, ProjMdtrActions.FILLWBSTREE, "Work items");
			AddPanel(panels, mediator, ProjMdtrActions.FILLMUMWBSTREE, "MuM");
			AddPanel(panels, mediator, ProjMdtrActions.FILLMEASURETREE, "Measurements");
			// The panels fill themselves from the project when they are first shown.
			ui.OpeningProject = false;
		}

		/// <summary>The host keeps no panel layouts, so none is ever restored.</summary>
		public bool LayoutRestoredFromRegistry
		{
			get { return false; }
		}

		private static void AddPanel(TabControl panels, MediatorBase mediator, ProjMdtrActions action, string title)
		{
			Control panel = (Control)mediator.Exec(action, null);
			panel.Dock = DockStyle.Fill;
			TabPage page = new TabPage(title);
			page.Controls.Add(panel);
			panels.TabPages.Add(page);
		}

		/// <summary>Changes to the project are saved to its file when the user agrees.</summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel || !m_Proj.Data.HasChanges())
				return;
			DialogResult r = MessageBox.Show(this, "Save the changes to " + m_Proj.FileName + "?", Text, MessageBoxButtons.YesNoCancel);
			if (r == DialogResult.Yes)
				m_Proj.Save();
			e.Cancel = r == DialogResult.Cancel;
		}
	}
}
