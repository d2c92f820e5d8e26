// Plain stand-in for the application's label-sheet subsystem (labels of measurement figures):
// each labelled figure gets one text label, the measurement's label (or description) and,
// when asked, its value and unit, placed at the middle of the figure. The label's MarkName is the
// measurement's label (or description), which the label search looks for.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using exnProject;
using ILVSLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;

namespace exnMsrmnts2d
{
	/// <summary>
	/// Labels of measurement figures. A label is an insert of the block "MlLabel" on the figure's
	/// layer, with XProps KeyMark = 1, MarkName = its text and MainLrFigId = the figure's handle.
	/// </summary>
	public class MlLabelSheet
	{
		private const string LabelBlock = "MlLabel";
		private const string LabelTag = "LABEL";

		/// <summary>Text height of new labels (drawing units), set by MlPropertiesFrm.</summary>
		public static double LabelHeight = 0.3;
		/// <summary>The labels show the measurement's value and unit after its name.</summary>
		public static bool ShowValue = true;

		private readonly ProjectDomain m_Proj;

		public MlLabelSheet(ProjectDomain proj)
		{
			m_Proj = proj;
		}

		/// <summary>Labels the measurement figures of the selection (all of the document's when the selection is empty), replacing their old labels; the sheet is written.</summary>
		public void SetDocLabels(vdDocument doc, vdSelection sel)
		{
			IEnumerable<vdFigure> figs = sel != null && sel.Count > 0 ? sel : (IEnumerable<vdFigure>)doc.Model.Entities;
			foreach (vdFigure fig in figs.Where(IsLabelled).ToList())
			{
				DeleteLabels(fig);
				vdInsert lbl = new vdInsert(doc, GetBlock(doc), fig.BoundingBox.MidPoint, 0, LabelHeight, LabelHeight, 1);
				lbl.Layer = fig.Layer;
				lbl.XProperties.Add("KeyMark").Value = 1;
				lbl.XProperties.Add("MainLrFigId").Value = fig.HandleId;
				SetText(lbl, fig);
				doc.Model.Entities.AddItem(lbl);
			}
			doc.ClearEraseItems();
			doc.SaveAs(doc.FileName);
		}

		/// <summary>Removes every label of the document and writes the sheet.</summary>
		public void ClearDocLabels(vdDocument doc)
		{
			foreach (vdFigure f in doc.Model.Entities)
				if (IsLabel(f))
					f.Deleted = true;
			doc.ClearEraseItems();
			doc.SaveAs(doc.FileName);
		}

		/// <summary>Brings the labels of the selected figures to their figures' new middle and current values.</summary>
		public void ModifySelectionLabels(vdSelection sel)
		{
			foreach (vdFigure fig in sel)
				foreach (vdInsert lbl in Labels(fig))
				{
					gPoint from = lbl.InsertionPoint, to = fig.BoundingBox.MidPoint;
					Matrix m = new Matrix();
					m.TranslateMatrix(to.x - from.x, to.y - from.y, 0);
					lbl.Transform(m);
					SetText(lbl, fig);
				}
		}

		private static bool IsLabel(vdFigure f)
		{
			return f is vdInsert && !f.Deleted && f.XProperties.FindName("MainLrFigId") != null && f.XProperties.FindName("KeyMark") != null;
		}

		/// <summary>A figure of a measurement's instance (not a label, parameter or multiline aux figure).</summary>
		private static bool IsLabelled(vdFigure f)
		{
			return !f.Deleted && Msrmnt2d.LayerMeasurementGID(f.Layer) != Guid.Empty && Msrmnt2d.FigInstance(f) > 0
				&& f.XProperties.FindName("ParamFig") == null && !IsLabel(f);
		}

		private static IEnumerable<vdInsert> Labels(vdFigure fig)
		{
			if (fig.Document == null)
				return new vdInsert[0];
			return fig.Document.Model.Entities.Where(f => IsLabel(f) && Convert.ToUInt64(f.XProperties.FindName("MainLrFigId").Value) == fig.HandleId).Cast<vdInsert>().ToList();
		}

		private static void DeleteLabels(vdFigure fig)
		{
			foreach (vdInsert lbl in Labels(fig))
				lbl.Deleted = true;
		}

		/// <summary>The block of labels: one attribute at its origin, of height 1 (the insert scales it).</summary>
		private static vdBlock GetBlock(vdDocument doc)
		{
			vdBlock b = doc.Blocks.FindName(LabelBlock);
			if (b != null)
				return b;
			b = new vdBlock(doc, LabelBlock);
			doc.Blocks.Add(b);
			vdAttribDef def = new vdAttribDef();
			def.SetUnRegisterDocument(doc);
			def.setDocumentDefaults();
			def.Layer = doc.GetLayer("0", true);
			def.TagString = LabelTag;
			def.Height = 1;
			def.InsertionPoint = new gPoint();
			b.Entities.AddItem(def);
			return b;
		}

		private void SetText(vdInsert lbl, vdFigure fig)
		{
			DataRow[] rows = m_Proj.Msrmnts2d().Select(string.Format("MSRMNTGID = '{0}'", Msrmnt2d.LayerMeasurementGID(fig.Layer)));
			if (rows.Length != 1)
				return;
			DataRow r = rows[0];
			string name = ilLIB.o2s(r["MSRMNTLabel"]);
			if (name == "")
				name = ilLIB.o2s(r["MSRMNTDescr"]);
			string text = name;
			if (ShowValue)
				text += " = " + (r["MSRMNTValue"] is double ? (double)r["MSRMNTValue"] : 0).ToStr() + " " + ilLIB.o2s(r["MSRMNTUnit"]);
			lbl.XProperties.Add("MarkName").Value = name;
			foreach (vdAttrib a in lbl.Attributes)
				if (a.TagString == LabelTag)
					a.ValueString = text.Trim();
		}
	}
}
