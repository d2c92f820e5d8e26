/*
 * Runs 2D measurement work on a VectorDraw sheet: it wires ribbon buttons, the right-click menu
 * and document events to measurement, region, note, label and table commands. Init stores each
 * button with its handler in Buttons and routes clicks through
 * DocCtrl.HandleOperationModeButton_ItemClick. ppRightClick_BeforePopup records the figure under
 * the mouse in m_FigureOnMouseInPopup and m_LayerFigureInPopup, and PopupOnFigure_ItemClick reads
 * and clears them. vdDoc_OnBeforeModifyObject builds an edit action in m_ActionItem that
 * vdDoc_OnAfterModifyObject hands to the measurement's Calculate before clearing it. Mouse down
 * sets m_IsLeftButtonClick, which vdDoc_FilterActionPoint uses to feed one vertex to
 * PerformMeasurement per left click.
 */
using ILVSLib;
using Notifications = ILVSLib.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VectorDraw.Geometry;
using VectorDraw.Generics;
using DevExpress.XtraBars;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using exnLib;
using exnLib.exnServices;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using exnMsrmnts2d;
using exnMediatorLib.ParameterClasses;
using VectorDraw.Professional.Constants;
using ILStandardLIB;
using exnProject;
using VectorDraw.Professional.vdActionUtilities;
using VectorDraw.Professional.ActionJobs;
using System.Collections;
using Extensions;
using static ILStandardLIB.ilStandardLIB;

namespace norriVel
{
  public class OperationMode2d : OperationModeBase
  {
    /// <summary>
    /// Sizes MeasurementButtons: slot 0 is left empty and the four measurement buttons fill slots 1
    /// to 4.
    /// </summary>
    public const int MeasurementTypesNo = 4;
    /// <summary>
    /// Set on every mouse down and cleared by vdDoc_FilterActionPoint after it has taken one
    /// vertex, so each left click gives at most one GetVertexData call.
    /// </summary>
    bool m_IsLeftButtonClick = false; // to determine if vertex is added
    /// <summary>
    /// Created in the constructor with this mode as owner; InMeasurement, GetLength,
    /// EditMeasurement, ContinueMeasurement and AddMeasurement all pass through to it.
    /// </summary>
    public PerformMeasurement m_PerformMeasurement = null;
    /// <summary>
    /// Indexed by measurement type; Init puts each button's own index in its Tag, so a click's Tag
    /// is the type passed to AddMeasurement.
    /// </summary>
    public DevExpress.XtraBars.BarButtonItem[] MeasurementButtons = null;
    /// <summary>
    /// Each entry is a ';'-separated list of the property names that count as a real change for one
    /// figure kind. FigIsModified picks the entry through the index constants below, so the order
    /// here must match them.
    /// </summary>
    public static string[] ValidProps = new string[] {
      "VertexList", // type (0) polyline: a newly added vertex 
      "StartPoint;EndPoint", // type (1) line: a newly added end point
      "Radius;StartAngle;EndAngle;Center", // type (2) arc: mousedown, or a property has been changed
      "MajorLength;MinorLength;Center", // type (3) ellipse: mousedown, or a property has been changed
      "Radius;Center", // type (4) circle
      "Height;Width;InsertionPoint", // type (5) rect
      "InsertionPoint", // type (6) insert
      "DefPoint1;DefPoint2", // type (7) dimension: a parameter figure whose measured length has been changed
    };

    /// <summary>
    /// Indexes into ValidProps; each value must equal the position of its figure kind's entry in
    /// that array.
    /// </summary>
    public const int polylineValidProps = 0;
    public const int lineValidProps = 1;
    public const int arcValidProps = 2;
    public const int ellipseValidProps = 3;
    public const int circleValidProps = 4;
    public const int rectValidProps = 5;
    public const int insValidProps = 6;
    public const int dimValidProps = 7;

    /// <summary>
    /// The measurement helper is built before Init so the object is complete before buttons and
    /// events are wired.
    /// </summary>
    public OperationMode2d(DocCtrl docCtrl)
      : base(docCtrl)
    {
      m_PerformMeasurement = new PerformMeasurement(this);
      Init();
    }

    /// <summary>
    /// Hides unused buttons, registers every button with its handler, moves them into the
    /// "Assigned" category, fills MeasurementButtons and subscribes to the popup and drop-down
    /// events. Items registered with a null handler are still recategorised but get no ItemClick
    /// redirect.
    /// </summary>
    void Init()
    {
      // these buttons are not used in OperationMode2d
      m_DocCtrl.bbiRebarTables.Visibility = BarItemVisibility.Never;
      m_DocCtrl.bbiExportTableToXls.Visibility = BarItemVisibility.Never;

      // (ItemClick event is associated here)
      Buttons.Add(m_DocCtrl.bbiMeasurementRegion, bbiDrawMeasuredRegion_ItemClick);
      Buttons.Add(m_DocCtrl.bbiCount, bbiMeasure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiLinear, bbiMeasure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiArea, bbiMeasure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiVolume, bbiMeasure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiAddNodeToPolyline, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiDeleteNodeFromPolyline, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiEditMeasurement, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiFigData, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiEditNote, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiFigLayerNonVis, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiFigLayerVisOnly, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiShowAllLayers, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiEditHyperlink, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiHyperlink, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMoveFigureSide, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMoveFigure, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiCopyFigureSide, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiCopyFigure, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiSplitMsrmntFigures, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiChangeDirection__Polyline, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiChangeOffsetSide__Polyline, PopupOnFigure_ItemClick);
      Buttons.Add(m_DocCtrl.bbiTerminateJob, bbiTerminateJob_ItemClick);
      Buttons.Add(m_DocCtrl.bbiUndo, bbiUndo_ItemClick);
      Buttons.Add(m_DocCtrl.bbiSplitterHor__Table, bbiSplitterHor__Table_ItemClick);
      Buttons.Add(m_DocCtrl.bbiRebuildTable, bbiRebuildTable_ItemClick);
      Buttons.Add(m_DocCtrl.bbiDrawingArc, bbiDrawingArc_ItemClick);
      Buttons.Add(m_DocCtrl.bbiNote__Add, bbiAddNote_ItemClick);
      Buttons.Add(m_DocCtrl.bbiDuplicate__Selection, bbiDuplicate__Selection_ItemClick);
      Buttons.Add(m_DocCtrl.bbiTableV1__Msrmnts2dTables, null);
      Buttons.Add(m_DocCtrl.bbiLabelFigures, bbiLabelFigures_ItemClick);
      Buttons.Add(m_DocCtrl.bbiClearLabels, bbiClearLabels_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMeasurementsAnalysis, bbiMeasurementsAnalysis_ItemClick);
      Buttons.Add(m_DocCtrl.bbiDefineRegion, bbiDefineRegion_ItemClick);
      Buttons.Add(m_DocCtrl.bbiDrawRegions, bbiDrawRegions_GetItemData);      
      Buttons.Add(m_DocCtrl.bbiDeleteX__Selected, bbiDeleteX__Selected_ItemClick);
      Buttons.Add(m_DocCtrl.bbiExtraMeasurement, null);
      Buttons.Add(m_DocCtrl.bbiAnnotations, null);

      Buttons.Add(m_DocCtrl.bbiRotate, null);
      Buttons.Add(m_DocCtrl.bbiRotate__Selection, m_DocCtrl.bbiRotate__Selection_ItemClick);
      Buttons.Add(m_DocCtrl.bbiRotate_Anticlockwise90, m_DocCtrl.bbiRotate_90_ItemClick);
      Buttons.Add(m_DocCtrl.bbiRotate_Clockwise90, m_DocCtrl.bbiRotate_90_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMove__Selection, bbiMove__Selection_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMirrorHorizontally, m_DocCtrl.bbiMirror_ItemClick);
      Buttons.Add(m_DocCtrl.bbiMirrorVertically, m_DocCtrl.bbiMirror_ItemClick);

      // the button category is changed, so that all buttons that belong to OperationMode get enabled on EnableButtons()
      foreach (BarItem bi in Buttons.Keys)
      {
        // The "Assigned" category is also given to the drop-down entries and custom measurement
        // items created later, so they all share one group.
        bi.Category = m_DocCtrl.bmDoc.Categories["Assigned"];
        ItemClickEventHandler ev = null;
        if (Buttons.TryGetValue(bi, out ev) && ev != null) // if the item does not have associated event, it is obvious that it is handled elsewhere (where associated)
          bi.ItemClick += m_DocCtrl.HandleOperationModeButton_ItemClick; // use this method to redirect event handling to the button event handler, defined in DocCtrl
      }
      // Moved after the loop on purpose: ppRightClick_BeforePopup disables visible menu items
      // outside "DrawingPolyline", so these two stay usable while a polyline is being drawn.
      m_DocCtrl.bbiDrawingArc.Category = m_DocCtrl.bmDoc.Categories["DrawingPolyline"];
      m_DocCtrl.bbiUndo.Category = m_DocCtrl.bmDoc.Categories["DrawingPolyline"];

      // Slot 0 stays null, so indexes 1 to MeasurementTypesNo line up with measurement types.
      MeasurementButtons = new BarButtonItem[1 + MeasurementTypesNo] { null, // unused slot
      m_DocCtrl.bbiCount, m_DocCtrl.bbiLinear, m_DocCtrl.bbiArea, m_DocCtrl.bbiVolume};
      // Starts at 1 to skip the null slot: bbiCount gets Tag 1, bbiLinear 2, bbiArea 3 and
      // bbiVolume 4; bbiMeasure_ItemClick casts that Tag back to int.
      for (int i = 1; i < MeasurementButtons.Length; i++) MeasurementButtons[i].Tag = i;

      // ContextMenu - BeforePopup event
      ppRightClick.BeforePopup += ppRightClick_BeforePopup;
      // The template drop-down is refilled each time its data is requested, so newly added
      // template files show up without a restart.
      m_DocCtrl.bbiDrawRegions.GetItemData += bbiDrawRegions_GetItemData;
      // The custom measurement menu is rebuilt from the library table on every opening.
      m_DocCtrl.ppCustomMeasurements.BeforePopup += ppCustomMeasurements_BeforePopup;

      // dynamic lists
      m_DocCtrl.bbiTableV1__Msrmnts2dTables.GetItemData += bbiTableV1__Msrmnts2dTables_GetItemData;
    }

