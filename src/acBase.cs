/*
 * Counts figures in a VectorDraw document: inserts of a chosen block, or texts that match search
 * text, optionally limited to one rectangle on the search-area layer. acvBase holds the document,
 * the owning form, the found list and the layer helpers. acvBlocks implements both searches. Block
 * counting hooks the draw event, zooms and redraws so each drawn insert passes through the
 * handler, then unhooks. Text search walks the layout entities recursively into inserts. Each hit
 * is stored once as an acvInsertInfo, and acvBlockInfo builds the block list, including blocks of
 * external references.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using exnLib;
using VectorDraw.Geometry;
using VectorDraw.Professional.Constants;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Serialize;

namespace norriVel
{
	public class acvBase
	{
		protected vdDocument m_Doc;
		protected AutoCountVectorExFrm m_CountVectorFrm;

		/// <summary>
		/// Reads 0 while m_Inserts is still null; AddElement needs the list to be assigned first.
		/// </summary>
		public int m_TotalIns
		{
			get
			{
				if (m_Inserts == null) return 0;
				return m_Inserts.Count;
			}
		}

		public bool SkipModifyingObjectEvent = false;

		public List<acvInsertInfo> m_Inserts = null;
		public vdFigure m_SelectedFigure = null;

		public acvBase(AutoCountVectorExFrm frm, vdDocument doc)
		{
			m_CountVectorFrm = frm; m_Doc = doc;
		}

		/// <summary>
		/// Looks the layer up by the enum's name and creates it on first use. Colour and weight are
		/// only set at creation, so an existing layer keeps its own style.
		/// </summary>
		public vdLayer Layer(SearchLayers lrCode)
		{
			var ret = m_Doc.Layers.FindName(lrCode.ToString());
			if (ret == null)
			{
				ret = m_Doc.GetLayer(lrCode.ToString(), true);
				// The enum value minus one indexes this five-entry array, so codes must run 1 to
				// 5. Codes 1 and 5 both take the form's mark colour.
				var clrAr = new[] { m_CountVectorFrm.Color4Mark, System.Drawing.Color.Blue, System.Drawing.Color.Red, System.Drawing.Color.DeepSkyBlue, m_CountVectorFrm.Color4Mark };
				ret.PenColor = new vdColor(clrAr[(int)lrCode - 1]);
				switch (lrCode)
				{
					case SearchLayers.SearchArea:
						ret.LineWeight = VdConstLineWeight.LW_100;
						ret.LineType = m_Doc.LineTypes.FindName("DASHED0");
						break;
					case SearchLayers.CurrentObject:
						ret.LineWeight = VdConstLineWeight.LW_50;
						break;
				}
			}
			return ret;
		}

		protected vdRect GetSearchRegion()
		{
			// The region is the first object referenced on the search-area layer. The result is
			// null when the layer is empty or that object is not a vdRect.
			if (Layer(SearchLayers.SearchArea).GetReferenceObjects().Count > 0) return Layer(SearchLayers.SearchArea).GetReferenceObjects()[0] as vdRect;
			return null;
		}

		protected bool FigInsideSearchRegion(vdFigure fig)
		{
			var reg = GetSearchRegion();
			// Tests only the figure's bounding-box midpoint. "== true" turns a missing region into
			// false.
			return reg?.BoundingBox.PointInBox(fig.BoundingBox.MidPoint) == true;
		}



		public void DeleteSearchRegion()
		{
			ClearFigureMark();
			var rect = GetSearchRegion();
			if (rect != null)
			{
				try
				{
					// The flag marks these edits as internal for the time they run; finally resets
					// it even if the redraw or search throws.
					SkipModifyingObjectEvent = true;
					rect.Deleted = true;
					m_Doc.ClearEraseItems();
					m_Doc.Redraw(true);
					// Once the region is gone, the form is asked to search again.
					m_CountVectorFrm.DoSearch(false);
				}
				finally { SkipModifyingObjectEvent = false; }
			}
		}

		public bool ClearFigureMark()
		{
			var layer = Layer(SearchLayers.CurrentObject);
			if (layer.GetReferenceObjects().Count > 0)
			{
				try
				{
					SkipModifyingObjectEvent = true;
					layer.Clear();
				}
				finally { SkipModifyingObjectEvent = false; }
				m_Doc.ClearEraseItems();
				// Returns true only when there was a mark to remove.
				return true;
			}
			return false;
		}

		protected void AddElement(vdFigure fig, gPoint pt)
		{
			// Duplicates are detected by reference, so a figure hit twice keeps the point from its
			// first hit.
			if (!m_Inserts.Any(e => e.ObjectCounted == fig)) m_Inserts.Add(new acvInsertInfo(fig, pt));
		}

		/// <summary>
		/// Empty defaults; acvBlocks overrides all four.
		/// </summary>
		public virtual void OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
		{
		}

		public virtual void PerformSearch()
		{
		}

		public virtual void Clear()
		{
		}

		public virtual void SelectingObjects(MouseEventArgs e)
		{
		}
	}

	public class acvBlockInfo
	{
		/// <summary>
		/// Collects blocks recursively. It skips main-xref blocks, blocks with a Block4Mark
		/// property and dimension blocks. Xref blocks are not listed themselves: their documents
		/// are walked with their path, so nested blocks carry the path of the xref they came from.
		/// </summary>
		private static void GetDocBlocks(vdDocument doc, string XrefPath, List<acvBlockInfo> blocks)
		{
			if (doc == null) return;
			foreach (vdBlock b in doc.Blocks)
			{
				if (b.GetXPropStr("XRefIsMain") == "1") continue;
				if (b.GetXPropStr("Block4Mark") != "" || b.Name.IndexOf("VDDIM_", System.StringComparison.OrdinalIgnoreCase) >= 0) continue;
				if (!b.IsXref)
				{
					if (b.Name.IndexOf("ANONYM_", System.StringComparison.OrdinalIgnoreCase) < 0) blocks.Add(new acvBlockInfo(b, XrefPath));
					continue;
				}
				else GetDocBlocks(b.ToDocument(), b.ExternalReferencePath, blocks);
			}
		}

		public static List<acvBlockInfo> InitBlocks(vdDocument doc)
		{
			List<acvBlockInfo> blocks = new List<acvBlockInfo>();
			GetDocBlocks(doc, "", blocks);
			blocks = blocks.OrderBy(o => o.Name).ToList();
			// Sorting happens before this insert, so the entry with a null Block always stays at
			// index 0. DocId dereferences Block, so it must not be read on that entry.
			blocks.Insert(0, new acvBlockInfo(null, ""));
			return blocks;
		}

		public static acvBlockInfo GetBlock(List<acvBlockInfo> blocks, string name)
		{
			foreach (var b in blocks)
				if (b.Block != null && string.Compare(b.Block.Name, name, true) == 0) return b;
			return null;
		}

		public acvBlockInfo(vdBlock blk, string xrefPath)
		{
			Block = blk;
			XrefPath = xrefPath;
		}
		public vdBlock Block { get; set; }
		public string Name => Block != null ? Block.Name : $"<{ILStandardLIB.ilStandardLIB.RsrcMngr.rsrcGetMessage("None")}>";
		public string XrefPath { get; set; }

		public int DocId => Block.Document.Id;
	}

	public class acvBlocks : acvBase
	{
		private vdRect SearchRegion { get; set; }
		private string SearchText => m_CountVectorFrm.SearchText;
		private vdBlock Block2Count => m_CountVectorFrm.BlockInfo == null ? null : m_CountVectorFrm.BlockInfo.Block;
		private int Block2CountDocId => m_CountVectorFrm.BlockInfo == null ? 0 : m_CountVectorFrm.BlockInfo.DocId;

		public acvBlocks(AutoCountVectorExFrm frm, vdDocument doc) : base(frm, doc)
		{
		}

		public override void OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
		{
			// Rect changes to HatchProperties or Layer always pass. On the search-area layer, only
			// Width, Height and InsertionPoint may also change, so the region can be moved or
			// resized. For rects on other layers, every other change is cancelled. Other senders
			// are left alone.
			if (sender is vdRect)
				if (!ILVSLib.ilLIB.IsEqual(propertyname, "HatchProperties") && !ILVSLib.ilLIB.IsEqual(propertyname, "Layer"))
					if ((sender as vdRect).Layer.Name == SearchLayers.SearchArea.ToString()) cancel = !ILVSLib.ilLIB.IsEqual(propertyname, "Width") && !ILVSLib.ilLIB.IsEqual(propertyname, "Height") && !ILVSLib.ilLIB.IsEqual(propertyname, "InsertionPoint");
					else cancel = true;
		}

		/// <summary>
		/// Called for every figure drawn during a block search; the render matrix maps the insert
		/// midpoint into the current view, which is taken to world coordinates at once (the view
		/// changes back after the search), as the text search stores them.
		/// </summary>
		private void doc_CountOnDrawFigure(object sender, VectorDraw.Render.vdRender render, ref bool cancel)
		{
			if (sender != null && sender is vdInsert && Block2Count != null)
			{
				// The handler only counts while search text is empty; otherwise PerformSearch
				// takes the text path and never hooks this handler.
				if (string.IsNullOrEmpty(SearchText)) //count by block name
				{
					var insert = sender as vdInsert;
					// A match on the block name or the dynamic-block name alone is not enough. The
					// document id must match too, so a same-named block from another xref is not
					// counted.
					if ((ILVSLib.ilLIB.IsEqual(insert.Block.Name, Block2Count.Name) || ILVSLib.ilLIB.IsEqual(insert.GetXPropStr(DYNAMIC_BLOCK_NAME), Block2Count.Name)) && 
						Block2CountDocId == insert.Document.Id)
					{
						var ptIns = m_Doc.View2WorldMatrix.Transform(render.CurrentMatrix.Transform(insert.BoundingBox.MidPoint));
						// Inserts whose transformed midpoint falls outside the region are ignored.
						if (SearchRegion != null && !SearchRegion.BoundingBox.PointInBox(ptIns)) return;
						AddElement(insert, ptIns);
					}
				}
			}
		}

		public void PerformSearchText()
		{
			if (m_Doc == null) return;
			vdEntities ents = new vdEntities();
			ents.SetUnRegisterDocument(m_Doc);
			var searchRegion = GetSearchRegion();
			// Only top-level entities of the active layout enter the walk. Frozen layers and
			// midpoints outside the region are filtered here.
			foreach (vdFigure f in m_Doc.ActiveLayOut.Entities)
				if (!f.Layer.Frozen)
					if (searchRegion == null || searchRegion.BoundingBox.PointInBox(f.BoundingBox.MidPoint)) ents.Add(f);
			SearchEntities(ents, null, null);
		}

		private void SearchEntities(vdEntities ents, Matrix ecsMat, vdInsert parentIns)
		{
			foreach (vdFigure f in ents)
			{
				if (f.Layer.IsFrozen() || f.Deleted) continue;
				// When a block is chosen, only inserts are considered at top level. Inside an
				// insert, every figure is examined.
				if (Block2Count != null && !(f is vdInsert) && parentIns == null) continue;

				if (f is vdAttribDef)
				{
					// Attribute definitions match only at top level. Inside a block, text comes
					// from the insert's attributes below.
					if (parentIns == null) MarkFigure(f, (f as vdAttribDef).TagString, ecsMat, null);
					continue;
				}
				if (f is vdText) MarkFigure(f, (f as vdText).TextString, ecsMat, parentIns);
				else if (f is vdMText) MarkFigure(f, GetMemoText(f as vdMText), ecsMat, parentIns);
				else if (f is vdInsert)
				{
					var ins = f as vdInsert;
					// Top-level inserts of other blocks are skipped; nested inserts are not
					// filtered by name.
					if (parentIns == null && Block2Count != null && !ILVSLib.ilLIB.IsEqual(ins.Block.Name, Block2Count.Name)) continue;

					// The outermost insert is passed down, so matching text at any depth is
					// counted as that top-level insert.
					SearchEntities(ins.Block.Entities, null, parentIns == null ? ins : parentIns);
					foreach (vdAttrib e in ins.Attributes) if (!e.InVisibleMode) MarkFigure(e, e.ValueString, null, parentIns == null ? ins : parentIns);
				}
			}
		}

		private bool MarkFigure(vdFigure fig, string fldTxt, Matrix ecsMat, vdInsert parentIns)
		{
			if (!string.IsNullOrEmpty(fldTxt))
			{
				bool ok;
				if (m_CountVectorFrm.MatchWholeWord)
				{
					// Whole-word mode accepts four cases: exact equality, a leading word, a
					// trailing word, or a word with spaces on both sides. Example: searching "A1"
					// matches "A1 wall" and "x A1", but not "A12".
					ok = string.Compare(fldTxt, SearchText, !m_CountVectorFrm.MatchCase) == 0;
					if (!ok) ok = fldTxt.StartsWith(SearchText + " ", m_CountVectorFrm.MatchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
					if (!ok) ok = fldTxt.EndsWith(" " + SearchText, m_CountVectorFrm.MatchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
					if (!ok) ok = fldTxt.IndexOf(" " + SearchText + " ", m_CountVectorFrm.MatchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase) >= 0;
				}
				else ok = fldTxt.IndexOf(SearchText, m_CountVectorFrm.MatchCase ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase) >= 0;
				if (ok)
				{
					var pt = parentIns == null ? fig.BoundingBox.MidPoint : parentIns.BoundingBox.MidPoint;
					// Text inside an insert counts the insert at its midpoint. AddElement removes
					// duplicates, so several hits in one insert give one entry.
					AddElement(parentIns == null ? fig : parentIns, pt);
					return true;
				}
			}
			return false;
		}

		private string GetMemoText(vdMText txt)
		{
			var arStr = txt.GetActualStringArray();
			string ret = "";
			// Lines are joined with no separator. For example, lines "AB" and "C" give "ABC",
			// which is what the whole-word test then sees.
			foreach (string v in arStr) ret += v;
			return ret;
		}

		private void SetOnDrawFigure(vdDocument doc)
		{
			// Pushes false on both freeze stacks so draw and modify events fire, then hooks the
			// handler, in this document and every external reference. ResetOnDrawFigure must later
			// pop the same documents.
			doc.FreezeEntityDrawEvents.Push(false);
			doc.FreezeModifyEvents.Push(false);
			doc.OnDrawFigure += doc_CountOnDrawFigure;
			foreach (vdDocument xref in doc.ExternalReferences) SetOnDrawFigure(xref);
		}

		private void ResetOnDrawFigure(vdDocument doc)
		{
			doc.OnDrawFigure -= doc_CountOnDrawFigure;
			doc.FreezeEntityDrawEvents.Pop();
			doc.FreezeModifyEvents.Pop();
			foreach (vdDocument xref in doc.ExternalReferences) ResetOnDrawFigure(xref);
		}

		public override void PerformSearch()
		{
			if (!string.IsNullOrEmpty(m_CountVectorFrm.SearchText))
			{
				PerformSearchText();
			}
			else
			{
				if (m_Doc == null) return;
				// The render type name is saved here and restored in finally, even if the search
				// throws.
				string crt = m_Doc.GlobalRenderProperties.CustomRenderTypeName;
				try
				{
					// The region is used only when the layer holds exactly one object.
					if (Layer(SearchLayers.SearchArea).GetReferenceObjects().Count == 1) SearchRegion = Layer(SearchLayers.SearchArea).GetReferenceObjects()[0] as vdRect;
					else SearchRegion = null;
					m_Doc.GlobalRenderProperties.CustomRenderTypeName = "nolist";
					SetOnDrawFigure(m_Doc);
					// The zoom is needed so that every candidate insert is drawn. The redraw is
					// what raises doc_CountOnDrawFigure for each figure.
					if (SearchRegion == null) m_Doc.ZoomExtents(); else m_Doc.ZoomWindow(SearchRegion.BoundingBox.UpperLeft, SearchRegion.BoundingBox.LowerRight);
					m_Doc.Redraw(true);
				}
				finally
				{
					ResetOnDrawFigure(m_Doc);
					m_Doc.GlobalRenderProperties.CustomRenderTypeName = crt;
					// Only a whole-drawing search zooms back. With a region, the view stays on the
					// region.
					if (SearchRegion == null)
					{
						m_Doc.ZoomPrevious();
						m_Doc.Redraw(true);
					}
					SearchRegion = null;
				}
			}
		}

		private bool DoSelectObject(vdFigure fig)
		{
			vdInsert ins;
			// Returns false for a non-insert, for the main drawing's insert and for the form's
			// mark block.
			if ((ins = fig as vdInsert) == null || ins == m_Doc.MainDrawing() ||
				string.Compare(ins.Block.Name, m_CountVectorFrm.m_Block4Mark.Name, true) == 0) return false;
			// ListBox.FindString matches item prefixes without regard to case. When the block name
			// is not found, the dynamic-block name is tried.
			int index = m_CountVectorFrm.lbBlocks.FindString(ins.Block.Name);
			if (index == -1) index = m_CountVectorFrm.lbBlocks.FindString(ins.GetXPropStr(DYNAMIC_BLOCK_NAME));
			// An insert absent from the list still returns true, but changes nothing.
			if (index < 0) return true;

			// Picking an insert outside the region deletes the region, which also triggers a new
			// search.
			if (!FigInsideSearchRegion(fig)) DeleteSearchRegion();

			try
			{
				// m_SelectedFigure is set only while the selection change runs. When the index is
				// already selected, SetImage is called directly instead.
				m_SelectedFigure = fig;
				if (m_CountVectorFrm.lbBlocks.SelectedIndex == index) m_CountVectorFrm.SetImage(); else m_CountVectorFrm.lbBlocks.SelectedIndex = index;
			}
			finally { m_SelectedFigure = null; }
			return true;
		}

		public override void SelectingObjects(MouseEventArgs e)
		{
			if (m_Doc == null) return;
			if (!m_Doc.HandleMouseDown(e)) return;
			// Adds lmDisableGetObjectGrips when lmSearchLeaf is active. This push must be matched
			// by the Pop below.
			m_Doc.ActiveLayOut.Document.LockLayerMethodStack.Push(vdDocument.LockLayerMethodEnum.lmNone | (m_Doc.ActiveLayOut.Document.LockLayerMethod.HasFlag(vdDocument.LockLayerMethodEnum.lmSearchLeaf) ? vdDocument.LockLayerMethodEnum.lmDisableGetObjectGrips : 0));
			var fig = m_Doc.GetFigureAtPoint(m_Doc.ActiveLayOut.OverAllActiveAction.MouseLocation);
			// Clicks on the search-area rectangle are not treated as selections.
			if (fig != null && fig.Layer.Name != SearchLayers.SearchArea.ToString())
			{
				DoSelectObject(fig);
				m_Doc.ClearAllGrips(m_Doc.GetGripsCollection(false));
			}
			m_Doc.ActiveLayOut.Document.LockLayerMethodStack.Pop();
		}

		public override void Clear()
		{
			// Index 0 is the list's first item.
			m_CountVectorFrm.lbBlocks.SelectedIndex = 0;
		}

		/// <summary>
		/// This is the extended property that holds a dynamic block's name. It is used as a second
		/// name for both counting and list lookup.
		/// </summary>
		private static string DYNAMIC_BLOCK_NAME = "DYN_BLOCK_NAME";
	}

	public class acvInsertInfo
	{
		public acvInsertInfo(vdFigure fig, gPoint pt)
		{
			ObjectCounted = fig;
			this.pt = pt;
		}

		public vdFigure ObjectCounted { get; set; }
		public vdInsert Object4Mark { get; set; }
		public gPoint pt { get; set; }
		/// <summary>
		/// Planar distance from (0,0). For example, pt (3,4) gives 5.
		/// </summary>
		public double DistanceFromOrigin => pt.Distance2D(new gPoint(0, 0, 0));
	}
}
