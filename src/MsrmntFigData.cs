/*
 * Provides two modal editors for the "FigData" extended property of drawing figures.
 * MsrmntFigDataNodesFrm shows one value per polyline vertex in a grid, which PolylineNodes builds
 * and saves. While that dialog is open it hooks the document's figure drawing so that a cross
 * marks the vertex of the focused row. PolylineNodes reads values stored as "name=v1/v2/..." on
 * the polyline, or one value from fallback figure data; on save it writes the list back and moves
 * a shared instance value onto sibling polylines. MsrmntFigDataParamFrm edits a single
 * "name=value" pair for any figure, and each static EditFigureData returns true only when OK
 * produced a changed string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors.Controls;

using exnLib;
using bririzoDrawings;
using bririzoDrawings.UI;
using exnMsrmnts2d;
using exnMsrmnts2d.Data;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using exnMediatorLib;
using ILVSLib;
using ILStandardLIB;

using VectorDraw;
using VectorDraw.Actions;
using VectorDraw.Professional;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;
using VectorDraw.Serialize;
using VectorDraw.Geometry;

namespace norriVel
{
  public partial class MsrmntFigDataNodesFrm : ilFormDialog
  {
    #region Data Members
    /// <summary>
    /// Grid rows and their load and save logic, built in Init only after m_DocCtrl and m_Pl are
    /// set, because PolylineNodes reads both through this form.
    /// </summary>
    PolylineNodes m_Nodes = null;
    public vdPolyline m_Pl = null;
    public DocCtrl m_DocCtrl = null;
    /// <summary>
    /// Vertex positions captured in Init and indexed from 0; the marker is drawn from these.
    /// </summary>
    gPoint[] m_Points = null;
    /// <summary>
    /// 1-based NodeNo of the focused row; 0 means no marker is drawn.
    /// </summary>
    int m_CurrentNode = 0;
    private Msrmnt2d m_Msrmnt = null;
    #endregion

    #region FigData - Slope
    /// <summary>
    /// The freeze setting pushed here and the draw handler are both undone in finally, even if
    /// ShowDialog throws. UpdatePolycross then redraws the polyline with the handler gone.
    /// </summary>
    public static bool EditFigureData(Msrmnt2d msrmnt, DocCtrl docCtrl, vdPolyline pl) {
      using(MsrmntFigDataNodesFrm frm = new MsrmntFigDataNodesFrm(Guid.Empty, msrmnt, docCtrl, pl)) {
        try {
          pl.Document.FreezeEntityDrawEvents.Push(false);
          pl.Document.OnDrawFigure += frm.mDocument_OnDrawFigure;
          // UpdateData ^ true is !UpdateData, so pressing OK without changing FigData also returns
          // false.
          if(frm.ShowDialog() == DialogResult.Cancel || (frm.UpdateData ^ true)) {
            return false;
          }
        }
        finally {
          pl.Document.FreezeEntityDrawEvents.Pop();
          pl.Document.OnDrawFigure -= frm.mDocument_OnDrawFigure;
          frm.UpdatePolycross();
        }
      }
      return true;
    }
    /// <summary>
    /// Set only by btnOk_Click, from the result of SetNodesData.
    /// </summary>
    public bool UpdateData {
      get;
      set;
    }
    public MsrmntFigDataNodesFrm(Guid operationId,Msrmnt2d msrmnt, DocCtrl docCtrl, vdPolyline pl)
        : base(operationId)
    {
      InitializeComponent();
      AdjustStandardButtonsPositions(false, true);
      // Without a DocCtrl no fields are set and Init never runs, so the draw handler and
      // UpdatePolycross return early on their null checks.
      if (docCtrl == null) return;
      
      PrepareControls(null,null, null);
      this.m_DocCtrl = docCtrl;
      m_Msrmnt = msrmnt;
      // The title is the resource for the parameter name found in the figure data, or for the
      // NoParamInFigData key when no name is found.
      Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(PolylineNodes.Param(m_DocCtrl.OperationId, m_DocCtrl.Proj,pl));
      StartPosition = FormStartPosition.Manual;
      // Positions the dialog from the drawing control's Left and Top, converted to screen
      // coordinates by that control.
      Point p = docCtrl.vdfcDoc.PointToScreen(new Point(docCtrl.vdfcDoc.Left, docCtrl.vdfcDoc.Top));
      Location = new Point(p.X, p.Y);
      
      // m_Pl must be assigned before Init, which reads it directly and through PolylineNodes.
      m_Pl = pl;
      Init();
    }
    private void Init() {
      gvNodes.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gvNodes_FocusedRowChanged);
      m_Nodes = new PolylineNodes(this, m_Msrmnt);
      ilUIUtils.AssignDataSource(gcNodes, m_Nodes.Nodes);
      // Starts the marker on the first vertex, matching NodeNo 1.
      m_CurrentNode = 1;
      m_Points = new gPoint[m_Pl.VertexList.Count];
      for(int i = 0; i < m_Pl.VertexList.Count; i++) {
        m_Points[i] = new gPoint(m_Pl.VertexList[i].VertexPoint);
      }
      UpdatePolycross();
    }
    void gvNodes_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e) {
      // The grid reports InvalidRowHandle when no row is focused, and there is no NodeNo to read
      // then.
      if(e.FocusedRowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle) {
        // Takes NodeNo from the row's own value instead of using the row handle as an index.
        m_CurrentNode = (int)gvNodes.GetRowCellValue(e.FocusedRowHandle, gcNodeNo);
        UpdatePolycross();
      }
    }
    private void btnOk_Click(object sender, EventArgs e) {
      // EditFigureData checks this result after ShowDialog returns.
      UpdateData = m_Nodes.SetNodesData();
    }
    /// <summary>
    /// Draws a plus-shaped marker at the current node. The arm length is the grip size in pixels
    /// times the drawing units per pixel, applied in view space, so the cross keeps its screen size
    /// at any zoom. With GripSize 5 and PixelSize 0.2, each arm is 1 unit. The end points are then
    /// mapped back to world space for DrawLine.
    /// </summary>
    public void mDocument_OnDrawFigure(object sender, vdRender render, ref bool cancel) {
      if(m_Points == null) return;
      if((sender is vdPolyline) == false) return;
      if(m_CurrentNode == 0) {
        return;
      }
      // NodeNo is 1-based and m_Points is 0-based.
      gPoint pt = m_Points[m_CurrentNode - 1];
      double offX = render.GlobalProperties.GripSize * render.PixelSize;

      gPoint pt1, pt2, pt3, pt4;
      pt = render.CurrentMatrix.Transform(pt);
      pt1 = new gPoint(pt.x, pt.y + offX, pt.z);
      pt3 = new gPoint(pt.x, pt.y - offX, pt.z);
      pt2 = new gPoint(pt.x + offX, pt.y, pt.z);
      pt4 = new gPoint(pt.x - offX, pt.y, pt.z);
      pt1 = render.View2Worldmatrix.Transform(pt1);
      pt2 = render.View2Worldmatrix.Transform(pt2);
      pt3 = render.View2Worldmatrix.Transform(pt3);
      pt4 = render.View2Worldmatrix.Transform(pt4);
      render.DrawLine(sender, pt1, pt3);
      render.DrawLine(sender, pt2, pt4);
    }
    /// <summary>
    /// Invalidates the bounding box widened by twice the grip size in drawing units, which covers
    /// marker arms that reach past the edge vertices. It then redraws the polyline so that
    /// OnDrawFigure runs again.
    /// </summary>
    public void UpdatePolycross() {
      if(m_Pl == null) return;
      m_Pl.Document.Invalidate(m_Pl.BoundingBox, m_Pl.Document.GlobalRenderProperties.GripSize * m_Pl.Document.ActiveRender.PixelSize * 2);

      m_Pl.Document.ActionDrawFigure(m_Pl, false);
    }

    #endregion
  }
  public class PolylineNodes
  {
    #region Data Members
    public  List<PolylineNode> Nodes {
      get;
      set;
    }
    static String NoParamInFigData = "NoParamInFigData";
    MsrmntFigDataNodesFrm m_MsrmntFigDataFrm = null;
    bool m_DataFromInstance = false;
    Msrmnt2d          m_Msrmnt = null;

    #endregion

    #region Constructor & Destructor
    public PolylineNodes(MsrmntFigDataNodesFrm frm, Msrmnt2d msrmnt){
      m_MsrmntFigDataFrm = frm;
      m_Msrmnt = msrmnt;
      GetNodesData();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Checks Height before ExtraLen and returns the first one with a non-empty token; otherwise
    /// returns the NoParamInFigData sentinel.
    /// </summary>
    public static string Param(Guid operationId, IProjectDomainExt proj, vdPolyline pl)
    {
      string data = Msrmnt2d.GetFigureData(operationId, proj, pl, false);
      if (!string.IsNullOrEmpty(data))
      {
        string[] pars = { "Height","ExtraLen" };
        foreach (string par in pars)
          if (ilLIB.ReadToken(par, data, ";") != "")
            return par;
      }
      return NoParamInFigData;
     }

    /// <summary>
    /// Keeps the per-vertex list in step when a vertex is added or removed, and rewrites FigData
    /// with this one token only. On add, "1/2/3" with nodeId 2 gives "1/1/2/3", nodeId 1 inserts an
    /// empty first value, and a nodeId past the end inserts nothing. On remove, "1/2/3" with nodeId
    /// 2 gives "1/3".
    /// </summary>
    public static void UpdateNodeData(Guid operationId, IProjectDomainExt proj, vdPolyline pl, int nodeId, bool isAdd)
    {
      string data = pl.GetXPropStr("FigData");
      data = ilLIB.ReadToken(Param(operationId, proj, pl), data, ";");
      // No stored list for this name, so there is nothing to shift.
      if (data == "")  return;
      int cnt = 0;
      string nData = "", fData = "";
      while (data != "")
      {
        string nodeVal = ILStandardLIB.ilStandardLIB.StrUpToToken(ref data, "/");
        cnt++;
        
        if (isAdd)
        {
          
          if (cnt == nodeId)
            nData = nData + "/" + fData;
          nData = nData + "/" + nodeVal;
        }
        else if (cnt != nodeId)
            nData = nData + "/" + nodeVal;
        // fData trails one value behind, which supplies the preceding node's value at the insert
        // point and the last value after the loop.
        fData = nodeVal;
        
      }
      // Every value was appended with a leading "/", so the first character is dropped. A single
      // value stands for every node, so removing its node keeps it.
      nData = nData == "" ? fData : nData.Remove(0, 1);
      pl.SetXProp("FigData", Param(operationId, proj, pl) + "=" + nData);
    }
    /// <summary>
    /// Builds one node per vertex, numbered 1 to the vertex count. Own data "2/5" on four vertices
    /// yields 2, 5, 5, 5: once the list runs out, the last value repeats, and with no values every
    /// node is 0. With fallback data, every node gets the single parName value, or the Height value
    /// when no name was found.
    /// </summary>
    private void GetNodesData() {
      Nodes = new List<PolylineNode>();
      string parName = Param(m_MsrmntFigDataFrm.m_DocCtrl.OperationId, m_MsrmntFigDataFrm.m_DocCtrl.Proj, m_MsrmntFigDataFrm.m_Pl);
      string figData = "";
      if (parName != NoParamInFigData)
          figData = ilLIB.ReadToken(parName, m_MsrmntFigDataFrm.m_Pl.GetXPropStr("FigData"), ";");       
      if(figData == "") {
        // Fallback used only when the polyline has no list of its own.
        figData = Msrmnt2d.GetFigureData(m_MsrmntFigDataFrm.m_DocCtrl.OperationId, m_MsrmntFigDataFrm.m_DocCtrl.Proj, m_MsrmntFigDataFrm.m_Pl, true);
        m_DataFromInstance = !string.IsNullOrEmpty(figData);
      }
      double val = 0;
      for(int i = 1; i <= m_MsrmntFigDataFrm.m_Pl.VertexList.Count; i++) {
        if(m_DataFromInstance == false) {
          double valPar;
          if(string.IsNullOrEmpty(figData)) 
            valPar = val;
          else {
            valPar = ilLIB.s2d(ILStandardLIB.ilStandardLIB.StrUpToToken(ref figData, "/"));
            val = valPar;
          }
          Nodes.Add(new PolylineNode(i, valPar));
        }
        else
          Nodes.Add(new PolylineNode(i, ilLIB.s2d(ilLIB.ReadToken(parName == NoParamInFigData ? "Height" : parName, figData, ";"))));
      }
    }
    /// <summary>
    /// Node values 1, 2, 2 become "Height=1/2/2" when no name was found. The return value compares
    /// this string with the old FigData, ignoring case, so only this polyline's change counts.
    /// </summary>
    public bool SetNodesData() {
      string figData = "";
      foreach(PolylineNode n in Nodes)
          figData += (figData == "" ? n.NodeVal.ToStr() : "/" + n.NodeVal.ToStr());
      string parName = Param(m_MsrmntFigDataFrm.m_DocCtrl.OperationId, m_MsrmntFigDataFrm.m_DocCtrl.Proj, m_MsrmntFigDataFrm.m_Pl);
      if (parName == NoParamInFigData) parName = "Height";
      figData = parName + "=" + figData;
      bool isChanged = String.Compare(figData, m_MsrmntFigDataFrm.m_Pl.GetXPropStr("FigData"), true) != 0;
      m_MsrmntFigDataFrm.m_Pl.SetXProp("FigData", figData);
      // When the values came from the shared instance, its token is removed from the instance row.
      // Every other non-deleted polyline with the same FigMINo then gets the old value repeated
      // once per vertex.
      if (m_DataFromInstance)
      {
        // A missing or unreadable FigMINo becomes 0.
        int mi_id = ilLIB.ToInt(m_MsrmntFigDataFrm.m_Pl.GetXPropStr("FigMINo"), 0);
        DataRow drMeasurementInstance = m_Msrmnt.MeasurementInstanceRow(mi_id, false);
        figData = drMeasurementInstance["MIData"].ToString();
        // The instance value is read before its token is removed. The related polylines
        // below receive this old shared value, not the edited node values.
        double measurement_height = ilLIB.s2d(ilLIB.ReadToken(parName, figData, ";"));
        figData = ILStandardLIB.ilStandardLIB.RemoveToken(parName,  figData, ";");
        drMeasurementInstance["MIData"] = figData;

        vdEntities entities =  m_Msrmnt.MSRMNTLayer.GetReferenceObjects();
        foreach (vdFigure entity in entities)
        {
          string figMINo = entity.GetXPropStr("FigMINo");
          if (figMINo == "") continue;
          int entity_mi_id = ilLIB.ToInt(figMINo, 0);
          if (entity_mi_id != mi_id)
            continue;
          vdPolyline pl = entity as vdPolyline;
          if (pl == null) continue;
          // The edited polyline already received its own list above.
          if ((pl.Deleted == true) || (pl == m_MsrmntFigDataFrm.m_Pl)) continue;
          figData = "";
          for (int i = 0; i < pl.VertexList.Count; i++)
            figData += (figData == "" ? measurement_height.ToStr() : "/" + measurement_height.ToStr());
          figData = parName + "=" + figData;
          pl.SetXProp("FigData", figData);
        }
      }
      return isChanged;
    }
    #endregion
  }

  public class PolylineNode
  {
    #region Data Members
    /// <summary>
    /// 1-based vertex number; its grid column cannot be edited or focused.
    /// </summary>
    public int NodeNo {
      get;
      set;
    }
    /// <summary>
    /// Value for that vertex, edited in the grid and saved by SetNodesData.
    /// </summary>
    public double NodeVal {
      get;
      set;
    }

    #endregion

    #region Contructor
    public PolylineNode(int no, double val){
      NodeNo = no;
      NodeVal = val;
    }
    #endregion
  }
  public partial class MsrmntFigDataParamFrm : ilFormDialog
  {
    #region Data Members
    /// <summary>
    /// Bound by name to teValueNum's Text in Init, so renaming this property breaks the binding.
    /// </summary>
    public double    m_Value{
      get;
      set;
    }
    /// <summary>
    /// The name is the text before the first "=" in the figure's data (its instance's when it has none).
    /// </summary>
    private string Param {
      // Recomputed on every read from a fresh GetFigureData call.
      get {
        string data = Msrmnt2d.GetFigureData(m_DocCtrl.OperationId, m_DocCtrl.Proj, m_Fig, true);
        return ILStandardLIB.ilStandardLIB.StrUpToToken(ref data, "=");
      }
    }
    public bool UpdateData {
      get;
      set;
    }
    #endregion

    #region FigData - Height
    private DocCtrl m_DocCtrl = null;
    private vdFigure m_Fig = null;
    private Msrmnt2d m_Msrmnt = null;
    /// <summary>
    /// Same flow as the node editor but without the marker; returns false on Cancel or when the
    /// value is unchanged.
    /// </summary>
    public static bool EditFigureData(Msrmnt2d msrmnt, DocCtrl docCtrl, vdFigure fig) {
      using(MsrmntFigDataParamFrm frm = new MsrmntFigDataParamFrm(Guid.Empty, msrmnt, docCtrl, fig)) {
        try {
          fig.Document.FreezeEntityDrawEvents.Push(false);
          if(frm.ShowDialog() == DialogResult.Cancel || (frm.UpdateData ^ true)) {
            return false;
          }
        }
        finally {
          fig.Document.FreezeEntityDrawEvents.Pop();
        }
      }
      return true;
    }

    public MsrmntFigDataParamFrm(Guid operationId, Msrmnt2d msrmnt, DocCtrl docCtrl, vdFigure fig) : base(operationId) {
      InitializeComponent();
      // Without a DocCtrl, m_Fig stays null and Init does not run.
      if(docCtrl == null) return;

      PrepareControls(null, null, null);
      m_DocCtrl = docCtrl;
      m_Msrmnt = msrmnt;
      StartPosition = FormStartPosition.Manual;
      Point p = docCtrl.vdfcDoc.PointToScreen(new Point(docCtrl.vdfcDoc.Left, docCtrl.vdfcDoc.Top));
      Location = new Point(p.X, p.Y);

      m_Fig = fig;
      Init();
    }
    private void Init() {
      Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(Param);
      lblValue.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(Param);
      // Loads the named token's value from the same data that Param reads.
      m_Value = ilLIB.s2d(ilLIB.ReadToken(Param, Msrmnt2d.GetFigureData(m_DocCtrl.OperationId, m_DocCtrl.Proj, m_Fig, true), ";"));
      ilLIB.SetNumRegEx(this, "");
      teValueNum.DataBindings.Add("Text", this, "m_Value");
    }
    private void btnOk_Click(object sender, EventArgs e) {
      // Replaces FigData with this single "name=value" pair, with the value passed through
      // Num2Calc. A case-insensitive compare with the old string decides UpdateData.
      string tag = string.Format("{0}={1}", Param, ilLIB.Num2Calc(m_Value.ToString()));
      UpdateData = String.Compare(tag, m_Fig.GetXPropStr("FigData"), true) != 0;
      m_Fig.SetXProp("FigData", tag);
    }

    #endregion
  }
}
