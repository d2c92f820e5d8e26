// Plain stand-in for the application's drawing-properties subsystem: a dialog of the drawing's
// title and unit and of the sheet's title and read-only flag, written back to the project's
// Drawings and Sheets rows (the views are told that the data changed and refresh).
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using exnLib;
using exnProject;
using ILVSLib;
using ILVSLib.Notifications;

namespace bririzoDrawings
{
	public static class DrawingProperties
	{
		/// <summary>Edits the drawing and sheet named in prms ("DrawingGID=...;SheetGID=..."); either may be absent.</summary>
		public static void Edit(Guid operationId, IProjectDomainExt proj, string prms)
		{
			// The two GUIDs are read independently from prms, using semicolon-separated tokens, so
			// a drawing may be edited without a sheet or the other way round.
			Guid drawingGID = ilLIB.GetGuid(ilLIB.ReadToken("DrawingGID", prms, ";"));
			Guid sheetGID = ilLIB.GetGuid(ilLIB.ReadToken("SheetGID", prms, ";"));
			// Drawings is reached through the concrete ProjectDomain, so proj must be one or the
			// cast throws InvalidCastException. Sheets is on the interface itself. FirstOrDefault
			// turns "no matching row" into null.
			DataRow drawing = ((ProjectDomain)proj).Drawings.Select(string.Format("DRNGGID = '{0}'", drawingGID)).FirstOrDefault();
			DataRow sheet = proj.Sheets.Select(string.Format("SheetGID = '{0}'", sheetGID)).FirstOrDefault();
			// With neither row found there is nothing to edit, so no dialog opens and no
			// notification is sent.
			if (drawing == null && sheet == null)
				return;
			using (Form f = new Form())
			{
				f.Text = "Drawing properties";
				f.StartPosition = FormStartPosition.CenterParent;
				f.FormBorderStyle = FormBorderStyle.FixedDialog;
				f.MinimizeBox = f.MaximizeBox = false;
				f.ShowInTaskbar = false;
				f.AutoSize = true;
				f.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				TableLayoutPanel tbl = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Padding = new Padding(8), Dock = DockStyle.Fill };
				// AddText disables any box whose row is null. A missing drawing or sheet therefore
				// shows its fields empty and greyed out, and the code below writes back only the
				// rows that exist.
				TextBox title = AddText(tbl, "Drawing title", drawing, "DRNGTitle");
				TextBox unit = AddText(tbl, "Drawing unit", drawing, "DRNGUnit");
				TextBox sheetTitle = AddText(tbl, "Sheet title", sheet, "SheetTitle");
				// The file name is shown for reference only: the box is read-only and its text is
				// never written back.
				TextBox file = AddText(tbl, "Sheet file", sheet, "SheetFile");
				file.ReadOnly = true;
				// The box starts ticked only when the column holds a boxed true. DBNull, or a
				// value of any other type, reads as unticked.
				CheckBox readOnly = new CheckBox { Text = "Sheet is read-only", AutoSize = true, Enabled = sheet != null, Checked = sheet != null && sheet["SheetReadOnly"] is bool && (bool)sheet["SheetReadOnly"] };
				tbl.Controls.Add(readOnly);
				tbl.SetColumnSpan(readOnly, 2);
				FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				// Both buttons carry a DialogResult, so a click closes the modal form with that
				// result without any handler. AcceptButton and CancelButton map Enter and Esc to
				// them.
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.Add(cancel);
				buttons.Controls.Add(ok);
				tbl.Controls.Add(buttons);
				tbl.SetColumnSpan(buttons, 2);
				f.Controls.Add(tbl);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				// Any result but OK, including closing the window, leaves the rows untouched and
				// skips the notifications.
				if (f.ShowDialog() != DialogResult.OK)
					return;
				if (drawing != null)
				{
					drawing["DRNGTitle"] = title.Text.Trim();
					drawing["DRNGUnit"] = unit.Text.Trim();
				}
				if (sheet != null)
				{
					sheet["SheetTitle"] = sheetTitle.Text.Trim();
					sheet["SheetReadOnly"] = readOnly.Checked;
				}
			}
			// These are reached only after OK. The domain change is announced first, then the
			// views are asked to refresh.
			NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.DataHasChanged, proj.ProjGID, null));
			NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.RefreshViews, proj.ProjGID, new pncRefreshViewsInfo(true)));
		}

		/// <summary>
		/// Adds a caption label and then the text box as the next two cells of the two-column
		/// table, so each call fills exactly one row. The box's text is the column value turned
		/// into a string by o2s.
		/// </summary>
		private static TextBox AddText(TableLayoutPanel tbl, string caption, DataRow row, string column)
		{
			TextBox t = new TextBox { Width = 260, Enabled = row != null, Text = row == null ? "" : ilLIB.o2s(row[column]) };
			tbl.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
			tbl.Controls.Add(t);
			return t;
		}
	}
}