    /// <summary>
    /// Builds one drop-down entry per row of the 2D table specs, as a string such as
    /// "Tag=5;Caption=Walls" for DSId 5 and description "Walls", and gives each entry the
    /// table-building click handler.
    /// </summary>
    private void bbiTableV1__Msrmnts2dTables_GetItemData(object sender, EventArgs e)
    {
      IEnumerable<string> bt = from d in ExnAppServices.Lib.Msrmnt2dTablesSpecs.AsEnumerable()
                               select string.Format("Tag={0};Caption={1}", d["DSId"].ToString(), d["DSDescription"].ToString());
      BarMngr.FillDropDown(m_DocCtrl.bbiTableV1__Msrmnts2dTables, new List<string>(bt), bbiTableV1__Msrmnts2dTables_ItemClick, m_DocCtrl.bmDoc.Categories["Assigned"]);
    }

    /// <summary>
    /// Decides which documents go into the table: every open sheet when Build2dTableInOpenDocs is
    /// set, otherwise only the current document. The spec id comes from the clicked item's Tag.
    /// </summary>
    private void bbiTableV1__Msrmnts2dTables_ItemClick(object sender, ItemClickEventArgs e)
    {
      List<vdDocument> docsOnTable = null;
      if (ilAppSettings.AppSettings.Build2dTableInOpenDocs)
        docsOnTable = Proj.ProjUI.GetOpenSheets(HostServices.DrawingOperationMode.ExecuteOperationInDocumentRead, true);
      else
      {
        docsOnTable = new List<vdDocument>();
        docsOnTable.Add(vdDoc);
      }
      Msrmnts2dTables.BuildTables(Proj, docsOnTable, e.Item.Tag.ToString(), null);
    }

    /// <summary>
    /// Without a document nothing is recorded; otherwise the button is noted first so the point
    /// filter knows whether a vertex should be added, and selection handling follows.
    /// </summary>
    public override void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel)
    {
      if (vdDoc == null) return;
      m_IsLeftButtonClick = e.Button == System.Windows.Forms.MouseButtons.Left;
      HandleSelect(e, ref cancel);
    }

    /// <summary>
    /// Returns Guid.Empty for a null figure or one off a measurement layer; otherwise parses the
    /// measurement GID stored on the layer.
    /// </summary>
    public override Guid GetFigureFocusId(vdFigure fig)
    {
      if (fig == null || !fig.Layer.IsMeasurementLayer())
        return Guid.Empty;
      return ilLIB.GetGuid(fig.Layer.MeasurementGID());
    }

    /// <summary>
    /// Selects the main figure of a multiline group instead of the clicked auxiliary part, so a
    /// click on any part selects the whole measurement figure.
    /// </summary>
    protected override bool SelectFigure(vdSelection gripEntities, vdFigure fig)
    {
      return base.SelectFigure(gripEntities, AlcMultiline.GetMainFig(fig));
    }

    /// <summary>
    /// Ignored while a drawing action runs. A double click on a table cell is handled by
    /// ClickOnTable; only when no cell was hit is the figure under the mouse tried as a measured
    /// region.
    /// </summary>
    public override void BaseControl_vdDoubleClick(EventArgs e, ref bool cancel)
    {
      if (vdDoc.InAction()) return;
      if (!ClickOnTable())
        AlterMeasuredRegion(m_FigureOnMouse);
    }

    /// <summary>
    /// Reacts to a finished edit of a measurement figure: it checks that the changed property
    /// matters for the figure's kind, flattens Z, updates a linked parameter value, regenerates the
    /// multiline and recalculates the measurement with the action recorded before the edit. Returns
    /// false when the base handler refuses or the figure is not registered in the document.
    /// </summary>
    public override bool vdDoc_OnAfterModifyObject(object sender, string propertyname)
    {
      if (!base.vdDoc_OnAfterModifyObject(sender, propertyname)) return false;
      // Skips changes to properties outside ValidProps, for example a colour change on a line.
      if (FigIsModified(sender as vdFigure, propertyname))
      { // not to handle this event when UpdateObjectsInActionItem is executing
        if ((sender is vdFigure) && CalcEnabled && !InMeasurement)
        {
          
            try
            {
              // EnableCalc sits in finally, so calculation is re-enabled even on the early return
              // below or on an exception.
              DisableCalc();
              vdFigure fig = sender as vdFigure;
              if (fig != null && Msrmnt2dUtils.IsMeasurementFigure(fig))
              {
                // Figures not registered in a document are left alone and reported as not handled.
                if (!fig.IsDocumentRegister) return false;
                if (fig.Layer.IsMeasurementLayer())
                {
                  // Measurement figures are kept flat at Z = 0 after every accepted edit.
                  fig.ZCoordToZero();
                  Msrmnt2d msrmnt = MsrmntBase.GetMeasurement(Proj, fig.Layer, m_DocCtrl.OperationId) as Msrmnt2d;
                  string pname = ""; int miNo = 0;
                  // Only dimension figures carrying a "ParamFig" property qualify; the parsed
                  // parameter name and instance number select the value pushed into the
                  // measurement.
                  if (IsParamFig(fig, ref pname, ref miNo))
                    msrmnt.UpdateParameterValue(pname, msrmnt.GetInstanceParamValue(fig.Layer, pname, miNo), miNo);
                  // The multiline is expanded again before Calculate, so the totals are computed
                  // from the edited geometry.
                  AlcMultilineAction.DoExpand(Proj, msrmnt, fig);
                  // Passes the action made in vdDoc_OnBeforeModifyObject, which may be null when
                  // the figure's layer was not a measurement layer at that point.
                  msrmnt.Calculate(true, true, false, true, m_ActionItem);
                  // Cleared after use so a later edit cannot reuse this action.
                  m_ActionItem = null;                  
                }
              }
            }
            finally
            {
              EnableCalc();
            }
        }
      }
      return true;
    }

    /// <summary>
    /// Runs before a figure property changes: it cancels edits on locked layers and moves to a
    /// locked layer, and for measurement figures prepares a Msrmnt2dEditFigureAction in
    /// m_ActionItem for the after-modify handler. Returns false when the base refuses or the figure
    /// is unregistered.
    /// </summary>
    public override bool vdDoc_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
    {
      if (!base.vdDoc_OnBeforeModifyObject(sender, propertyname, newvalue, ref cancel)) return false;
      if (sender is vdFigure && CalcEnabled && !InMeasurement)
      { // not to handle this event when UpdateObjectsInActionItem is executing
        try
        {
          DisableCalc();
          // Reset first so a figure off a measurement layer leaves no action from an earlier edit.
          m_ActionItem = null;
          vdFigure fig = sender as vdFigure;
          if (fig != null)
          {
            if (!fig.IsDocumentRegister) return false;
            // A figure on a locked layer cannot be changed at all; when the layer is unlocked, a
            // change of the Layer property itself is still cancelled if the target layer is
            // locked.
            if (fig.Layer.Lock)
              cancel = true;
            else if (ilLIB.IsEqual(propertyname, "Layer"))
            {
              if (newvalue is vdLayer && (newvalue as vdLayer).Lock)
                cancel = true;
            }
            if (fig.Layer.IsMeasurementLayer())
            {
              // The state records the measurement GID, document and Msrmnt2d type so the action
              // can restore this measurement.
              MsrmntActionState info = new MsrmntActionState(Proj, new Guid(fig.Layer.MeasurementGID()), fig.Document, typeof(Msrmnt2d));              
              m_ActionItem = ActionsList.CreateAction(typeof(Msrmnt2dEditFigureAction), new MsrmntActionParams() { Info = info, ParentActionsList = m_DocCtrl.m_ActionsList });
            }
          }
        }
        finally
        {
          EnableCalc();
        }
      }
      return true;
    }

