using System;
using System.Windows.Forms;

namespace norriVel.Host
{
	/// <summary>The start: does the application's part and opens the main window.</summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new Form { Text = "norriVel", Width = 1200, Height = 800 });
		}
	}
}