    /// <summary>
    /// Handles points only while a measurement is active. The disable flag is raised for the call
    /// and lowered in finally, even if GetVertexData throws.
    /// </summary>
    public override void vdDoc_FilterActionPoint(object sender, object action, ref gPoint pt)
    {
      if (m_PerformMeasurement.ActiveMeasurement == null) return;
      try
      {
        Disable_vdDoc_FilterActionPoint = true;
        // Mouse moves also pass through here; only the first point after a left click is taken as
        // a vertex.
        if (m_IsLeftButtonClick) // true only when left button was clicked; after AddVertex, it will be set to false
        {
          m_PerformMeasurement.GetVertexData(action);
          m_IsLeftButtonClick = false; // local variable that is set a false so that this method will return in next executions, until left button is clicked
        }
      }
      finally
      {
        Disable_vdDoc_FilterActionPoint = false;
      }
    }

    /// <summary>
    /// Sends "A" to the running command while the arc toggle is down and "L" when it is released.
    /// </summary>
    private void bbiDrawingArc_ItemClick(object sender, ItemClickEventArgs e)
    {
      if (m_DocCtrl.bbiDrawingArc.Down) vdDoc.SendCommandActionString("A");
      else vdDoc.SendCommandActionString("L");
    }

    private void bbiTerminateJob_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Passes false to StopRecording to end the job being recorded.
      StopRecording(false);
    }

    private void bbiDeleteX__Selected_ItemClick(object sender, ItemClickEventArgs e)
    {
      DeleteSelection();
    }

    /// <summary>
    /// Starts a custom measurement from a library row: the item's Tag holds the MSRMNTGID, with
    /// single quotes doubled for the DataTable filter. Nothing happens unless exactly one row
    /// matches. The stored MSRMNTType is raised by one, so type 0 becomes 1, the value the first
    /// measurement button's Tag carries.
    /// </summary>
    private void CustomMeasurement_ItemClick(object sender, ItemClickEventArgs e)
    {
      DataRow[] rows = ExnAppServices.Lib.Measurements.Select(string.Format("MSRMNTGID = '{0}'", e.Item.Tag.ToString().Replace("'", "''")));
      if (rows.Length != 1) return;
      AddMeasurement(Convert.ToInt32(rows[0]["MSRMNTType"].ToString()) + 1, new Guid(e.Item.Tag.ToString()), Guid.Empty);
    }

    #region [area breakdown button]
    /// <summary>
    /// Runs the area breakdown for the template whose path is the clicked item's Tag; an item with
    /// no Tag or a missing file does nothing.
    /// </summary>
    void bbiAreaMeasurementBreakDown_ItemClick(object sender, ItemClickEventArgs e)
    {
      BarButtonItem bi = e.Item as BarButtonItem;
      if (bi == null) return;
      if (bi.Tag == null) return;
      if (!File.Exists(bi.Tag.ToString())) return;
      // Pending UI messages are processed before the analysis starts.
      Application.DoEvents();
      AnalyzeMeasurementsInRegions(bi.Tag.ToString());
    }
    #endregion [area breakdown button]

    private void bbiDrawRegions_GetItemData(object sender, EventArgs e)
    {
      // Each template from MeasurementsToXLS.GetTemplates becomes an entry whose click runs
      // bbiAreaMeasurementBreakDown_ItemClick.
      BarMngr.FillDropDown(m_DocCtrl.bbiDrawRegions, MeasurementsToXLS.GetTemplates(), bbiAreaMeasurementBreakDown_ItemClick, m_DocCtrl.bmDoc.Categories["Assigned"]);
    }

    private void bbiDefineRegion_ItemClick(object sender, ItemClickEventArgs e)
    {
      DefineRegion();
    }

    /// <summary>
    /// The analysis dialog is modal and is disposed when closed.
    /// </summary>
    private void bbiMeasurementsAnalysis_ItemClick(object sender, ItemClickEventArgs e)
    {
      using (MeasurementsAnalysisFrm f = new MeasurementsAnalysisFrm(Proj, vdDoc))
      {
        f.ShowDialog();
      }
    }

    /// <summary>
    /// Reads the grips before the dialog opens, so labels go on the figures selected at the time of
    /// the click; the sheet is labelled and redrawn only when the dialog returns OK.
    /// </summary>
    private void bbiLabelFigures_ItemClick(object sender, ItemClickEventArgs e)
    {
      vdSelection sel = vdDoc.GetGripsCollection(false);
      using (MlPropertiesFrm f = new MlPropertiesFrm(m_DocCtrl.OperationId))
      {
        if (f.ShowDialog() == DialogResult.OK)
        {
          MlLabelSheet bl = new MlLabelSheet(Proj as ProjectDomain);          
          bl.SetDocLabels(vdDoc, sel);
          m_DocCtrl.DocDraw(false);
        }
      }
    }

    /// <summary>
    /// Removes the labels from the whole document, whatever is selected, then redraws.
    /// </summary>
    private void bbiClearLabels_ItemClick(object sender, ItemClickEventArgs e)
    {
      MlLabelSheet bl = new MlLabelSheet(Proj as ProjectDomain);
      bl.ClearDocLabels(vdDoc);
      m_DocCtrl.DocDraw(false);
    }

    /// <summary>
    /// Opens the note editor with no existing note; a confirmed dialog leads UpdateNote to ask for
    /// an insertion point and create the text.
    /// </summary>
    private void bbiAddNote_ItemClick(object sender, ItemClickEventArgs e)
    {
      using (EditDrawingNoteFrm f = new EditDrawingNoteFrm(m_DocCtrl.OperationId, null))
      {
        if (f.ShowDialog() != DialogResult.OK) return;
        UpdateNote(null, f.Note, f.TextHeight, f.TextColor);
      }
    }

    private void bbiMeasure_ItemClick(object sender, ItemClickEventArgs e)
    {
      // The Tag is the int index stored in Init, 1 for count up to 4 for volume.
      AddMeasurement((int)e.Item.Tag, Guid.Empty, Guid.Empty);
    }

    private void bbiDrawMeasuredRegion_ItemClick(object sender, ItemClickEventArgs e)
    {
      DrawMeasuredRegion();
    }

    /// <summary>
    /// Both table commands act on the table captured when the right-click menu opened; the menu
    /// enables them only for tables flagged as 2D measurement tables.
    /// </summary>
    private void bbiSplitterHor__Table_ItemClick(object sender, ItemClickEventArgs e)
    {
      Msrmnts2dTables.SplitTable(Proj, vdDoc, m_FigureOnMouseInPopup as vdAlcTable);
    }

    private void bbiRebuildTable_ItemClick(object sender, ItemClickEventArgs e)
    {
      Msrmnts2dTables.RebuildTable(Proj, vdDoc, m_FigureOnMouseInPopup as vdAlcTable);
    }

    private void bbiDuplicate__Selection_ItemClick(object sender, ItemClickEventArgs e)
    {
      DuplicateSelection();
    }

    /// <summary>
    /// Once the base move has run, multiline groups in the selection are expanded, labels are moved
    /// with their figures, and the sheet is redrawn, saved, redrawn again and the buttons
    /// refreshed. Returns null when nothing was moved.
    /// </summary>
    protected override vdSelection MoveSelection()
    {
      vdSelection sel = base.MoveSelection();
      if (sel == null || sel.Count == 0) return null;
      AlcMultiline.DoSelection(Proj, sel);
      MlLabelSheet bl = new MlLabelSheet(Proj as ProjectDomain);
      bl.ModifySelectionLabels(sel);
      m_DocCtrl.DocDraw(false);
      m_DocCtrl.SaveDoc();
      m_DocCtrl.DocDraw(false);
      m_DocCtrl.SetButtons();
      return sel;
    }

    private void bbiMove__Selection_ItemClick(object sender, ItemClickEventArgs e)
    {
      MoveSelection();
    }

    /// <summary>
    /// Same follow-up as MoveSelection but without updating labels; returns null for an empty
    /// result.
    /// </summary>
    public override vdSelection RotateSelection()
    {
      vdSelection sel = base.RotateSelection();
      if (sel == null || sel.Count == 0) return null;
      AlcMultiline.DoSelection(Proj, sel);
      m_DocCtrl.SaveDoc();
      m_DocCtrl.DocDraw(false);
      m_DocCtrl.SetButtons();
      return sel;
    }

    /// <summary>
    /// After a quarter turn only the multiline groups are updated and the sheet saved; no redraw or
    /// button refresh happens here.
    /// </summary>
    public override vdSelection Rotate90(bool clockwise)
    {
      vdSelection sel = base.Rotate90(clockwise);
      if (sel == null || sel.Count == 0) return null;
      AlcMultiline.DoSelection(Proj, sel);
      m_DocCtrl.SaveDoc();
      return sel;
    }

    /// <summary>
    /// Mirror uses the same short follow-up as Rotate90.
    /// </summary>
    public override vdSelection Mirror(bool horizontally)
    {
      vdSelection sel = base.Mirror(horizontally);
      if (sel == null || sel.Count == 0) return null;
      AlcMultiline.DoSelection(Proj, sel);
      m_DocCtrl.SaveDoc();
      return sel;
    }

    /// <summary>
    /// Rebuilds the custom measurement menu from the library, sorted by MSRMNTDescr. A bar item
    /// whose Tag equals the row's GID is reused with a fresh caption; a new item is created only
    /// when none exists, so each item gets its ItemClick handler once however often the menu opens.
    /// </summary>
    private void ppCustomMeasurements_BeforePopup(object sender, CancelEventArgs e)
    {
      // Only links are cleared; the bar items themselves stay in the bar manager and are found
      // again below.
      m_DocCtrl.ppCustomMeasurements.ItemLinks.Clear(); // clear all previously had links
      DataRow[] rows = ExnAppServices.Lib.Measurements.Select("", "MSRMNTDescr"); // retrieve all measurements
      foreach (DataRow row in rows)
      { // search for the specific bar item, that might have been added previously
        BarButtonItem bb = null;
        foreach (BarItem bi in m_DocCtrl.bmDoc.Items)
          if (bi is BarButtonItem && bi.Tag != null && ilLIB.IsEqual(bi.Tag.ToString(), row["MSRMNTGID"].ToString()))
          {
            bb = bi as BarButtonItem;
            break;
          }
        // if it was not found, create it
        if (bb == null)
        {
          bb = new DevExpress.XtraBars.BarButtonItem(m_DocCtrl.bmDoc, row["MSRMNTDescr"].ToString());
          bb.Tag = row["MSRMNTGID"].ToString();
          bb.ItemClick += CustomMeasurement_ItemClick;
          bb.Category = m_DocCtrl.bmDoc.Categories["Assigned"];
        }
        else
          bb.Caption = row["MSRMNTDescr"].ToString();
        // add the item in the popupmenu
        m_DocCtrl.ppCustomMeasurements.AddItem(bb);
      }
    }

    // those commands require the m_FigureOnMouseInPopup figure field set on BeforePopup method
    private void PopupOnFigure_ItemClick(object sender, ItemClickEventArgs e)
    {
      // Commands act on the main figure of the multiline group captured in BeforePopup. Both
      // captured fields are cleared before dispatch, so a later click never acts on a stale
      // figure.
      vdFigure fig = AlcMultiline.GetMainFig(m_FigureOnMouseInPopup); // if not the main, get the main figure
      m_FigureOnMouseInPopup = null; // reset current item, which has been stored only for purposes of the menu
      vdFigure layerFig = AlcMultiline.GetMainFig(m_LayerFigureInPopup);
      m_LayerFigureInPopup = null;
      // Items are compared by reference; the first matching branch runs and an unmatched item does
      // nothing.
      if (e.Item == m_DocCtrl.bbiEditNote) EditNote(fig as vdMText);
      else if (e.Item == m_DocCtrl.bbiEditMeasurement) EditMeasurement(fig);
      else if (e.Item == m_DocCtrl.bbiAddNodeToPolyline) AddDeleteNode(fig as vdPolyline, true);
      else if (e.Item == m_DocCtrl.bbiDeleteNodeFromPolyline) AddDeleteNode(fig as vdPolyline, false);
      else if (e.Item == m_DocCtrl.bbiFigData) EditFigData(fig);
      else if (e.Item == m_DocCtrl.bbiFigLayerNonVis) HideLayer(layerFig);
      else if (e.Item == m_DocCtrl.bbiFigLayerVisOnly) ShowThisLayerOnly(layerFig, false);
      else if (e.Item == m_DocCtrl.bbiShowAllLayers) ShowThisLayerOnly(null, true);
      else if (e.Item == m_DocCtrl.bbiEditHyperlink) EditHyperlink(fig);
      else if (e.Item == m_DocCtrl.bbiHyperlink) ilStandardLIB.OpenUri(Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, new Guid(fig.Layer.MeasurementGID()), false) as string); // MeasurementGid
      else if (e.Item == m_DocCtrl.bbiMoveFigureSide 
        || e.Item == m_DocCtrl.bbiMoveFigure 
        || e.Item == m_DocCtrl.bbiCopyFigureSide
        || e.Item == m_DocCtrl.bbiCopyFigure) CopyMoveFigure(fig, vdDoc.ActiveLayOut.OverAllActiveAction.MouseLocation, e.Item);
      else if (e.Item == m_DocCtrl.bbiSplitMsrmntFigures) SplitMsrmntFigures(fig);
      else if (e.Item == m_DocCtrl.bbiChangeDirection__Polyline) ChangeDirection(fig);
      else if (e.Item == m_DocCtrl.bbiChangeOffsetSide__Polyline) ChangeOffsetSide(fig);
    }

    /// <summary>
    /// Prepares the right-click menu: visible items outside "DrawingPolyline" are disabled, then
    /// enabled again one by one for the current figure. While recording only job termination is
    /// enabled; otherwise the figure under the mouse decides the rest and is stored for
    /// PopupOnFigure_ItemClick.
    /// </summary>
    private void ppRightClick_BeforePopup(object sender, CancelEventArgs e)
    { // enable only the buttons that are in the operation mode
      BarManagerCategory bmc = m_DocCtrl.bmDoc.Categories["DrawingPolyline"];
      for (int i = 0; i < ppRightClick.ItemLinks.Count; i++)
      {
        BarItem bi = ppRightClick.ItemLinks[i].Item;
        if (bi.Category != bmc && bi.Visibility == BarItemVisibility.Always)
          bi.Enabled = false;        
      }                  
      m_FigureOnMouseInPopup = null;
      // The layer figure is found independently of the mouse figure, so the layer commands work
      // even while recording.
      m_LayerFigureInPopup = GetPopupFigure();
      m_DocCtrl.bbiFigLayerNonVis.Enabled = m_LayerFigureInPopup != null;
      m_DocCtrl.bbiFigLayerVisOnly.Enabled = m_DocCtrl.bbiFigLayerNonVis.Enabled;
      // Hidden by default and shown again below only when the measurement under the mouse has a
      // hyperlink.
      m_DocCtrl.bbiHyperlink.Visibility = BarItemVisibility.Never;
      m_DocCtrl.bbiShowAllLayers.Enabled = true;
      m_DocCtrl.bbiDisableOsnaps.Enabled = true;
      if (Recording)
        m_DocCtrl.bbiTerminateJob.Enabled = true;
      else
      {
        // Undo needs at least one recorded action and no drawing action in progress.
        m_DocCtrl.bbiUndo.Enabled = m_DocCtrl.m_ActionsList.HasItems && !vdDoc.InAction();
        vdFigure fig = m_FigureOnMouse;        
        if (fig != null)
        {
          // Figure-editing commands need a measurement layer that is not locked.
          bool fromMsrmntLayer = fig.Layer.IsMeasurementLayer() && !fig.Layer.Lock;
          m_DocCtrl.bbiEditMeasurement.Enabled = fromMsrmntLayer;
          m_DocCtrl.bbiEditHyperlink.Enabled = fromMsrmntLayer;
          // The hyperlink is fetched even for figures off measurement layers; an empty result
          // keeps the item hidden, otherwise the link text becomes its caption.
          string hlnk = Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, ilLIB.GetGuid(fig.Layer.MeasurementGID()), false) as string;
          m_DocCtrl.bbiHyperlink.Visibility = string.IsNullOrEmpty(hlnk) ? BarItemVisibility.Never : BarItemVisibility.Always;
          m_DocCtrl.bbiHyperlink.Caption = hlnk;
          m_DocCtrl.bbiHyperlink.Enabled = true;
          // Figure data editing is offered only when the figure has data to edit.
          m_DocCtrl.bbiFigData.Enabled = fromMsrmntLayer && !string.IsNullOrEmpty(Msrmnt2d.GetFigureData(m_DocCtrl.OperationId, Proj, fig, true));
          if (fromMsrmntLayer && fig is vdPolyline)
          {
            m_DocCtrl.bbiAddNodeToPolyline.Enabled = true;
            m_DocCtrl.bbiDeleteNodeFromPolyline.Enabled = true;
            // Direction and offset side can only change on a polyline that is, or has, an
            // auxiliary multiline figure; both items share one flag.
            m_DocCtrl.bbiChangeDirection__Polyline.Enabled = AlcMultiline.FigIsAux(fig) || AlcMultiline.FigHasAux(fig);
            m_DocCtrl.bbiChangeOffsetSide__Polyline.Enabled = m_DocCtrl.bbiChangeDirection__Polyline.Enabled;
          }
          if (fromMsrmntLayer && fig.IsLine())
          {
            m_DocCtrl.bbiMsrmntFigure_CopyMove.Enabled = true;
            // Only open polylines count as supporting sides.
            bool supportsSides = fig is vdPolyline && (fig as vdPolyline).Flag == VdConstPlineFlag.VdPLINE_OPEN;
            // Moving a side needs more than one side and either a rectangle or an open polyline:
            // an open polyline with three sides qualifies, a closed one never does.
            m_DocCtrl.bbiMoveFigureSide.Enabled = (fig.SidesNo() > 1 
              && (fig is vdRect || supportsSides));
            m_DocCtrl.bbiCopyFigureSide.Enabled = fig.HasSides();
            m_DocCtrl.bbiSplitMsrmntFigures.Enabled = true;
          }
          if (fig is vdMText)
            m_DocCtrl.bbiEditNote.Enabled = true;
          if (fig is vdAlcTable && fig.Layer == vdDoc.GetLayer(SpecialLayers.Tables))
          {
            // Split and rebuild are enabled only for tables on the Tables layer whose "M2dTbl"
            // property is "1".
            m_DocCtrl.bbiSplitterHor__Table.Enabled = fig.GetXPropStr("M2dTbl") == "1";
            m_DocCtrl.bbiRebuildTable.Enabled = m_DocCtrl.bbiSplitterHor__Table.Enabled;
          }
          // Stored only when not recording and a figure is under the mouse; otherwise it stays
          // null from the reset above.
          m_FigureOnMouseInPopup = fig;
        }
      }
    }

    #region [private methods - popup]
    // MsrmntFigure commands
    private void AddDeleteNode(vdPolyline pl, bool isAdd)
    {
      // Non-polylines, which arrive as null from the cast, and figures off measurement layers are
      // ignored.
      if (pl == null || !pl.Layer.IsMeasurementLayer())
        return;
      if (isAdd)
        AddNodeToPolyline(pl);
      else
        DeleteNodeFromPolyline(pl);
      // A one-figure selection lets the label sheet move the labels of the edited polyline.
      vdSelection sel = new vdSelection();
      sel.Add(pl);
      MlLabelSheet bl = new MlLabelSheet(Proj as ProjectDomain);
      bl.ModifySelectionLabels(sel);      
    }

    private void ChangeOffsetSide(vdFigure fig)
    {
      AlcMultiline.ChangeOffsetSide(Proj, fig);
    }

    private void ChangeDirection(vdFigure fig)
    {
      AlcMultiline.ChangeDirection(Proj, fig);
    }

    /// <summary>
    /// Splits the figures of the figure's measurement. Calculation is disabled for the whole step;
    /// the finally block re-enables it even on the early return for a layer without a measurement
    /// GID.
    /// </summary>
    private void SplitMsrmntFigures(vdFigure fig)
    {
      if (fig == null) return;
      try
      {
        DisableCalc();
        if (fig.Layer.MeasurementGID() == string.Empty) return;
        SplitMsrmntFigures act = new SplitMsrmntFigures(Proj, m_DocCtrl, new Guid(fig.Layer.MeasurementGID()));
        act.Execute();
      }
      finally
      {
        EnableCalc();
      }
    }

    /// <summary>
    /// Maps the clicked button to an action type: the side-move button gives MoveSide, the
    /// figure-move button Move, the side-copy button CopySide, and any other button Copy. The
    /// document is redrawn only when the action reports success.
    /// </summary>
    private void CopyMoveFigure(vdFigure sourceFig, gPoint pt, BarItem bi)
    {
      try
      {
        DisableCalc();
        if (FigureAction.DoAction(Proj, new FigureActionInfo()
        {
          DocCtrl = m_DocCtrl,
          SourceFig = sourceFig,
          Pt = pt,
          ActionType = bi == m_DocCtrl.bbiMoveFigureSide ? FigureActionType.MoveSide :
            (bi == m_DocCtrl.bbiMoveFigure ? FigureActionType.Move :
            (bi == m_DocCtrl.bbiCopyFigureSide ? FigureActionType.CopySide : FigureActionType.Copy))
        }))
        {
          vdDoc.Redraw(true);
        }
      }
      finally
      {
        EnableCalc();
      }
    }

    /// <summary>
    /// The layer is read before AlcMultiline.DeleteFig runs and is recorded with the delete action,
    /// so undo can restore the figure on that layer.
    /// </summary>
    public override void DeleteFigure(vdFigure fig, IActionsList actionsList)
    {
      vdLayer l = fig.Layer;
      IAction act = exnLib.ActionsList.CreateAction(typeof(bririzoDrawings.DrngDeleteFigureAction), new bririzoDrawings.DrngActionParams() { ParentActionsList = actionsList, Proj = Proj, Fig = fig, DocId = new Guid(m_DocCtrl.SheetGID) });
      AlcMultiline.DeleteFig(fig);
      act.Actions.Add(act, l);
    }

    /// <summary>
    /// All figures of one measurement share a single delete action, and the measurement is
    /// recalculated once afterwards with that action.
    /// </summary>
    public override void DeleteMsrmntFigures(KeyValuePair<vdLayer, List<vdFigure>> msrmntFigs, IActionsList actionsList)
    {
      Msrmnt2d msrmnt = MsrmntBase.GetMeasurement(Proj, msrmntFigs.Key, m_DocCtrl.OperationId) as Msrmnt2d;
      IAction act = exnLib.ActionsList.CreateAction(typeof(MsrmntDeleteFiguresAction), new MsrmntActionParams() { ParentActionsList = actionsList, Info = msrmnt });      
      foreach (vdFigure fig in msrmntFigs.Value)      
        AlcMultiline.DeleteFig(fig);
      msrmnt.Calculate(true, false, true, true, act);
    }

    /// <summary>
    /// A ProjectUpdated notification goes out first; the visible layers, with imgList filled
    /// through the ref argument, are then analysed against the regions of this sheet. The image
    /// dialog opens only when the analysis returns true.
    /// </summary>
    private void AnalyzeMeasurementsInRegions(string fname)
    {
      Notifications.NotificationsManager.SendNotification(new ProjectDomainNotificationMessage(ProjectDomainNotificationCode.ProjectUpdated, Proj.ProjGID, null));

      string imgList = "";
      MeasurementsToXLS area = new MeasurementsToXLS(Proj, fname, true);
      if (area.AnalyzeRegions(m_DocCtrl.SheetGID, vdDoc.GetVisibleLayers(ref imgList)))
      {
        using (MeasurementsImagesFrm f = new MeasurementsImagesFrm(Proj, area))
        {
          f.ShowDialog();
        }
      }
    }
    #endregion [commands - popup]

    #region [commands - the rest]

    #region [region analysis]

    /// <summary>
    /// Lets the user draw a rectangle on the measurement regions layer and saves the sheet. The
    /// tooltip and the auxiliary action state are restored in finally, even if the command fails.
    /// </summary>
    private void DefineRegion()
    {
      vdDocument doc = vdDoc;
      try
      {
        m_DocCtrl.SetToolTip(RsrcMngr.GetStrRsrc("DefineRegion"));
        m_DocCtrl.SetAuxAction(true);
        m_DocCtrl.SetActiveLayer(doc.GetLayer(SpecialLayers.MeasurementRegions));
        doc.CommandAction.CmdRect(null, null);
        // Saves whether or not a rectangle was drawn.
        m_DocCtrl.SaveDoc();
      }      
      finally
      {
        m_DocCtrl.ResetToolTip();
        m_DocCtrl.SetAuxAction(false);
      }     
    }

    #endregion [region analysis]

    #region [duplicate selection]
    /// <summary>
    /// returns figures that will be duplicated; this method will omit figures like customtext
    /// </summary>
    /// <param name="sourceSel"></param>
    /// <returns></returns>
    List<vdFigure> CollectFiguresToDuplicate(vdSelection sourceSel)
    {
      List<vdFigure> loFigs = new List<vdFigure>();
      foreach (vdFigure fig in sourceSel)
      {
        // Deleted figures and figures outside measurement and annotation layers are dropped, so
        // only those two kinds get duplicated.
        if (fig.Deleted)
          continue;
        if (!fig.Layer.IsMeasurementLayer() && !fig.Layer.LayerIs(SpecialLayers.MeasurementAnnotation))
          continue;
        loFigs.Add(fig);
      }
      return loFigs;
    }

    /// <summary>
    /// Duplicates the selected measurement and annotation figures repeatedly from one base point:
    /// each pass clones the sources and lets the user move the clones, until CmdMove fails. Actions
    /// are grouped in one child actions list; measurements touched by the copies are recalculated
    /// once at the end and the whole run is added to the parent list as a single undo step.
    /// </summary>
    private void DuplicateSelection()
    {
      vdSelection sourceSel = new vdSelection();
      // Grips are copied into a separate selection because the document selection is cleared below
      // while these figures are still needed.
      sourceSel.AddRange(vdDoc.GetGripsCollection(false));
      if (sourceSel.Count == 0) return;
      List<vdFigure> sourceFigs = CollectFiguresToDuplicate(sourceSel);
      // the key is the measurement layer
      Dictionary<vdLayer, IAction> dupActions = new Dictionary<vdLayer, IAction>();
      // Becomes true after the first successful placement; recalculation, saving and registration
      // of the undo group depend on it.
      bool dupOccured = false; // if no duplication
      // Collects every action made in this run so they can be added to the parent list together.
      ActionsList actionsList = new DuplicateFiguresActionsList(m_DocCtrl.m_ActionsList);
      try
      {
        vdDoc.SelectFigure(null);
        // The highlighted sources show the user what is being copied while the selection is empty.
        foreach (vdFigure fig in sourceSel) fig.SetHighlight();
        StartRecording();
        m_ControlTooltipInEvent = false;
        gPoint firstPt = vdPointExt.GetTempPoint(vdDoc, RsrcMngr.GetStrRsrc("FromPoint"));
        // Returning here still runs the finally cleanup: tooltip, recording, highlight and redraw.
        if (firstPt == null) return;
        vdDoc.ToolTipText = RsrcMngr.GetStrRsrc("ToPoint");
        while (true)
        {
          vdSelection newSel = new vdSelection();
          // Fresh clones are made on each pass, so every placement gets its own set of figures.
          foreach (vdFigure fig in sourceFigs) newSel.Add(fig.Clone(vdDoc) as vdFigure); // make the duplicates and move them        
          bool cmdOk = true;
          try
          {
            DisableCalc();
            m_DocCtrl.SetAuxAction(true);
            // The clones are moved from the first point to a point the user picks; a false result
            // ends the loop.
            cmdOk = vdDoc.CommandAction.CmdMove(newSel, firstPt, null);
            if (!cmdOk)
              break;
          }
          finally
          {
            m_DocCtrl.SetAuxAction(false);
            // When CmdMove failed, cmdOk is false, so the clones of that pass are not added to the
            // document and the break leaves the loop.
            if (cmdOk)
            {
              foreach (vdFigure fig in newSel)
              {
                // a figure belongs to a gidded measurement or is an annotation (e.g. text, image)                
                bool isMsrmntFig = !string.IsNullOrEmpty(fig.Layer.MeasurementGID());
                IAction action = null;
                // Each annotation copy gets its own duplicate action in the child list.
                if (!isMsrmntFig)
                  action = ActionsList.CreateAction(typeof(bririzoDrawings.DrngDuplicateFigureAction), new bririzoDrawings.DrngActionParams() { ParentActionsList = actionsList, Proj = Proj, Fig = fig, DocId = new Guid(m_DocCtrl.SheetGID) });
                else
                {
                  IAction msrmntAction = null;
                  // The duplicate action of a measurement is created on its first copied figure
                  // and reused for the rest.
                  if (!dupActions.TryGetValue(fig.Layer, out msrmntAction))
                  {
                    Msrmnt2d msrmnt = MsrmntBase.GetMeasurement(Proj, fig.Layer, m_DocCtrl.OperationId) as Msrmnt2d;
                    msrmntAction = ActionsList.CreateAction(typeof(Msrmnt2dDuplicateFiguresAction), new MsrmntActionParams() { ParentActionsList = actionsList, Info = msrmnt });
                    dupActions.Add(fig.Layer, msrmntAction);
                  }    
                }
                vdDoc.ActiveLayOut.Entities.AddItem(fig);
                // A copy carrying auxiliary multiline figures is cleared and expanded again, so it
                // gets its own auxiliary figures instead of those of its source.
                if (AlcMultiline.FigHasAux(fig))
                {
                  AlcMultiline.ClearFig(fig);
                  AlcMultilineAction.DoExpand(Proj, null, fig);
                }
                if (action != null)
                  action.Actions.Add(action, fig.Layer);
              }
              dupOccured = true;
            }
            // Calculation is re-enabled after every pass, whether the move succeeded or not.
            EnableCalc();
            // The selection is emptied; the placed figures stay in the document.
            newSel.RemoveAllElements();
          }
        }
      }
      finally
      {
        vdDoc.ToolTipText = "";
        m_ControlTooltipInEvent = true;
        StopRecording();
        foreach (vdFigure fig in sourceSel) fig.SetHighlight(false);
        try
        {
          // Recalculation is bracketed by START and END notifications, with END sent in finally so
          // it goes out even if a calculation throws.
          Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MeasurementSelectionExpand, Proj.ProjGID, "START"));
          if (dupOccured)
          {
            // Each measurement that got copies is recalculated once, with the duplicate action
            // made for its layer.
            foreach (var kvp in dupActions)
            {
              (MsrmntBase.GetMeasurement(Proj, kvp.Key, m_DocCtrl.OperationId) as Msrmnt2d).Calculate(true, true, true, true, kvp.Value);
            }
            m_DocCtrl.SaveDoc();
            // The child actions list goes into the parent list as one entry, so one undo removes
            // all copies of the run.
            actionsList.ParentActionsList.Add(actionsList, null);
          }
        }
        finally
        {
          Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.MeasurementSelectionExpand, Proj.ProjGID, "END"));
        }
        vdDoc.SelectFigure(null);
        vdDoc.ClearEraseItems();
        m_DocCtrl.DocDraw(false);
      }
    }
    #endregion [duplicate selection]

    #region [popup commands]

    /// <summary>
    /// Picks a figure data editor by figure kind and measurement type, then recalculates and saves
    /// only when the editor returns OK. The action is created beforehand and passed to Calculate. A
    /// figure without figure data does nothing.
    /// </summary>
    void EditFigData(vdFigure fig)
    {
      string fd = Msrmnt2d.GetFigureData(m_DocCtrl.OperationId, Proj, fig, true);
      if (string.IsNullOrEmpty(fd)) return;
      bool okPressed = false;
      Msrmnt2d m = MsrmntBase.LoadMeasurement(m_DocCtrl.OperationId, Proj, new Guid(fig.Layer.MeasurementGID()), HostServices.MsrmntClassType.MsrmntFactory, vdDoc, null) as Msrmnt2d;
      IAction act = ActionsList.CreateAction(typeof(Msrmnt2dEditFigureDataAction), new MsrmntActionParams() { Info = m, ParentActionsList = m_DocCtrl.m_ActionsList });
      if (fig is vdPolyline) // measurement = nodes
      {
        // In figure-by-figure measurements the figure's instance number comes from "FigMINo",
        // defaulting to 0, and its job type selects the editor: cumulative depth length, plain
        // cumulative depth length and height use the parameter editor, all other types the node
        // editor.
        if (m.MSRMNTType == (int)HostServices.MsrmntClassType.MsrmntFactoryFigByFig)
        { // alternating measurements
          int miNo = ILVSLib.ilLIB.ToInt(fig.GetXPropStr("FigMINo"), 0);
          int miType = m.MIJobType(miNo);
          if ((miType == (int)HostServices.MsrmntJobType.CumulativeDepthLength) 
            || (miType == (int)HostServices.MsrmntJobType.CumulativePlainDepthLength) 
            || (miType == (int)HostServices.MsrmntJobType.Height))
            okPressed = MsrmntFigDataParamFrm.EditFigureData(m, m_DocCtrl, fig);
          else
            okPressed = MsrmntFigDataNodesFrm.EditFigureData(m, m_DocCtrl, fig as vdPolyline);
        }
        else
        { // normal measurement of bar number kind
          // Otherwise a "Length" token in the figure data selects the line segment editor; without
          // one the node editor is used.
          if (ilLIB.ReadToken("Length", fd, ";") != "")
            okPressed = MsrmntFigDataLineSegmentsFrm.EditFigureData(m, m_DocCtrl, fig);
          else
            okPressed = MsrmntFigDataNodesFrm.EditFigureData(m, m_DocCtrl, fig as vdPolyline);
        }
      }        
      else if (fig is vdLine) // measurement = one line segment
      {
        if (Msrmnt2dUtils.FigDataParam(fig, "Height") != "") 
          okPressed = MsrmntFigDataParamFrm.EditFigureData(m, m_DocCtrl, fig);
        else
          okPressed = MsrmntFigDataLineSegmentsFrm.EditFigureData(m, m_DocCtrl, fig);
      }
      else if (fig is vdCircle || fig is vdRect || fig is vdEllipse)
      {
        // Circles, rectangles and ellipses are editable only when they carry a "Height" parameter;
        // otherwise okPressed stays false and nothing is recalculated.
        if (Msrmnt2dUtils.FigDataParam(fig, "Height") != "")
          okPressed = MsrmntFigDataParamFrm.EditFigureData(m, m_DocCtrl, fig);
      }
      else if (fig is vdInsert) // measurement = param
        okPressed = MsrmntFigDataParamFrm.EditFigureData(m, m_DocCtrl, fig);
      if (okPressed)
      {
        m.Calculate(true, true, true, true, act);     
        m_DocCtrl.SaveDoc();
      }
    }

    /// <summary>
    /// Node data is updated first, then the measurement of the polyline's layer is recalculated
    /// without an undo action.
    /// </summary>
    protected override void UpdateFigureOnNodeChange(vdPolyline pl, int nodeNo, bool isAdd)
    {
      PolylineNodes.UpdateNodeData(m_DocCtrl.OperationId, Proj, pl, nodeNo, isAdd);
      (MsrmntBase.GetMeasurement(Proj, pl.Layer, m_DocCtrl.OperationId) as Msrmnt2d).Calculate(true, true, false, true, null);
    }

    /// <summary>
    /// Sends an edit request for the figure's measurement, for example
    /// "MeasurementGid=&lt;gid&gt;;InstanceNo=2" for a figure whose "FigMINo" is 2; a missing
    /// instance number becomes 0.
    /// </summary>
    private void EditMeasurement(vdFigure fig)
    {
      if (fig == null || !fig.Layer.IsMeasurementLayer())
        return;
      Notifications.NotificationsManager.SendNotification(new ProjectViewNotificationMessage(ProjectViewNotificationCode.EditMeasurement, Proj.ProjGID, string.Format("MeasurementGid={0};InstanceNo={1}", fig.Layer.MeasurementGID(), ilLIB.ToInt(fig.GetXPropStr("FigMINo"), 0))));
    }

    /// <summary>
    /// Shows the measurement's current hyperlink in an input box and stores the edited value only
    /// when the user confirms; figures without a measurement GID are ignored.
    /// </summary>
    private void EditHyperlink(vdFigure fig)
    {
      Guid msrmntId = ilLIB.GetGuid(fig.Layer.MeasurementGID());
      if (msrmntId == Guid.Empty) return;
      object hyperlink = Proj.MdtrExec(ProjMdtrActions.GetMeasurementHyperlink, msrmntId, false);
      if (InputValueFrm.GetValue(RsrcMngr.GetStrRsrc("EnterHyperlink"), RsrcMngr.GetStrRsrc("Hyperlink"), "H", false, 400, ref hyperlink))
        Proj.MdtrExec(ProjMdtrActions.SetMeasurementHyperlink, new HyperlinkPrms(msrmntId, hyperlink.ToString()), false);
    }

    /// <summary>
    /// Creates or updates a note: blank text, after trimming, does nothing. With no note the user
    /// picks an insertion point and a new text is placed on the annotation layer in model space; an
    /// existing note keeps its position. Text, height and colour are then applied, and the sheet
    /// saved and redrawn.
    /// </summary>
    private void UpdateNote(vdMText note, string noteText, double textHeight, Color TextColor)
    {
      if (noteText.Trim() == "") return;
      if (note == null)
      {
        gPoint pt = null;
        try
        {
          m_DocCtrl.SetAuxAction(true);
          m_DocCtrl.SetButtons();
          m_DocCtrl.SetToolTip(RsrcMngr.GetStrRsrc("InsertionPoint"));
          // Picking happens inside an auxiliary action; the finally block restores the buttons and
          // tooltip even when the pick is cancelled.
          pt = GetTempPoint();
          if (pt == null)
            return;
        }
        finally
        {
          m_DocCtrl.SetAuxAction(false);
          m_DocCtrl.SetButtons();
          m_DocCtrl.ResetToolTip();
        }
        note = new vdMText();
        // The document defaults are applied before the layer and position are set.
        note.SetUnRegisterDocument(vdDoc);
        note.setDocumentDefaults();
        note.Layer = vdDoc.GetLayer(SpecialLayers.MeasurementAnnotation);
        note.InsertionPoint = new gPoint(pt);
        vdDoc.Model.Entities.AddItem(note);
      }
      else
        note.BoxWidth = 0; // so that it will not wrap, if its width was to be changed at some point
      note.TextString = noteText.Trim();
      note.Height = textHeight;
      note.PenColor = new vdColor(TextColor);
      note.Update();
      m_DocCtrl.SaveDoc();
      m_DocCtrl.DocDraw(false);
    }

    private void EditNote(vdMText txt)
    {
      if (txt == null) return;
      using (EditDrawingNoteFrm f = new EditDrawingNoteFrm(m_DocCtrl.OperationId, txt))
      {
        if (f.ShowDialog() != DialogResult.OK) return;
        UpdateNote(txt, f.Note, f.TextHeight, f.TextColor);
      }
    }
    #endregion [popup commands]

    /// <summary>
    /// The length comes from the running measurement; the bool result is passed through as well.
    /// </summary>
    public override bool GetLength(ref double r)
    {
      return m_PerformMeasurement.GetLength(ref r);
    }

    #region project/measurement selection

    /// <summary>
    /// Asks for a label text and zooms to the first label insert whose mark name matches it
    /// ignoring case. Only inserts on non-frozen layers with a KeyMark above 0 are checked; an
    /// empty or whitespace entry does nothing. The wait cursor is restored in finally.
    /// </summary>
    public override void LabelSearch()
    {
      object label = null;
      if (InputValueFrm.GetValue(RsrcMngr.GetStrRsrc("EnterLabel"), RsrcMngr.GetStrRsrc("Label"), "S", false, -1, ref label))
        if (label != null && !string.IsNullOrEmpty(label.ToString().Trim()))
        {
          string labelText = label.ToString();
          vdInsert foundLabel = null;
          Cursor cursor = Cursor.Current;
          try
          {
            Cursor.Current = Cursors.WaitCursor;
            vdDoc.ClearEraseItems();
            foreach (vdFigure fig in vdDoc.ActiveLayOut.Entities)
            {
              if (fig.Layer.IsFrozen()) continue;
              if (!(fig is vdInsert)) continue;
              if (MsrmntXProps.GetMsrmntXPropInt(fig, MsrmntXPropsEnum.KeyMark, null) <= 0) continue;
              if (string.Compare(labelText, MsrmntXProps.GetMsrmntXPropStr(fig, MsrmntXPropsEnum.MarkName), true) == 0)
              {
                foundLabel = fig as vdInsert;
                break;
              }
            }
          }
          finally { Cursor.Current = cursor; }
          if (foundLabel == null)
            ilLIB.MsgBoxRsrc("LabelNotFound");
          else
            ZoomOnLabel(foundLabel);
        }
    }    

    public override void ZoomOnLabel(vdInsert label)
    {
      if (label == null) return;
      vdDoc.ZoomOnBox(label.BoundingBox, 10);
    }

    /// <summary>
    /// An empty id does nothing. The measurement layer is unfrozen before zooming, so its figures
    /// are visible in the zoomed view.
    /// </summary>
    public override void ZoomOnMsrmnt(Guid msrmntId)
    {
      if (msrmntId == Guid.Empty) return;
      vdLayer layerMsrmnt = vdDoc.GetMeasurementLayer(msrmntId.ToString());
      layerMsrmnt.SetFrozen(false, false, false);
      vdDoc.ZoomOnBox(layerMsrmnt.GetReferenceObjects().GetBoundingBox(true, true), 0.2);
    }
    #endregion [project/measurement selection]

    public override bool EditMeasurement(string msrmntId, IActionsList actionsList = null)
    {
      return m_PerformMeasurement.EditMsrmnt(msrmntId, actionsList);
    }

    /// <summary>
    /// Resumes drawing on an existing measurement: the layer must be a measurement layer, otherwise
    /// a message is shown. IsPlus selects direction 1, otherwise -1.
    /// </summary>
    public override void ContinueMeasurement(bool IsPlus, Guid msrmntId)
    {
      vdLayer ml = vdDocumentExt.GetMeasurementLayer(vdDoc, msrmntId.ToString());
      if (!ml.IsMeasurementLayer())
      {
        ilLIB.MsgBoxRsrc("MeasurementNotFound");
        return;
      }
      m_DocCtrl.SetActiveLayer(ml);
      m_PerformMeasurement.DoMeasurement(typeof(Msrmnt2dContinueAction), 0, "", ml, Guid.Empty.ToString(), IsPlus == true ? 1 : -1);
    }

    /// <summary>
    /// Starts a new measurement action with the given type and spec id; the method always returns
    /// null.
    /// </summary>
    public override IMsrmntBase AddMeasurement(int msrmntType, Guid msrmntSpecId, Guid msrmntParentId, string msrmntDescr = "")
    {
      m_PerformMeasurement.DoMeasurement(typeof(Msrmnt2dNewAction), msrmntType, "", null, msrmntSpecId.ToString(), 1);      
      return null;
    }

    #region commands
    #region [enabling/disabling buttons]

    /// <summary>
    /// Each button's current Enabled is ANDed with whether anything is selected, so this can only
    /// switch buttons off: Move enabled with an empty selection ends disabled. The rotate items
    /// share one flag and Clear Labels follows Label Figures.
    /// </summary>
    public override void EnableButtons(HostServices.DrawingOperationMode dom, bool enable)
    {
      bool hasSelection = vdDoc.GetGripsCollection(false).Count > 0;
      m_DocCtrl.bbiDeleteX__Selected.Enabled = m_DocCtrl.bbiDeleteX__Selected.Enabled & hasSelection;      
      m_DocCtrl.bbiDuplicate__Selection.Enabled = m_DocCtrl.bbiDuplicate__Selection.Enabled & hasSelection;
      m_DocCtrl.bbiMove__Selection.Enabled = m_DocCtrl.bbiMove__Selection.Enabled & hasSelection;
      bool enableRotate = m_DocCtrl.bbiRotate.Enabled & hasSelection;
      m_DocCtrl.bbiRotate.Enabled = enableRotate;
      m_DocCtrl.bbiRotate__Selection.Enabled = enableRotate;
      m_DocCtrl.bbiRotate_Anticlockwise90.Enabled = enableRotate;
      m_DocCtrl.bbiRotate_Clockwise90.Enabled = enableRotate;      
      m_DocCtrl.bbiLabelFigures.Enabled = m_DocCtrl.bbiLabelFigures.Enabled & hasSelection;
      m_DocCtrl.bbiClearLabels.Enabled = m_DocCtrl.bbiLabelFigures.Enabled;
    }
    #endregion [enabling buttons]
    #endregion [commands]

    public override bool InMeasurement
    {
      get
      {
        return m_PerformMeasurement.InMeasurement;
      }
    }

    /// <summary>
    /// The first matching type test chooses the ValidProps entry; a figure of any other kind is
    /// never treated as modified.
    /// </summary>
    public override bool FigIsModified(vdFigure fig, string propertyName)
    {
      int index = -1;
      if (fig is vdPolyline) index = polylineValidProps;
      else if (fig is vdLine) index = lineValidProps;
      else if (fig is vdArc) index = arcValidProps;
      else if (fig is vdEllipse) index = ellipseValidProps;
      else if (fig is vdCircle) index = circleValidProps;
      else if (fig is vdRect) index = rectValidProps;
      else if (fig is vdInsert) index = insValidProps;
      else if (fig is vdDimension) index = dimValidProps;
      else return false;
      // Each list and the name are wrapped in ';' so only whole names match: "Center" matches
      // "Radius;StartAngle;EndAngle;Center" but "Cent" does not. The match ignores case, and a
      // multi-name entry such as "StartPoint;EndPoint" becomes several separate tokens.
      return (";" + ValidProps[index] + ";").IndexOf(";" + propertyName + ";", StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    /// <summary>
    /// Accepts only dimensions with a "ParamFig" property. The text up to the first '_' becomes
    /// pname and, with prps passed by ref, the rest is parsed into miNo; for "Height_2" the name is
    /// "Height". It also refreshes the dimension text with the adjusted length.
    /// </summary>
    bool IsParamFig(vdFigure fig, ref string pname, ref int miNo)
    {
      if (!(fig is vdDimension)) return false;
      string prps = fig.GetXPropStr("ParamFig");
      if (prps == "") return false;
      pname = ilStandardLIB.StrUpToToken(ref prps, "_");
      miNo = prps.ToIntegerV2();
      vdDimension dim = fig as vdDimension;
      // The raw length goes through AdjustMeasurement for the project before being shown as the
      // dimension text.
      double len = (double)vdDoc.AdjustMeasurement((decimal)dim.DimLength, Proj);
      dim.dimText = string.Format("{0}", len.ToString());
      return true;
    }
    #endregion commands

    /// <summary>
    /// Draws a closed, hatched polyline on the measured regions layer in the colour chosen in the
    /// dialog, labels it with a text at its centre, and links the two through handle properties.
    /// Cancelling the dialog draws nothing; escaping the polyline skips the text and the save still
    /// runs.
    /// </summary>
    public void DrawMeasuredRegion()
    {
      using (MeasuredRegionFrm dlg = new MeasuredRegionFrm(m_DocCtrl.OperationId))
      {
        dlg.MeasuredRegionColor = m_DocCtrl.DocAL.PenColor.SystemColor;
        dlg.MeasuredRegionDescr = RsrcMngr.GetStrRsrc("AreaDescription");
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;
        try
        {
          vdDocument doc = vdDoc;
          m_DocCtrl.SetAuxAction(true);
          m_DocCtrl.SetActiveLayer(doc.GetLayer(SpecialLayers.MeasuredRegions));
          try
          {
            m_DocCtrl.DocAL.PenColor = new vdColor(dlg.MeasuredRegionColor);
            // The hatch setting applies only to this polyline and is reset in finally.
            m_PerformMeasurement.SetAreaHatch(new vdColor(dlg.MeasuredRegionColor)); // fill the poly with the region color
            vdPolyline pl1 = m_PerformMeasurement.GetPolyline(false);
            // do not draw text if measure has not initialized (esc has been pressed)
            if (pl1 != null)
            {
              pl1.PenColor = new vdColor(m_DocCtrl.DocAL.PenColor.SystemColor); // it is got from the globals
              pl1.Flag = VdConstPlineFlag.VdPLINE_CLOSED; // otherwise result will probably not be as expected         
              pl1.Update();
              pl1.AddToDoc(doc);
              // use text entities instead of customs, because they will be faster
              vdText txt1 = new vdText();
              txt1.SetUnRegisterDocument(doc);
              txt1.setDocumentDefaults();
              // The text goes to the middle of the polyline's bounding box.
              txt1.InsertionPoint = new gPoint(pl1.BoundingBox.MidPoint);
              txt1.Style = doc.alcMeasuredAreaTextStyle();              
              txt1.TextString = dlg.MeasuredRegionDescr;
              txt1.PenColor = new vdColor(System.Drawing.Color.Blue);
              doc.ActiveLayOut.Entities.AddItem(txt1);
              doc.ActiveLayOut.Entities.ChangeOrder(txt1, true);
              doc.ActiveLayOut.Entities.ChangeOrder(pl1, true);
              // text on top of main drawing
              doc.ActiveLayOut.Entities.ChangeOrder(doc.MainDrawing(), true);
              // add interchange data
              pl1.SetXProp("MeasuredRegionTextHandle", txt1.Handle.Value);
              // Each entity stores the other's handle, so AlterMeasuredRegion can find the pair
              // from either one.
              txt1.SetXProp("MeasuredRegionPolylineHandle", pl1.Handle.Value);
              m_DocCtrl.DocDraw(false);
            }
          }
          finally
          {
            m_PerformMeasurement.ResetAreaHatch(); // with an autohatch polyline after this polyline, the region would not be available
          }
          m_DocCtrl.SaveDoc();
        }
        finally { m_DocCtrl.SetAuxAction(false); }
      }
    }

    /// <summary>
    /// Finds the region polyline and its text from either entity through the stored handles, then
    /// edits the colour and description. Returns false when the pair is incomplete and true once it
    /// is found, even if the dialog is cancelled.
    /// </summary>
    private bool AlterMeasuredRegion(vdObject obj)
    {
      vdPolyline pl = null;
      vdText txt = null;
      if (obj is vdPolyline)
      {
        pl = obj as vdPolyline;
        string txtHd = pl.GetXPropStr("MeasuredRegionTextHandle");
        if (txtHd != "") txt = vdDoc.FindFromHandle(new vdHandle(Convert.ToUInt64(txtHd)), typeof(vdText)) as vdText; // it must belong to the same document                
      }
      else if (obj is vdText)
      {
        txt = obj as vdText;
        string txtPl = txt.GetXPropStr("MeasuredRegionPolylineHandle");
        if (txtPl != "") pl = vdDoc.FindFromHandle(new vdHandle(Convert.ToUInt64(txtPl)), typeof(vdPolyline)) as vdPolyline; // it must belong to the same document        
      }
      if (pl == null || txt == null) return false;
      using (MeasuredRegionFrm dlg = new MeasuredRegionFrm(m_DocCtrl.OperationId))
      {
        dlg.MeasuredRegionColor = pl.PenColor.SystemColor;
        dlg.MeasuredRegionDescr = txt.TextString;
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
          pl.PenColor = new vdColor(dlg.MeasuredRegionColor);
          // The hatch fill follows the new pen colour, so outline and fill stay the same colour.
          pl.HatchProperties.FillColor.CopyFrom(pl.PenColor);
          pl.UpdateEx();
          txt.Invalidate();
          txt.TextString = dlg.MeasuredRegionDescr;
          txt.UpdateEx();
          m_DocCtrl.DocDraw(false);
          m_DocCtrl.SaveDoc();
        }
      }
      return true;
    }

    /// <summary>
    /// Maps the mouse location to pixels and picks entities there; only when the first hit is a
    /// table cell is the double click treated as a table click. The cell's label id and measurement
    /// id lead to the label insert and then to its main figure, which is focused. Returns true for
    /// any cell hit, even when no figure was found.
    /// </summary>
    private bool ClickOnTable()
    {
      gPoint wp = vdDoc.ActiveLayOut.OverAllActiveAction.MouseLocation;
      if (wp != null)
      {
        gPoint dp = vdDoc.World2PixelMatrix.Transform(wp);
        System.Drawing.Point pt = new System.Drawing.Point((int)dp.x, (int)dp.y);
        vdArray<vdFigure> loEntityList;
        vdArray<Matrix> loMatrixList;
        vdDoc.ActiveLayOut.GetInnerEntitiesListFromPoint(vdDoc.ActiveLayOut.Entities, pt, vdDoc.GlobalRenderProperties.PickSize, out loEntityList, out loMatrixList, false);
        if (loEntityList.Count <= 0 || !(loEntityList[0] is vdAlcCell))
          return false;
        vdAlcCell cell = loEntityList[0] as vdAlcCell;
        // A missing or unparsable label id gives 0, which skips the lookup.
        ulong figId = ilLIB.ToULong(cell.GetXPropStr("M2dTblLabelId"), 0);
        Guid msrmntId = ilLIB.GetGuid(cell.GetXPropStr("M2dTblLabelMsrmntId").ToString());
        vdLayer ml = vdDocumentExt.GetLayerOnXProp(vdDoc, "MSRMNTGID", msrmntId.ToString());
        vdInsert lbl = null;
        if (ml != null && figId > 0 && (lbl = ml.GetFigByLrFigId(figId) as vdInsert) != null)
        {
          ulong mainFigId = MsrmntXProps.GetMsrmntXPropLong(lbl, MsrmntXPropsEnum.MainLrFigId);
          vdFigure fig = null;
          if (mainFigId > 0 && (fig = ml.GetFigByLrFigId(mainFigId)) != null)
            FocusFigure(fig, true);
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Replaces the selection with the figure and recentres the view on it only when it lies
    /// outside the visible area; the zoom level is not changed. Always returns true.
    /// </summary>
    private bool FocusFigure(vdFigure fig, bool resetZoom)
    {
      vdDoc.ClearSelection();
      fig.AddToSelection();
      if (!fig.InVisibleArea())
        vdDoc.ActiveLayOut.ViewCenter = new gPoint(fig.BoundingBox.MidPoint);
      m_DocCtrl.DocDraw(false);
      return true;
    }
  }
}
