/*
 * Runs the dialog that creates or edits a 2d measurement, either tied to a drawing document or
 * standing alone without one. A constructor wires events, and the first Load runs Init. Init binds
 * the numeric text boxes to a Msrmnt2dInputParams object, arranges the tab for the measurement
 * type, and loads the form from the measurement or from defaults. The radio groups are encoded
 * into a job-type number and an MIData token string through a shared table, and an existing
 * instance's job type is decoded back into those radios. On OK, DoChecks validates the input and
 * Data2Measurement writes the values back to Msrmnt. Two buttons also close the dialog with OK so
 * a value can be taken from the drawing, and the Activated handler copies that value into the
 * parameter grid.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Text;

using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Geometry;

using ILStandardLIB;
using ILVSLib;
using HostServices;

using exnLib;
using exnMediatorLib;
using exnMsrmntsBase;
using exnMsrmntsBaseUI;
using exnMsrmnts2d;

using exnProject;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace norriVel
{
  /// <summary>
  /// Only a drawing measurement (Msrmnt.MsrmntDocCtrl set) gets the job-type radios, line type,
  /// parameter grid and instance handling. A measurement without a drawing keeps just description,
  /// category, unit, quantity and its WP link.
  /// </summary>
  public class Msrmnt2dFrm : ilForm
  {
    private LineTypeCtrl m_LineTypeCtrl = null;
    private ImageCollection m_ImageCollection;

    /// <summary>
    /// Number of rows of m_avJobType: one per area or volume direction radio value (1 to 3).
    /// </summary>
    private const int m_MeasurementDirectionsNo = 3;
    /// <summary>
    /// Number of columns of m_avJobType: one per area or volume measurement-type radio value (1 to
    /// 4). In the counting direction a column is chosen by CountType instead.
    /// </summary>
    private const int m_MeasurementTypesNo = 4;

    private PanelControl pcButtons;
    private SimpleButton sbOK;
    private SimpleButton sbCancel;
    private PanelControl pcMeasurementData;
    private LookUpEdit luMeasurementCateg;
    private LabelControl lblCateg;
    private ColorEdit ceColor;
    private TextEdit teDescr;
    private LabelControl lblColor;
    private LabelControl lblDescr;
    private LabelControl lblCoefNum;
    private LabelControl lblUnit;
    private TextEdit teCoefNum;
    private TextEdit teUnit;
    private MemoEdit meComments;
    private LabelControl lblNotes;
    private DevExpress.XtraEditors.LabelControl lblWP;
    private DevExpress.XtraEditors.ButtonEdit beWP;
    private PanelControl pcMeasurementInstance;
    private DevExpress.XtraEditors.GroupControl gcMeasurementParams;
    private DevExpress.XtraGrid.GridControl xgMeasurementParams;
    private DevExpress.XtraGrid.Views.Grid.GridView xgvMeasurementParams;
    private DevExpress.XtraGrid.Columns.GridColumn gcDescr;
    private DevExpress.XtraGrid.Columns.GridColumn gcCode;
    private DevExpress.XtraGrid.Columns.GridColumn gcValue;
    private DevExpress.XtraEditors.GroupControl gcMeasurementDetails;
    private DevExpress.XtraTab.XtraTabControl xtcMeasurementType;
    private int InitialAnalysisInTriangles { get; set; }
    private MeasurementInstanceCtrl ctrlMsrmntInstance { get; set; }
    private DevExpress.XtraTab.XtraTabPage xtpMsrmntType1;
    private DevExpress.XtraEditors.PanelControl pnlCount;
    private DevExpress.XtraEditors.LabelControl lblCountMeasurementType;
    private DevExpress.XtraEditors.SimpleButton sbGetArea;
    public DevExpress.XtraEditors.TextEdit teBlockValNum;
    private DevExpress.XtraEditors.LabelControl lblBlockVal;
    private DevExpress.XtraEditors.RadioGroup rgCount;
    /// <summary>
    /// True when the description box edits the measurement itself. That holds in the two FlyMeasure
    /// create modes and without a drawing. Otherwise the box shows "descr - instance" and
    /// Data2Measurement leaves MSRMNTDescr untouched.
    /// </summary>
    private bool IsMeasurementDescr { get { return Msrmnt.OperationMode == MeasurementOpMode.FlyMeasureCreate || Msrmnt.OperationMode == MeasurementOpMode.FlyMeasureInstanceCreate || !DrngMsrmnt; } }
    /// <summary>
    /// The radio values run 1 to 4, so the setter indexes Items with value - 1. A value outside
    /// 1..4 would throw. A value whose item is disabled falls back to 1, which is why Init sets the
    /// enabled flags before the setup methods assign the stored count type.
    /// </summary>
    private int CountType
    {
      get { return (int)rgCount.EditValue; }
      set
      {
        if (rgCount.Properties.Items[value - 1].Enabled)
          rgCount.EditValue = value;
        else
          rgCount.EditValue = 1;
      }
    }
    private DevExpress.XtraTab.XtraTabPage xtpMsrmntType2;
    private DevExpress.XtraEditors.LabelControl lblLengthMeasurementType;
    private DevExpress.XtraEditors.CheckEdit cbExtraLength;
    private DevExpress.XtraEditors.RadioGroup rgLinear;
    private DevExpress.XtraTab.XtraTabPage xtpMsrmntType3;
    private DevExpress.XtraEditors.LabelControl lblAreaMeasurementType;
    private DevExpress.XtraEditors.LabelControl lblAreaMeasurement;
    private DevExpress.XtraEditors.RadioGroup rgAreaMeasurementType;
    private DevExpress.XtraEditors.RadioGroup rgAreaDirection;
    private DevExpress.XtraTab.XtraTabPage xtpMsrmntType4;
    /// <summary>
    /// Project domain set only by the second constructor. Categories, WBS, services and the drawing
    /// properties are all read through it.
    /// </summary>
    private exnLib.IProjectDomainExt Proj { get; set; }
    private OperationMode2d MsrmntDrngOperations { get { return Msrmnt.MsrmntDrngOperations as OperationMode2d; } }

    private bool AnalysisInTranglesEnabled
    {
      get
      {
        // The triangle-analysis option exists only for drawing area and volume measurements.
        // Recalc ignores a change to it in every other case.
        return DrngMsrmnt && (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area || Msrmnt.MSRMNTType == (int)eMsrmntBase.Volume);
      }
    }
    private double InitialMeasurementsCoef { get; set; }
    private double InitialMeasurementsNonDrngValue { get; set; }

    /// <summary>
    /// DoChecks compares this string with "0" to reject an empty quantity for a measurement without
    /// a drawing.
    /// </summary>
    private string MeasurementVal { get { return m_Msrmnt2DInputParams.CoefNum2d.ToString(); } }
    /// <summary>
    /// Serializes the parameter table to XML and decodes the bytes as UTF-8. It returns "" without
    /// a drawing. Data2Measurement stores it only in FlyMeasureCreate mode.
    /// </summary>
    private string MeasurementParamsDef { get { if (!DrngMsrmnt) return ""; else { MemoryStream strm = new MemoryStream(); MSRMNTParams.WriteXml(strm); byte[] byteArr = strm.ToArray(); strm.Dispose(); return new UTF8Encoding().GetString(byteArr); } } }
    /// <summary>
    /// Every drawing-only branch in the form hinges on this test.
    /// </summary>
    private bool DrngMsrmnt { get { return Msrmnt.MsrmntDocCtrl != null; } }
    private VectorDraw.Professional.vdObjects.vdDocument Doc
    {
      get
      {
        return DrngMsrmnt ? Msrmnt.MsrmntDocCtrl.vdDoc : null;
      }
    }
    /// <summary>
    /// Handle of the measurement's layer, or 0 when it has no layer yet. DoChecks compares a
    /// same-named layer against it, so a measurement is not reported as clashing with its own
    /// layer.
    /// </summary>
    private ulong MeasurementHandle { get { return Msrmnt.MSRMNTLayer != null ? Msrmnt.MSRMNTLayer.Handle.Value : 0; } }
    private System.Data.DataRow CustomMeasurement
    {
      get
      {
        // A GID equal to the empty Guid's text means there is no custom measurement. The lookup
        // must match exactly one library row; zero or several rows also yield null.
        if (Msrmnt.MSRMNTCustomMeasurementGID == Guid.Empty.ToString())
          return null;
        DataRow[] msrmnts = exnLib.exnServices.ExnAppServices.Lib.Measurements.Select(String.Format("MSRMNTGID = '{0}'", Msrmnt.MSRMNTCustomMeasurementGID));
        if (msrmnts.Length == 1)
          return msrmnts[0];
        else
          return null;
      }
    }
    private DataTable MSRMNTParams
    {
      get
      {
        // When the instance control exists, its table is used and the cache below is bypassed.
        if (ctrlMsrmntInstance != null)
          return ctrlMsrmntInstance.Params;
        else
        {
          if (m_MSRMNTParams == null)
          {
            // The table is loaded once and cached in m_MSRMNTParams. In FlyMeasureCreate it comes
            // from the library's custom-measurement table. Otherwise it comes from the parameters
            // of the highest existing instance.
            if (Msrmnt.OperationMode != exnLib.MeasurementOpMode.FlyMeasureCreate)
              m_MSRMNTParams = Msrmnt.LoadMeasurementParams(Msrmnt.MsrmntMaxInstncNo, null);
            else
              m_MSRMNTParams = exnLib.exnServices.ExnAppServices.Lib.CustomMeasurementTable(Msrmnt.MSRMNTCustomMeasurementGID, "MSRMNTParams", "");
          }
          return m_MSRMNTParams;
        }
      }
    }
    /// <summary>
    /// Id of the next instance. SetupNewMeasurement sets it to 1 for drawing measurements, and
    /// SetupExistingMeasurement sets it to the maximum instance number plus 1. ReadValue reads the
    /// instance before it.
    /// </summary>
    private int m_MsrmntNextInstncId = 0;
    private DevExpress.XtraEditors.RadioGroup rgVolumeMeasurementType;
    private DevExpress.XtraEditors.LabelControl lblVolumeMeasurementType;
    private DevExpress.XtraEditors.LabelControl lblVolumeMeasurement;
    private DevExpress.XtraEditors.RadioGroup rgVolumeDirection;
    private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit riMeasureInDrawing;
    private ILVSLib.HandleKeyEvents m_HandleKeyEvents = null;

    /// <summary>
    /// Set by sbGetArea_Click just before the dialog closes with OK. It is the only way the
    /// GettingArea property becomes true inside this class.
    /// </summary>
    private bool m_GettingArea = false;
    public string MeasurementDescr { get { return teDescr.Text.Trim(); } }
    public exnMsrmnts2d.Msrmnt2d Msrmnt { get; set; }
    public bool GettingArea { get { return m_GettingArea; } set { m_GettingArea = value; } }
    /// <summary>
    /// Code of the parameter whose value is to be taken from the drawing, or "" when none is
    /// pending. MeasurementFrm_Activated consumes it and clears it.
    /// </summary>
    public string GettingParamValueInDrawing { get; set; }
    /// <summary>
    /// Value that MeasurementFrm_Activated writes into the focused parameter row when a drawing
    /// pick is pending.
    /// </summary>
    public double ParamValue { get; set; }
    public int LineWeight { get { return m_Msrmnt2DInputParams.LineWeight; } }

    private DevExpress.XtraEditors.ComboBoxEdit cbImageName;
    private DevExpress.XtraEditors.LabelControl lblImageName;
    private DevExpress.XtraEditors.CheckEdit cbAnalysisInTriangles;

    /// <summary>
    /// Cache for MSRMNTParams when no instance control exists; it is filled on first access.
    /// </summary>
    private DataTable m_MSRMNTParams = null;
    /// <summary>
    /// Set when the user asks to measure a parameter in the drawing. SheetHasChanges treats that as
    /// a change even when the layer count is the same.
    /// </summary>
    private bool m_SheetHasChanges = false;
    /// <summary>
    /// Layer count captured in the second constructor. SheetHasChanges compares the current count
    /// with it to detect added or removed layers.
    /// </summary>
    private int m_SheetLayersNo = 0;
    private DevExpress.Utils.ImageCollection icBlocks;
    public DevExpress.XtraEditors.TextEdit teMarkBlockSizeNum;
    private DevExpress.XtraEditors.LabelControl lblMarkBlockSize;
    private DevExpress.XtraTab.XtraTabPage xtpInstances;
    public bool SheetHasChanges
    {
      get
      {
        if (!DrngMsrmnt)
          return false;
        // Without a drawing there is no sheet, so the result is always false.
        return m_SheetLayersNo != Doc.Layers.Count || m_SheetHasChanges;
      }
    }
    /// <summary>
    /// Created in SetBindings during the first Load, so it is null before then. LineWeight,
    /// MeasurementVal, MIData and every bound text box depend on Load having run.
    /// </summary>
    public exnMsrmnts2d.Msrmnt2dInputParams m_Msrmnt2DInputParams = null;
    /// <summary>
    /// Snapshot cloned at the end of Init. Recalc compares the written-back line position and width
    /// against it.
    /// </summary>
    private exnLib.IMsrmnt2dInputParams m_OriginalMsrmnt2DInputParams = null;
    private DevExpress.XtraEditors.PopupContainerControl ppccNotes = null;
    private DevExpress.XtraEditors.LabelControl lblSlope;
    private DevExpress.XtraEditors.TextEdit teSlope;
    private DevExpress.XtraEditors.LabelControl lblDetails3d;
    private DevExpress.XtraEditors.CheckEdit cbManualLength;
    private DevExpress.XtraEditors.PanelControl pnlDetails3d;
    private DevExpress.XtraEditors.PanelControl panelControl1;
    private DevExpress.XtraEditors.TextEdit teHeightNum;
    private DevExpress.XtraEditors.LabelControl lblHeight;
    private DevExpress.XtraEditors.TextEdit teBaseOffsetNum;
    private DevExpress.XtraEditors.LabelControl lblBaseOffset;
    private DevExpress.XtraEditors.TextEdit teWidthNum;
    private DevExpress.XtraEditors.LabelControl lblWidth;
    private DevExpress.XtraEditors.LabelControl lblSubMeasurement;
    private DevExpress.XtraEditors.PictureEdit peLineType;
    private DevExpress.XtraEditors.PopupContainerEdit ppceLineType;
    private DevExpress.XtraEditors.LabelControl lblLineType;
    private DevExpress.XtraEditors.TextEdit teLabel;
    private DevExpress.XtraEditors.LabelControl lblLabel;

    /// <summary>
    /// Job-type table indexed by [direction - 1, type - 1]. For example, area direction 2 with type
    /// 3 gives job type 9. Row 3 (counting) is indexed by CountType instead of the type radio.
    /// SetupExistingMeasurement searches the same table to reverse the mapping.
    /// </summary>
    private int[,] m_avJobType = new int[,] { { 1, 2, 8, 11 }, { 3, 4, 9, 12 }, { 5, 6, 7, 10 } };
    private System.ComponentModel.IContainer components = null;

    private bool UseExtraLength { get { return cbExtraLength.Checked; } }

    /// <summary>
    /// Reads the direction radio that belongs to the current type. For any type other than Area
    /// this is the volume radio.
    /// </summary>
    private int AreaVolumeDirection
    {
      get
      {
        return Msrmnt.MSRMNTType == (int)eMsrmntBase.Area ? (int)rgAreaDirection.EditValue : (int)rgVolumeDirection.EditValue;
      }
    }

    /// <summary>
    /// Encodes the radios into one job type. Length: method 1 becomes 4 with extra length or 5 with
    /// manual length, and method 2 with manual length becomes 6. Method 4 becomes 7, and method 5
    /// becomes CountType + 7, giving 8 to 11. Area and volume use m_avJobType. Without a drawing
    /// the result is 0, and any 0 reached with a drawing throws.
    /// </summary>
    public int MIJobType
    {
      get
      {
        if (!DrngMsrmnt)
          return 0;

        int nJobType = 0;
        switch (Msrmnt.MSRMNTType)
        {
          case (int)eMsrmntBase.Count:
            nJobType = CountType;
            break;
          case (int)eMsrmntBase.Length:
            nJobType = (int)rgLinear.EditValue;
            // The checkboxes are tested before the plain method values, so method 1 with extra
            // length gives 4, never 1. SetLength and the CheckStateChanged handlers keep at most
            // one checkbox ticked.
            if (nJobType == 1 && UseExtraLength)
              nJobType = 4;
            else if (nJobType == 1 && cbManualLength.Checked)
              nJobType = 5;
            else if (nJobType == 2 && cbManualLength.Checked)
              nJobType = 6;
            else if (nJobType == 4)
              nJobType = 7;
            else if (nJobType == 5)
              nJobType = CountType + 8 - 1;
            break;
          case (int)eMsrmntBase.Area:
          case (int)eMsrmntBase.Volume:
            int nType;
            if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area)
              nType = AreaVolumeDirection != 3 ? (int)rgAreaMeasurementType.EditValue : CountType;
            else
              nType = AreaVolumeDirection != 3 ? (int)rgVolumeMeasurementType.EditValue : CountType;
            // In the counting direction (3), for example with area and CountType 2, nType is 2 and
            // m_avJobType[2, 1] gives job type 6.
            nJobType = m_avJobType[AreaVolumeDirection - 1, nType - 1];
            break;
        }
        if (nJobType == 0)
          ilLIB.ThrowExceptionSNH("Job type cannot be 0");
        return nJobType;
      }
    }
    public int MeasurementType { get { return Msrmnt.MSRMNTType; } }
    /// <summary>
    /// Builds the ';'-separated "name=value" token string stored with an instance. Count gives "".
    /// Length gives "ExtraLen=?" for job 4, or "Length=..." for method 5. Area and volume build the
    /// string from the direction. ReadValue and SetupExistingMeasurement read the same token names
    /// back.
    /// </summary>
    public string MIData
    {
      get
      {
        if (MeasurementType == (int)eMsrmntBase.Count)
          return "";

        String strData = "";
        if (MeasurementType == (int)eMsrmntBase.Length)
        {
          // MIJobType is 4 only for method 1 with extra length, so the extra-length value is left
          // as "?" to be supplied later.
          if (MIJobType == 4)
            strData = string.Format("{0}=?", "ExtraLen");
          else if ((int)rgLinear.EditValue == 5)
            strData = string.Format("{0}={1}", "Length", GetVal(m_Msrmnt2DInputParams.BlockVal2d, "?"));
        }
        else
        {
          // GetVal substitutes the given text for a zero value. A zero height becomes "Height=?",
          // while a zero base offset becomes "BaseOffset=" with an empty value.
          String strHeight = String.Format("{0}={1}", "Height", GetVal(m_Msrmnt2DInputParams.Height2d, "?"));
          String strBaseOffset = String.Format("{0}={1}", "BaseOffset", GetVal(m_Msrmnt2DInputParams.BaseOffset2d, ""));
          if (MeasurementType == (int)eMsrmntBase.Area)
          {
            // Direction 1 always writes the slope text through Num2Calc, even when empty.
            // Direction 2 writes height and base offset, and direction 3 writes the common area.
            if (AreaVolumeDirection == 1)
              strData = String.Format("{0}={1};{2}", "Slope", ilLIB.Num2Calc(m_Msrmnt2DInputParams.SlopeAngle2d), strBaseOffset);
            else if (AreaVolumeDirection == 2)
              strData = string.Format("{0};{1}", strHeight, strBaseOffset);
            else if (AreaVolumeDirection == 3)
              strData = string.Format("{0}={1}", "Area", GetVal(m_Msrmnt2DInputParams.BlockVal2d, "?"));
          }
          else if (MeasurementType == (int)eMsrmntBase.Volume)
          {
            // Volume direction 1 writes height and base offset, and direction 2 adds the width in
            // front. Any other direction writes the common volume.
            if (AreaVolumeDirection == 1)
              strData = string.Format("{0};{1}", strHeight, strBaseOffset);
            else if (AreaVolumeDirection == 2)
              strData = string.Format("{0}={1};{2};{3}", "Width", GetVal(m_Msrmnt2DInputParams.Width2d, ""), strHeight, strBaseOffset);
            else
              strData = string.Format("{0}={1}", "Volume", GetVal(m_Msrmnt2DInputParams.BlockVal2d, "?"));
          }
        }
        return strData;
      }
    }

    /// <summary>
    /// Meaningful after Data2Measurement has copied the form into Msrmnt. A measurement without a
    /// layer always needs calculating, and so does one whose instance control asks for it.
    /// </summary>
    public bool Recalc
    {
      get
      {
        if (Msrmnt.MSRMNTLayer == null)
          return true;

        if (ctrlMsrmntInstance != null && ctrlMsrmntInstance.Recalc)
          return true;

        // Otherwise the result is true when any of these differ from the captured initial values:
        // triangle analysis (only when that option is enabled), coefficient, value without a
        // drawing, line position, or line width.
        return
            !((!AnalysisInTranglesEnabled || InitialAnalysisInTriangles == Msrmnt.MSRMNTAnalysisInTriangles) &&
            InitialMeasurementsCoef == Msrmnt.MSRMNTCoef && InitialMeasurementsNonDrngValue == Msrmnt.MSRMNTNonDrngValue &&
            Msrmnt.MSRMNTLinePosition == m_OriginalMsrmnt2DInputParams.LinePosition) ||
            (Msrmnt.MSRMNTLineWidth != m_OriginalMsrmnt2DInputParams.LineWidth);
      }
    }
    /// <summary>
    /// Uses the instance control's current id when there is one. Otherwise it uses the next
    /// instance id, which stays 0 for a new measurement without a drawing.
    /// </summary>
    public int MeasurementCurrentInstanceNo { get { if (ctrlMsrmntInstance != null) return ctrlMsrmntInstance.CurrentInstanceId; else return m_MsrmntNextInstncId; } }
    public string MeasurementParams { get { return Msrmnt.PrepareMeasurementParams(MSRMNTParams); } }

    private DevExpress.XtraEditors.PopupContainerEdit ppceNotes;
    /// <summary>
    /// This constructor sets neither Proj nor Msrmnt. Members that read them, starting with the
    /// Load handler's Init, need Msrmnt to be assigned first.
    /// </summary>
    public Msrmnt2dFrm(System.Guid operationId) : base(operationId)
    {
      InitializeComponent();
      SetEvents();
      PrepareControls(null, null, null, false);
    }

    public Msrmnt2dFrm(IProjectDomainExt proj, Msrmnt2d msrmnt) : base(proj.OperationId)
    {
      InitializeComponent();
      SetEvents();
      Proj = proj;
      PrepareControls(null, null, null, false);
      Msrmnt = msrmnt;
      ilLIB.SetupGridColumns(xgvMeasurementParams);
      // Hooks Num_EditValueChanging to the form's numeric editors, which blocks negative input
      // everywhere except the base offset.
      ilLIB.SetNumRegEx(this, "", Num_EditValueChanging);
      m_HandleKeyEvents = new HandleKeyEvents(this);

      ActiveControl = sbOK;
      // Baseline layer count for SheetHasChanges; 0 when there is no drawing.
      m_SheetLayersNo = DrngMsrmnt? Doc.Layers.Count : 0;

      AdjustStandardButtonsPositions(sbOK, sbCancel, pcButtons.Height, true, true);
    }

    public override void SetControlsLayoutVersion()
    {
         base.SetControlsLayoutVersion();
         FrmLayoutVersion = "7794E0F7-5EF1-440A-A5BD-7B497AC2536D";
    }

    /// <summary>
    /// The height is raised to at least 750 first. Init runs only on the first Load, so showing the
    /// same instance again after a drawing pick keeps its state. The height is saved around
    /// SetLocation so restoring the position does not also change the height.
    /// </summary>
    private void MeasurementFrm_Load(object sender, EventArgs e)
    {
      Height = Math.Max(750, Height);
      if (m_FirstLoad)
      {
        Init();
        m_FirstLoad = false;
      }
      int nHeight = Height;
      SetLocation();
      Height = nHeight;
    }

    /// <summary>
    /// Builds the line-type popup around a LineTypeCtrl that edits m_Msrmnt2DInputParams directly.
    /// Init calls it only for drawing measurements, after the setup methods have filled the line
    /// fields, because UpdateLineType reads them immediately.
    /// </summary>
    private void InitLineTypeCtrl()
    {
      var popupCont = new DevExpress.XtraEditors.PopupContainerControl();
      popupCont.AutoSize = true;
      popupCont.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;

      m_LineTypeCtrl = new exnLib.LineTypeCtrl(m_Msrmnt2DInputParams, Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureCreate);
      popupCont.Controls.Add(m_LineTypeCtrl);

      ppceLineType.Properties.PopupControl = popupCont;
      ppceLineType.Properties.PopupSizeable = false;

      m_ImageCollection = exnLib.MsrmntLines.BuildLineWeights();
      // The user-defined image is added under key "img0", which UpdateLineType selects for
      // LineMode.UserDefinedVariable.
      m_ImageCollection.AddImage(ILStandardLIB.ilStandardLIB.RsrcMngr.GetObject("UserDefinedLineType") as Bitmap, string.Format("img{0}", 0));

      UpdateLineType();
    }

    /// <summary>
    /// Images are keyed "img" plus the line weight; a user-defined line uses "img0". An unknown
    /// weight is reset to the maximum weight, except for the non-visible line id, which has no image.
    /// </summary>
    private void UpdateLineType()
    {
      // After this lookup, ind is an image position, not a weight, and -1 when the key is missing.
      int ind;
      if (m_Msrmnt2DInputParams.LineMode == LineMode.UserDefinedVariable)
        ind = 0;
      else
        ind = m_Msrmnt2DInputParams.LineWeight;
      ind = m_ImageCollection.Images.Keys.IndexOf("img" + ind.ToString());

      if ((ind < 0 || ind >= m_ImageCollection.Images.Count) && m_Msrmnt2DInputParams.LineWeight != vdLayerExt.NonVisibleLineTypeId)
      {
        m_Msrmnt2DInputParams.LineWeight = MsrmntLines.GetMaxLineWidth();
        ind = m_ImageCollection.Images.Keys.IndexOf("img" + m_Msrmnt2DInputParams.LineWeight.ToString());
      }
      // An index still negative, as for the non-visible line id, leaves the picture empty.
      peLineType.Image = ind >= 0 ? m_ImageCollection.Images[ind] : null;
    }

    /// <summary>
    /// Attaches the runtime handlers. FormClosing is attached in InitializeComponent, and the
    /// numeric-input guard in the second constructor.
    /// </summary>
    private void SetEvents()
    {
      sbOK.Click += sbOK_Click;
      beWP.ButtonClick += beWP_ButtonClick;
      sbGetArea.Click += sbGetArea_Click;
      rgCount.SelectedIndexChanged += rgCount_SelectedIndexChanged;
      rgLinear.SelectedIndexChanged += rgLinear_SelectedIndexChanged;
      rgAreaDirection.SelectedIndexChanged += rgAreaDirection_SelectedIndexChanged;
      rgAreaMeasurementType.SelectedIndexChanged += rgAreaMeasurementType_SelectedIndexChanged;
      rgVolumeDirection.SelectedIndexChanged += rgVolumeDirection_SelectedIndexChanged;
      xgvMeasurementParams.FocusedRowChanged += xgvMeasurementParams_FocusedRowChanged;
      xgvMeasurementParams.CellValueChanged += xgvMeasurementParams_CellValueChanged;
      riMeasureInDrawing.ButtonClick += riMeasureInDrawing_ButtonClick;
      cbManualLength.CheckStateChanged += cbManualLength_CheckStateChanged;
      cbExtraLength.CheckStateChanged += cbExtraLength_CheckStateChanged;
      ppceLineType.CloseUp += ppceLineType_CloseUp;
      Activated += MeasurementFrm_Activated;
      Load += MeasurementFrm_Load;
    }

    /// <summary>
    /// Returns the selected block name from the given combo, or from this form's combo when cb is
    /// null. It returns "" when the combo is disabled or has no selection.
    /// </summary>
    public string MeasurmentBlock4Count(ComboBoxEdit cb)
    {
      if (cb == null)
        cb = this.cbImageName;
      return (cb.Enabled && cb.SelectedIndex >= 0)? cb.Properties.Items[cb.SelectedIndex].ToString() : "";
    }

    /// <summary>
    /// Returns valueIfZero when ilLIB.IsZero holds for val; otherwise the number passes through
    /// Num2Calc.
    /// </summary>
    private string GetVal(double val, string valueIfZero)
    {
      if (ilLIB.IsZero(val))
        return valueIfZero;
      else
        return ilLIB.Num2Calc(val.ToString());
    }

    /// <summary>
    /// Fills the combo with the file names, without extension, found in the count-blocks folder.
    /// DWG files are skipped unless the DWG feature is licensed. An empty list disables the combo
    /// and its label; otherwise the first sorted entry is selected.
    /// </summary>
    public void GetImages(ComboBoxEdit cb)
    {
      string[] cfs = System.IO.Directory.GetFiles(exnLibExt.CountBlocksPath);
      foreach (string cf in cfs)
      {
        string ext = Path.GetExtension(cf);
        if (string.Compare(ext, ".dwg", true) == 0 && !Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.dwg))
        {
          continue;
        }

        cb.Properties.Items.Add(Path.GetFileNameWithoutExtension(cf));
      }

      cb.Properties.Sorted = true;
      if (cb.Properties.Items.Count == 0)
      {
        cb.Enabled = false;
        lblImageName.Enabled = false;
      }
      else
      {
        cb.SelectedIndex = 0;
        cb.Properties.Sorted = true;
      }
    }

    /// <summary>
    /// Defaults for a new measurement. The initial coefficient, value and triangle flag are zeroed,
    /// so Recalc compares against 0. A drawing measurement gets the first instance id 1 and a layer
    /// name made from the current description.
    /// </summary>
    private void SetupNewMeasurement()
    {
      ctrlMsrmntInstance = null;
      InitialMeasurementsCoef = 0;
      InitialMeasurementsNonDrngValue = 0;
      InitialAnalysisInTriangles = 0;
      GetImages(cbImageName);
      if (DrngMsrmnt)
      {
        m_MsrmntNextInstncId = 1;
        teDescr.Text = vdDocumentExt.GetLayerName(Doc, Msrmnt.MSRMNTDescr);
      }
      else
        teDescr.Text = "";
      meComments.Text = "";
      ceColor.Color = ilLIB.GetRandomColor();
      // Preselects the category that sorts first by MCDescr, when the category table has rows.
      if ((luMeasurementCateg.Properties.DataSource as DataTable).Rows.Count > 0)
      {
        DataRow[] categs = (luMeasurementCateg.Properties.DataSource as DataTable).Select("", "MCDescr");
        luMeasurementCateg.EditValue = categs[0]["MCGID"];
      }
      m_Msrmnt2DInputParams.CoefNum2d = 1;
      m_Msrmnt2DInputParams.BlockVal2d = 0;
      // Tries the stored input parameters for this drawing unit and decimal count first. When Load
      // returns false, the line defaults are set here. The line width is converted from metres in
      // the app settings to the drawing unit and rounded to DecimalsNo.
      if (!m_Msrmnt2DInputParams.Load(vdDocumentExt.DrngUnit(Doc, Msrmnt.Proj), Msrmnt.DecimalsNo))
      {
        m_Msrmnt2DInputParams.LineMode = LineMode.PredefinedFixed;
        m_Msrmnt2DInputParams.LinePosition = 1;
        m_Msrmnt2DInputParams.LineColorTransparency = 70;
        m_Msrmnt2DInputParams.LineWeight = MeasurementSettings.MsrmntSettings.LineWeight;
        m_Msrmnt2DInputParams.LineWidth = Math.Round(ilAppSettings.AppSettings.LineWidth * UnitsLIB.UnitToUnitCoef(exnLib.exnServices.ExnAppServices.Lib.UnitAliases, "m", vdDocumentExt.DrngUnit(Doc, Msrmnt.Proj)), Msrmnt.DecimalsNo);
      }

      cbAnalysisInTriangles.Checked = false;
      if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Count)
        teUnit.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Items");
      else if (DrngMsrmnt)
        teUnit.Text = UnitsLIB.StandardUnit(exnLib.exnServices.ExnAppServices.Lib.UnitAliases, exnLib.exnServices.ExnAppServices.Lib.BaseToDisplayUnit, (int)vdDocumentExt.UnitType(Doc, Msrmnt.Proj), vdDocumentExt.DrngUnit(Doc, Msrmnt.Proj), Msrmnt.MSRMNTType);
      else
        teUnit.Text = "-";

      // Preselected WPs are added before SetWPDescr so that they are listed and can supply the
      // colour.
      AddPreSelectedItems();

      // With details requested, the random colour set above is replaced by the colour of the first
      // measurement linked to the first WP, when one exists.
      SetWPDescr(true);

      if (!DrngMsrmnt)
      {
        lblCoefNum.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Quantity");
        // Without a drawing the coefficient field holds the quantity itself. It starts at 0, and
        // DoChecks refuses to accept "0".
        m_Msrmnt2DInputParams.CoefNum2d = 0;
      }
    }

    public void UpdateMeasurementParams()
    {
      ilUIUtils.AssignDataSource(xgMeasurementParams, MSRMNTParams);
    }

    /// <summary>
    /// Reads a named token from the previous instance's MIData and parses it as a number. It
    /// returns 0 without a drawing or when no earlier instance exists (next id 1).
    /// </summary>
    public double ReadValue(String fieldName)
    {
      if (!DrngMsrmnt || m_MsrmntNextInstncId == 1)
        return 0;
      return ilLIB.s2d(ilLIB.ReadToken(fieldName, Msrmnt.MIData(m_MsrmntNextInstncId - 1), ";"));
    }

    /// <summary>
    /// Loads an existing measurement into the form and captures the values Recalc compares against.
    /// A drawing type (MSRMNTType &gt; 0) without a document control throws.
    /// </summary>
    private void SetupExistingMeasurement()
    {
      if (!DrngMsrmnt && Msrmnt.MSRMNTType > 0)
        ilLIB.ThrowExceptionSNH("DocCtrl is null");

      InitialMeasurementsCoef = Msrmnt.MSRMNTCoef;
      InitialMeasurementsNonDrngValue = Msrmnt.MSRMNTNonDrngValue;
      InitialAnalysisInTriangles = Msrmnt.MSRMNTAnalysisInTriangles;
      m_MsrmntNextInstncId = Msrmnt.MsrmntMaxInstncNo + 1;

      if (IsMeasurementDescr)
        teDescr.Text = Msrmnt.MSRMNTDescr;
      else
        teDescr.Text = Msrmnt.MSRMNTDescr + " - " + MeasurementCurrentInstanceNo.ToString();
      teLabel.Text = Msrmnt.MSRMNTLabel;
      meComments.EditValue = Msrmnt.MSRMNTComments;
      // Called directly so the notes field shows the first comment line without the popup having
      // been opened.
      ppceNotes_Closed(null, null);
      ceColor.Color = Color.FromArgb(Msrmnt.MSRMNTColor);
      luMeasurementCateg.EditValue = Msrmnt.MSRMNTMCGID;
      // Mirrors Data2Measurement: drawing types edit MSRMNTCoef, and a measurement without a
      // drawing edits MSRMNTNonDrngValue through the same field.
      m_Msrmnt2DInputParams.CoefNum2d = (Msrmnt.MSRMNTType > 0) ? Msrmnt.MSRMNTCoef : Msrmnt.MSRMNTNonDrngValue;
      teUnit.EditValue = Msrmnt.MSRMNTUnit;

      cbAnalysisInTriangles.Checked = Msrmnt.MSRMNTAnalysisInTriangles == 1;

      cbImageName.Text = DrngMsrmnt ? exnLibExt.XPropValStr(Msrmnt.MSRMNTLayer, "MSRMNTBlock4Count") : "";
      m_Msrmnt2DInputParams.MarkBlockSize2d = DrngMsrmnt ? ilLIB.s2d(vdPrimaryExt.XPropValStr(Msrmnt.MSRMNTLayer, "MSRMNTBlock4CountSize")) : 0;

      // The count block and its size come from the layer's stored properties and are locked for an
      // existing measurement. Changes go through the instance control, which UpdateMarkFigure
      // uses.
      cbImageName.Enabled = false;
      lblImageName.Enabled = false;
      teMarkBlockSizeNum.Enabled = false;
      lblMarkBlockSize.Enabled = false;

      SetWPDescr(false);

      m_Msrmnt2DInputParams.LineColorTransparency = DrngMsrmnt ? Msrmnt.MSRMNTLineColorTransparency : 0;
      m_Msrmnt2DInputParams.LineMode = DrngMsrmnt ? Msrmnt.MSRMNTLineMode : 0;
      m_Msrmnt2DInputParams.LinePosition = DrngMsrmnt ? Msrmnt.MSRMNTLinePosition : 0;
      m_Msrmnt2DInputParams.LineWidth = DrngMsrmnt ? Msrmnt.MSRMNTLineWidth : 0;
      m_Msrmnt2DInputParams.LineWeight = DrngMsrmnt ? vdLayerExt.GetLineWeight(Msrmnt.MSRMNTLayer) : 0;
      if (DrngMsrmnt)
      {
        // The job type of the latest instance decides which radios and checkboxes are restored
        // below.
        int nJobType = Msrmnt.MIJobType(m_MsrmntNextInstncId - 1);
        // The common value is read from the token named after the type (Length, Area, otherwise
        // Volume), matching the names MIData writes.
        m_Msrmnt2DInputParams.BlockVal2d = ReadValue(Msrmnt.MSRMNTType == (int)eMsrmntBase.Length ? "Length" : Msrmnt.MSRMNTType == (int)eMsrmntBase.Area ? "Area" : "Volume");
        switch (Msrmnt.MSRMNTType)
        {
          case (int)eMsrmntBase.Count:
            CountType = nJobType;
            break;
          case (int)eMsrmntBase.Length:
            // Reverses the mapping in MIJobType. Job types 4 and 5 both come from method 1, and
            // 8..11 all mean method 5 with count types 1..4.
            if (nJobType == 4 || nJobType == 5)
              rgLinear.EditValue = 1;
            else if (nJobType == 6)
              rgLinear.EditValue = 2;
            else if (nJobType == 7)
              rgLinear.EditValue = 4;
            else if (nJobType >= 8 && nJobType <= 11)
              rgLinear.EditValue = 5;
            else
              rgLinear.EditValue = nJobType;
            // Job types 8 to 11 come from method 5, so the count type is recovered as nJobType -
            // 7. For example, 10 gives CountType 3.
            if (nJobType >= 8 && nJobType <= 11)
              CountType = nJobType - 7;
            cbExtraLength.Enabled = (int)rgLinear.EditValue == 1;
            cbExtraLength.Checked = nJobType == 4;
            cbManualLength.Checked = nJobType == 5 || nJobType == 6;
            break;
          case (int)eMsrmntBase.Area:
          case (int)eMsrmntBase.Volume:
            m_Msrmnt2DInputParams.BaseOffset2d = ReadValue("BaseOffset");
            if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area)
            {
              m_Msrmnt2DInputParams.Height2d = ReadValue("Height");
              // The slope is kept as the raw token text, not parsed, since MIData and DoChecks
              // handle it as text.
              m_Msrmnt2DInputParams.SlopeAngle2d = ilLIB.ReadToken("Slope", Msrmnt.MIData(m_MsrmntNextInstncId - 1), ";");
            }
            else
            {
              m_Msrmnt2DInputParams.Height2d = ReadValue("Height");
              m_Msrmnt2DInputParams.Width2d = ReadValue("Width");
            }
            // Reverse lookup in m_avJobType: row i becomes direction i + 1 and column j becomes
            // type j + 1. Job 9 gives direction 2, type 3. Job 6 is in the counting row, so it
            // gives CountType 2 and resets the type radio to 1.
            for (int i = 0; i < m_MeasurementDirectionsNo; i++)
              for (int j = 0; j < m_MeasurementTypesNo; j++)
                if (nJobType == m_avJobType[i, j])
                {
                  if (i == 2)
                    CountType = j + 1;
                  if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area)
                  {
                    rgAreaDirection.EditValue = i + 1;
                    if ((int)rgAreaDirection.EditValue == 3)
                      rgAreaMeasurementType.EditValue = 1;
                    else
                      rgAreaMeasurementType.EditValue = j + 1;
                  }
                  else
                  {
                    rgVolumeDirection.EditValue = i + 1;
                    if ((int)rgVolumeDirection.EditValue == 3)
                      rgVolumeMeasurementType.EditValue = 1;
                    else
                      rgVolumeMeasurementType.EditValue = j + 1;
                  }
                }
            break;
        }

        // When adding an instance, the instance control goes on the Instances tab. A non-empty
        // parameter grid is moved into that control, which grows to hold it. The form height is
        // then recomputed from the caption, the data panel, the control and the buttons.
        if (Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureInstanceCreate)
        {
          xtpInstances.Controls.Add(ctrlMsrmntInstance);
          if (MSRMNTParams.Rows.Count > 0)
          {
            ctrlMsrmntInstance.Height += gcMeasurementParams.Height + 2;
            pcMeasurementInstance.Controls.Remove(gcMeasurementParams);
            ctrlMsrmntInstance.Controls.Add(gcMeasurementParams);
            gcMeasurementParams.Dock = DockStyle.Bottom;
          }
          Height = SystemInformation.CaptionHeight + pcMeasurementData.Height + ctrlMsrmntInstance.Height + pcButtons.Height + 55;
        }
      }
      else
        lblCoefNum.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("Quantity");
    }

    /// <summary>
    /// Binds the category lookup to Proj.Categories, stores MCGID and shows MCDescr sorted
    /// ascending. Null input is turned off, so a selection cannot be cleared through the editor.
    /// </summary>
    private void SetupCategs()
    {
      luMeasurementCateg.Properties.ValueMember = "MCGID";
      luMeasurementCateg.Properties.DisplayMember = "MCDescr";
      luMeasurementCateg.Properties.Columns.Add(new LookUpColumnInfo("MCDescr"));
      luMeasurementCateg.Properties.AllowNullInput = DefaultBoolean.False;
      luMeasurementCateg.Properties.Columns[0].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
      luMeasurementCateg.Properties.SortColumnIndex = 0;
      ilUIUtils.AssignDataSource(luMeasurementCateg.Properties, Proj.Categories);
    }

    private void SetFormCaption()
    {
      if (DrngMsrmnt)
      {
        string[] sMsrmntTypeRsrcs = { "Count", "Linear", "Area", "Volume" };
        // Resource keys are indexed by MSRMNTType - 1, which assumes drawing types 1 to 4 in the
        // order Count, Linear, Area, Volume.
        Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc(sMsrmntTypeRsrcs[Msrmnt.MSRMNTType - 1]);
        DataRow customMeasurement = CustomMeasurement;
        if (CustomMeasurement != null)
          Text = String.Format("{0} ({1})", customMeasurement["MSRMNTDescr"].ToString(), Text);
      }
      else
        Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NonDrawingMeasurement");
    }

    /// <summary>
    /// Resets every radio and checkbox to its first choice before the setup methods restore stored
    /// values. The WP editor is enabled only when the WP feature is licensed and the app flag
    /// allows it.
    /// </summary>
    private void InitValues()
    {
      rgLinear.EditValue = 1;
      CountType = 1;
      rgAreaDirection.EditValue = 1;
      rgAreaMeasurementType.EditValue = 1;
      rgVolumeDirection.EditValue = 1;
      rgVolumeMeasurementType.EditValue = 1;

      cbExtraLength.Checked = false;
      cbManualLength.Checked = false;

      cbAnalysisInTriangles.Visible = AnalysisInTranglesEnabled;

      lblWP.Enabled = Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.WPs) && ilLIB.AppFlags.EnableWPs;
      beWP.Enabled = lblWP.Enabled;

      // Clears any pending drawing pick, so MeasurementFrm_Activated does nothing until a
      // parameter button sets it again.
      GettingParamValueInDrawing = "";
    }

    /// <summary>
    /// Creates the shared input-parameter object and binds each numeric text box's Text to a
    /// property of it by name. Renaming a property silently breaks its binding.
    /// </summary>
    private void SetBindings()
    {
      m_Msrmnt2DInputParams = new Msrmnt2dInputParams();
      m_Msrmnt2DInputParams.PropertyChanged += m_Msrmnt2DInputParams_PropertyChanged;

      teHeightNum.Properties.Mask.ShowPlaceHolders = false;
      teHeightNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "Height2d");

      teWidthNum.Properties.Mask.ShowPlaceHolders = false;
      teWidthNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "Width2d");

      teBlockValNum.Properties.Mask.ShowPlaceHolders = false;
      teBlockValNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "BlockVal2d");

      teCoefNum.Properties.Mask.ShowPlaceHolders = false;
      teCoefNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "CoefNum2d");

      teSlope.Properties.Mask.ShowPlaceHolders = false;
      teSlope.DataBindings.Add("Text", m_Msrmnt2DInputParams, "SlopeAngle2d");

      teBaseOffsetNum.Properties.Mask.ShowPlaceHolders = false;
      teBaseOffsetNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "BaseOffset2d");

      teMarkBlockSizeNum.Properties.Mask.ShowPlaceHolders = false;
      teMarkBlockSizeNum.DataBindings.Add("Text", m_Msrmnt2DInputParams, "MarkBlockSize2d");
    }

    private void m_Msrmnt2DInputParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Cancels any edit whose new text contains '-', so only the base offset can be negative.
    /// </summary>
    private void Num_EditValueChanging(object sender, ChangingEventArgs e)
    {
      e.Cancel = sender != teBaseOffsetNum && e.NewValue.ToString().Contains("-");
    }

    /// <summary>
    /// Moves meComments into a popup container docked to fill it. When the popup closes, the notes
    /// editor shows the first line of the comments.
    /// </summary>
    private void InitNotesControl()
    {
      this.ppccNotes = new DevExpress.XtraEditors.PopupContainerControl();
      this.ppccNotes.Name = "popupContainerControl1";
      this.ppccNotes.MinimumSize = new Size(10, 10);
      this.ppccNotes.Size = new Size(10, 150);

      this.meComments.Dock = DockStyle.Fill;

      this.ppccNotes.Controls.Add(this.meComments);
      Controls.Add(this.ppccNotes);
      this.ppceNotes.Properties.PopupControl = ppccNotes;
      this.ppceNotes.Closed += ppceNotes_Closed;
    }

    private void ppceNotes_Closed(object sender, ClosedEventArgs e)
    {
      // An empty memo shows nothing; otherwise only its first line is shown.
      ppceNotes.Text = meComments.Lines.Length == 0 ? "" : meComments.Lines[0];
    }

    private bool m_FirstLoad = true;
    /// <summary>
    /// Order matters here. Bindings create m_Msrmnt2DInputParams before anything reads it, and
    /// radio states are set before the setup methods restore stored values. The snapshot for Recalc
    /// is taken last.
    /// </summary>
    private void Init()
    {
      InitNotesControl();

      SetBindings();
      xtcMeasurementType.ShowTabHeader = DefaultBoolean.False;
      // Tab headers are hidden and the tab is picked in code: the Instances page (index 4) when
      // adding an instance, otherwise the page at MSRMNTType - 1.
      xtcMeasurementType.SelectedTabPageIndex = (Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureInstanceCreate) ? 4 : Msrmnt.MSRMNTType - 1;

      if (DrngMsrmnt)
      {
        m_Msrmnt2DInputParams.MarkBlockSize2d = UnitsLIB.GetDefaultBlockMarkSize(vdDocumentExt.DrngUnit(Doc, Proj));
        m_Msrmnt2DInputParams.Unit = vdDocumentExt.DrngUnit(Doc, Msrmnt.Proj);
        // Created before UpdateMeasurementParams so that MSRMNTParams returns the control's table,
        // not the cached one.
        if (Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureInstanceCreate)
          ctrlMsrmntInstance = new MeasurementInstanceCtrl(this, Msrmnt.CurInstanceNo);
        UpdateMeasurementParams();
        // With no parameters the grid is hidden and the form shrinks by the grid's height.
        if (MSRMNTParams.Rows.Count == 0)
        {
          Height = Height - gcMeasurementParams.Height;
          gcMeasurementParams.Visible = false;
        }
      }

      // The counting panel on the count tab is moved onto the length, area or volume tab so that
      // "by counting objects" reuses it. Its value label is renamed for the type, and volume also
      // takes the 3d details panel from the area tab.
      switch (Msrmnt.MSRMNTType)
      {
        case (int)eMsrmntBase.Length:
          pnlCount.Parent = xtpMsrmntType2;
          pnlCount.Location = cbExtraLength.Location;
          lblBlockVal.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("CommonLength");
          break;
        case (int)eMsrmntBase.Area:
          pnlCount.Parent = xtpMsrmntType3;
          pnlCount.Location = lblAreaMeasurementType.Location;
          lblBlockVal.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("CommonArea");
          break;
        case (int)eMsrmntBase.Volume:
          pnlCount.Parent = xtpMsrmntType4;
          pnlCount.Location = lblVolumeMeasurementType.Location;
          lblBlockVal.Text = ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("CommonVolume");
          pnlDetails3d.Parent = xtpMsrmntType4;
          break;
      }

      SetupCategs();
      SetFormCaption();
      InitValues();

      if (DrngMsrmnt)
      {
        // On a vector drawing only "objects search" is gated, by dev mode. On a non-vector drawing
        // the object-based choices are disabled, and objects search is allowed only when the
        // drawing's rotation angle is zero.
        bool IsVectorDrng = DrngMsrmnt ? vdDocumentExt.DrngOfSheetIsVector(Doc) : false;
        if (IsVectorDrng)
          rgCount.Properties.Items[3].Enabled = ilLIB.DevMode;
        else
        {
          rgCount.Properties.Items[1].Enabled = false;
          rgCount.Properties.Items[2].Enabled = false;
          IDrawingProperties drngProps = ProjectDomain.GetDrawingProperties(Proj.ProjGID, vdDocumentExt.DrawingGID(Doc));
          rgCount.Properties.Items[3].Enabled = ilLIB.IsZero(drngProps.RotationAngle);
          rgLinear.Properties.Items[1].Enabled = false;
          rgLinear.Properties.Items[2].Enabled = false;
          rgAreaMeasurementType.Properties.Items[1].Enabled = false;
          rgAreaMeasurementType.Properties.Items[2].Enabled = false;
          rgVolumeMeasurementType.Properties.Items[1].Enabled = false;
          rgVolumeMeasurementType.Properties.Items[2].Enabled = false;
        }
      }

      if (Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureCreate || Msrmnt.OperationMode == exnLib.MeasurementOpMode.New)
        SetupNewMeasurement();
      else
        SetupExistingMeasurement();

      // Each Set* method returns early for other types, so calling all four refreshes only the
      // current type's enabled and visible states.
      SetBlocks();
      SetLength();
      SetArea();
      SetVolume();

      if (!DrngMsrmnt)
      {
        Height = Height - pcMeasurementInstance.Height;
        peLineType.Enabled = false;
        ppceLineType.Enabled = false;
        lblLineType.Enabled = false;
      }
      if ((DrngMsrmnt && exnLib.AppSpec.Flags.HideMeasurementFactor))
      {
        lblCoefNum.Visible = false;
        teCoefNum.Visible = false;
      }

      teUnit.Enabled = !DrngMsrmnt;

      // Sub-instances hide the description label and show the sub-measurement label in its place.
      if (IsMeasurementDescr)
        lblSubMeasurement.Visible = false;
      else
      {
        lblDescr.Visible = false;
        lblSubMeasurement.Location = new System.Drawing.Point(lblDescr.Location.X, lblDescr.Location.Y);
      }

      if (DrngMsrmnt)
        InitLineTypeCtrl();

      // Must stay last, after every setup step has written m_Msrmnt2DInputParams, so that Recalc
      // compares against the values as loaded.
      m_OriginalMsrmnt2DInputParams = m_Msrmnt2DInputParams.Clone();
    }

    /// <summary>
    /// Returns the first failing check as a resource message, or "" when the input is valid. The
    /// order of checks decides which message the user sees.
    /// </summary>
    private string DoChecks()
    {
      if (MeasurementDescr == "")
        return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("EmptyDescription");

      if (IsMeasurementDescr)
      {
        // A description may not match another layer's name. The measurement's own layer is
        // allowed, which the handle comparison ensures.
        vdLayer l = DrngMsrmnt ? Doc.Layers.FindName(MeasurementDescr) : null;
        if (l != null && l.Handle.Value != MeasurementHandle)
          return string.Format(ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("MeasurementExists"), MeasurementDescr);
      }

      if (luMeasurementCateg.EditValue == null)
        return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoCategDefined");

      if (teUnit.Text.Trim() == "" && DrngMsrmnt)
        return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoUnitDefined");

      if (!DrngMsrmnt)
      {
        string wpGID = GetFirstWP();
        // A measurement without a drawing needs its first WP to resolve to exactly one WBS row of
        // WI kind. With no WP rows, the empty Guid is looked up, which fails the check.
        DataRow[] wr = Proj.WBS.Select(String.Format("WPGID = '{0}'", Msrmnt.TblMeasurementWPs.Rows.Count == 0 ? Guid.Empty : new Guid(wpGID)));
        if (wr.Length != 1 || !exnLibUtils.IsWIRow(wr[0]["ObjType"].ToString()))
          return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoWorkSelected");
        if (MeasurementVal == "0")
          return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoQuantityDefined");
      }
      else
      {
        try
        {
          // The slope is validated only by trying to parse it. Any exception from GetSlope is
          // reported as a slope error.
          numericExt.GetSlope(m_Msrmnt2DInputParams.SlopeAngle2d);
        }
        catch
        {
          return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("ErrorInSlope");
        }

        // Job-type checks are skipped when adding an instance, since the instance control holds
        // those settings.
        if (Msrmnt.OperationMode != MeasurementOpMode.FlyMeasureInstanceCreate)
        {
          // Job types 7 and 10 are the last two counting-row entries of m_avJobType, so with area
          // or volume they mean counting with CountType 3 or 4. These need a positive common area
          // or volume.
          bool bIs3dSectionType = MIJobType == 7 || MIJobType == 10;

          if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area & bIs3dSectionType)
          {
            if (m_Msrmnt2DInputParams.BlockVal2d <= 0)
              return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoCommonAreaDefined");
          }

          if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Area)
          {
            // For area, height is required only for job type 12 (direction 2, rectangular region).
            if (m_Msrmnt2DInputParams.Height2d <= 0)
              if (MIJobType == 12)
                return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoHeightDefined");
          }
          else if (Msrmnt.MSRMNTType == (int)eMsrmntBase.Volume)
          {
            if (bIs3dSectionType && m_Msrmnt2DInputParams.BlockVal2d <= 0)
              return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoCommonVolumeDefined");
            // Width is required only while its box is enabled, which SetVolume allows only for
            // volume direction 2.
            if (teWidthNum.Enabled && m_Msrmnt2DInputParams.Width2d <= 0)
              return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoWidthDefined");
            if (m_Msrmnt2DInputParams.Height2d <= 0)
              if (MIJobType == 1 || MIJobType == 11 || MIJobType == 12)
                return ILStandardLIB.ilStandardLIB.RsrcMngr.GetStrRsrc("NoHeightDefined");
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Applies a changed count block or block size to the layer's existing mark inserts. Modify
    /// events stay frozen throughout. The finally block unfreezes them and restores the cursor even
    /// on the early return when nothing changed.
    /// </summary>
    private void UpdateMarkFigure()
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        Doc.FreezeModifyEvents.Push(true);

        vdLayer l = Msrmnt.MSRMNTLayer;
        String oldBlock = vdPrimaryExt.XPropValStr(l, "MSRMNTBlock4Count");
        double oldBlockSize = ilLIB.s2d(vdPrimaryExt.XPropValStr(l, "MSRMNTBlock4CountSize"));
        string newBlockName = MeasurmentBlock4Count(this.ctrlMsrmntInstance.cbImageName);
        // A name equal to the stored one and a size equal by IsEqual mean nothing needs updating.
        if (oldBlock == newBlockName && exnLib.numericExt.IsEqual(oldBlockSize, m_Msrmnt2DInputParams.MarkBlockSize2d))
          return;

        vdPrimaryExt.UpdateXProp(l, "MSRMNTBlock4Count", newBlockName);
        vdPrimaryExt.UpdateXProp(l, "MSRMNTBlock4CountSize", ilLIB.Num2Calc(m_Msrmnt2DInputParams.MarkBlockSize2d.ToString()));

        double scale = 0;
        double sizeOffset = 0;
        // GetBlock4Mark fills scale through a ref argument, and that value is applied to both axes
        // of every insert below.
        vdBlock blk = l.GetBlock4Mark(Proj, ref scale, ref sizeOffset, "");

        vdEntities ents = l.GetReferenceObjects();
        foreach (vdFigure fig in ents)
        {
          // Only live vdInsert figures carrying a FigMINo property are retargeted.
          if (fig.Deleted || fig.GetXPropStr("FigMINo") == "" || !(fig is vdInsert))
            continue;
          vdInsert vi = fig as vdInsert;
          vi.Block = blk;
          vi.Xscale = scale;
          vi.Yscale = scale;
        }
        Doc.CommandAction.RegenAll();
        Doc.Redraw(true);
      }
      finally
      {
        Doc.FreezeModifyEvents.Pop();
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Copies the form into Msrmnt. sbOK_Click calls it after validation, and the two drawing-pick
    /// handlers call it without validation before closing.
    /// </summary>
    private void Data2Measurement()
    {
      if (IsMeasurementDescr)
        Msrmnt.MSRMNTDescr = MeasurementDescr;

      Msrmnt.MSRMNTMCGID = ilLIB.IsGuid(Convert.ToString(luMeasurementCateg.EditValue)) ? new Guid(luMeasurementCateg.EditValue.ToString()) : Guid.Empty;
      Msrmnt.MSRMNTColor = ceColor.Color.ToArgb();
      Msrmnt.MSRMNTUnit = teUnit.Text.Trim();
      Msrmnt.MSRMNTLabel = teLabel.Text.Trim();

      if (Msrmnt.MSRMNTType > 0)
        Msrmnt.MSRMNTCoef = m_Msrmnt2DInputParams.CoefNum2d;
      else
        Msrmnt.MSRMNTNonDrngValue = m_Msrmnt2DInputParams.CoefNum2d;

      string comments = meComments.Text.Trim();
      // Comments longer than 4000 characters keep their first 3997 characters plus "...", which is
      // exactly 4000 characters.
      Msrmnt.MSRMNTComments = comments.Length <= 4000 ? comments : comments.Substring(0, 3997) + "...";
      Msrmnt.MSRMNTAnalysisInTriangles = cbAnalysisInTriangles.Checked ? 1 : 0;

      Msrmnt.MSRMNTLineColorTransparency = m_Msrmnt2DInputParams.LineColorTransparency;
      Msrmnt.MSRMNTLineMode = m_Msrmnt2DInputParams.LineMode;
      Msrmnt.MSRMNTLinePosition = m_Msrmnt2DInputParams.LinePosition;
      Msrmnt.MSRMNTLineWidth = m_Msrmnt2DInputParams.LineWidth;
      // Store is called on every write-back. SetupNewMeasurement calls Load on this same type
      // before falling back to built-in defaults.
      m_Msrmnt2DInputParams.Store();

      if (Msrmnt.OperationMode == exnLib.MeasurementOpMode.FlyMeasureCreate)
        Msrmnt.MSRMNTParamsDef = MeasurementParamsDef;

      if (ctrlMsrmntInstance != null)
      {
        // The instance control writes its own data first. UpdateMarkFigure then reads that
        // control's block combo.
        ctrlMsrmntInstance.Data2Measurement();
        UpdateMarkFigure();
      }
    }

    /// <summary>
    /// Returns the first WP row not marked deleted, or the empty Guid's text when there is none.
    /// </summary>
    private string GetFirstWP()
    {
      foreach (DataRow wr in Msrmnt.TblMeasurementWPs.Rows)
        if (wr.RowState != DataRowState.Deleted)
          return wr["WPGID"].ToString();
      return Guid.Empty.ToString();
    }

    private void sbOK_Click(object sender, EventArgs e)
    {
      string checkMsg = DoChecks();
      if (checkMsg != "")
      {
        XtraMessageBox.Show(checkMsg);
        return;
      }
      // Only a clean DoChecks result reaches the write-back, and setting DialogResult closes the
      // modal dialog.
      Data2Measurement();
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The common value box is enabled for count type 3 or for length, area and volume, but it is
    /// visible only for length, area and volume. The Get area button is always hidden.
    /// </summary>
    private void SetBlocks()
    {
      bool countBlocks = CountType == 3;
      bool showBlockVal = Msrmnt.MSRMNTType == (int)eMsrmntBase.Length || Msrmnt.MSRMNTType == (int)eMsrmntBase.Area || Msrmnt.MSRMNTType == (int)eMsrmntBase.Volume;

      lblBlockVal.Enabled = countBlocks | showBlockVal;
      teBlockValNum.Enabled = countBlocks | showBlockVal;
      sbGetArea.Enabled = teBlockValNum.Enabled;

      lblBlockVal.Visible = showBlockVal;
      teBlockValNum.Visible = showBlockVal;
      sbGetArea.Visible = false;
    }

    private void rgCount_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetBlocks();
    }

    /// <summary>
    /// Area directions: 1 enables slope (except for the rectangular type 4) and base offset; 2
    /// enables height and base offset; 3 shows the counting panel in place of the type radios and
    /// 3d details. Width never applies to area.
    /// </summary>
    private void SetArea()
    {
      if (Msrmnt.MSRMNTType != (int)eMsrmntBase.Area)
        return;

      var direction = rgAreaDirection.EditValue;
      // Returns while the radios have no value yet, since each cast below would fail on null.
      if (direction == null || rgAreaMeasurementType.EditValue == null)
        return;

      lblBaseOffset.Enabled = (int)direction != 3;
      teBaseOffsetNum.Enabled = lblBaseOffset.Enabled;

      lblWidth.Enabled = false;
      teWidthNum.Enabled = false;

      lblSlope.Enabled = (int)direction == 1 && (int)rgAreaMeasurementType.EditValue != 4;
      teSlope.Enabled = lblSlope.Enabled;

      lblHeight.Enabled = (int)direction == 2;
      teHeightNum.Enabled = lblHeight.Enabled;

      bool counting = (int)direction == 3;
      pnlCount.Visible = counting;
      lblAreaMeasurementType.Visible = !counting;
      rgAreaMeasurementType.Visible = !counting;

      pnlDetails3d.Visible = !pnlCount.Visible;

      SetBlocks();
    }
    private void rgAreaMeasurementType_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetArea();
    }
    private void rgAreaDirection_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetArea();
    }

    /// <summary>
    /// Volume directions: 1 enables height and base offset; 2 also enables width; 3 shows the
    /// counting panel instead. Slope never applies to volume.
    /// </summary>
    private void SetVolume()
    {
      if (Msrmnt.MSRMNTType != (int)eMsrmntBase.Volume)
        return;
      var direction = rgVolumeDirection.EditValue;
      if (direction == null)
        return;

      lblBaseOffset.Enabled = (int)direction != 3;
      teBaseOffsetNum.Enabled = lblBaseOffset.Enabled;
      lblSlope.Enabled = false;
      teSlope.Enabled = false;
      lblHeight.Enabled = (int)direction <= 2;
      teHeightNum.Enabled = lblHeight.Enabled;
      lblWidth.Enabled = (int)direction == 2;
      teWidthNum.Enabled = lblWidth.Enabled;
      pnlCount.Visible = (int)direction == 3;
      lblVolumeMeasurementType.Visible = !pnlCount.Visible;
      rgVolumeMeasurementType.Visible = !pnlCount.Visible;

      pnlDetails3d.Visible = !pnlCount.Visible;
      SetBlocks();
    }
    private void rgVolumeDirection_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetVolume();
    }

    /// <summary>
    /// Extra length applies only to method 1, manual length to methods 1 and 2 (job types 5 and
    /// 6); each is cleared for any other method. Method 5 shows the count panel instead of both
    /// checkboxes.
    /// </summary>
    private void SetLength()
    {
      if (Msrmnt.MSRMNTType != (int)eMsrmntBase.Length)
        return;
      if (rgLinear.EditValue == null)
        return;
      // Here e means method 1; it is reused below for method 5.
      bool e = (int)rgLinear.EditValue == 1;
      cbExtraLength.Enabled = e;
      cbManualLength.Enabled = e || (int)rgLinear.EditValue == 2;
      if (!e)
        cbExtraLength.Checked = false;
      if (!cbManualLength.Enabled)
        cbManualLength.Checked = false;
      e = (int)rgLinear.EditValue == 5;
      pnlCount.Visible = e;
      cbExtraLength.Visible = !e;
      // Extra length is cleared when method 5 hides its checkbox, so MIJobType cannot turn a
      // hidden tick into job type 4.
      if (!cbExtraLength.Enabled || !cbExtraLength.Visible)
        cbExtraLength.Checked = false;
      cbManualLength.Visible = !e;
    }

    private void rgLinear_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetLength();
    }

    /// <summary>
    /// Writes the form back without validation and closes with OK. GettingArea tells the caller
    /// that an area pick was requested, not a finished edit.
    /// </summary>
    private void sbGetArea_Click(object sender, EventArgs e)
    {
      Data2Measurement();
      m_GettingArea = true;
      DialogResult = DialogResult.OK;
    }

    private DataRow[] GetWPs()
    {
      // Joins the project's WBS rows to this measurement's WP rows on WPGID, skipping deleted rows
      // on both sides. The result follows the order of the WBS rows.
      var qry =
              from d in Proj.WBS.AsEnumerable().Where(dd => dd.RowState != DataRowState.Deleted)
              join w in Msrmnt.TblMeasurementWPs.AsEnumerable().Where(ww => ww.RowState != DataRowState.Deleted)
              on d.Field<Guid>("WPGID") equals w.Field<Guid>("WPGID")
              select d;
      return qry.ToArray();
    }

    private DataRow[] GetMeasurements(string wpGID)
    {
      // Loads the light measurement rows for one WP. It keeps only those that are also in the
      // project's undeleted 2d measurement table with the project's MSRMNTOwnerGID.
      DataTable wpMeasurements = Proj.Services.LoadData(OperationId, (DataSet)null,
            new DataItem[] { DataItem.ProjMeasurementsLight },
            null,
            new object[] { wpGID },
            ObjectUseMode.ReadOnlyReport, null).Tables[0];

      var qry =
          from d in wpMeasurements.AsEnumerable()
          join m in Msrmnts2dIntfc.Msrmnts2d(Proj).AsEnumerable().Where(mm => mm.RowState != DataRowState.Deleted)
          on d.Field<Guid>("MSRMNTGID") equals m.Field<Guid>("MSRMNTGID")
          where m.Field<Guid>("MSRMNTOwnerGID") == Proj.MSRMNTOwnerGID
          select m;

      return qry.ToArray();
    }

    /// <summary>
    /// Shows all linked WP descriptions joined by ','. With GetWPDetails set, only the first WP is
    /// examined, and its first matching measurement supplies the colour.
    /// </summary>
    private void SetWPDescr(bool GetWPDetails)
    {
      DataRow[] wbss = GetWPs();
      beWP.Text = "";
      foreach (DataRow wr in wbss)
      {
        if (GetWPDetails && beWP.Text == "")
        {//will be done only for the first WP
          DataRow[] msrmnts = GetMeasurements(wr["WPGID"].ToString());

          if (msrmnts.Length != 0)
          {
            ceColor.Color = Color.FromArgb(Convert.ToInt32(msrmnts[0]["MSRMNTColor"].ToString()));
          }
        }
        beWP.Text = beWP.Text == "" ? wr["WPDescr"].ToString() : beWP.Text + "," + wr["WPDescr"].ToString();
      }
    }

    private void AddPreSelectedItems()
    {
      // The notification returns the selected GIDs as one delimited string. The loop cuts off one
      // GID at a time until the string is empty.
      object selectedData = ILVSLib.Notifications.NotificationsManager.GetData(new ProjectViewNotificationMessage(ProjectViewNotificationCode.GetSelectedData, Proj.ProjGID, null));
      string wpGIDs = selectedData != null ? selectedData.ToString() : "";
      while (wpGIDs != "")
        Msrmnt.AddWP(ILStandardLIB.ilStandardLIB.StrUpToToken(ref wpGIDs, DataItem.DefDelimeter), true);
    }

    private void beWP_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
    {
      // With the multiple-WP feature a dedicated dialog edits Msrmnt's WP table. Without it, a
      // single-selection dialog replaces the table.
      if (Licensing.LicenseController.FeatureSupported(Licensing.LicenseController.MultipleWPsPerMsrmnt))
      {
        using (var frm = new MeasurementWPsFrm(OperationId, Proj, Msrmnt))
        {
          frm.ShowDialog();
        }
      }
      else
      {
        string wpGID = Proj.MdtrExec(ProjMdtrActions.WBSSelectDialog, new WBSSelectionPrms() { SelMode = Proj.ProjType == (byte)enProjectType.BuildingEleMonitoring ? WBSSelMode.WBSLs : WBSSelMode.WBSWIs, CurWPGID = GetFirstWP(), MultiSelect = false, NoneVisible = true }, false) as string;

        // Every current WP row is deleted before the choice is added. Picking "none" (the empty
        // Guid) therefore leaves the measurement without a WP.
        foreach (DataRow dr in Msrmnt.TblMeasurementWPs.Select("", "", DataViewRowState.CurrentRows))
          dr.Delete();
        if (wpGID != Guid.Empty.ToString())
          Msrmnt.AddWP(wpGID);
      }
      SetWPDescr(false);
    }

    private void xgvMeasurementParams_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
      // The measure-in-drawing button is the cell editor only on rows whose GetValueInDrawing
      // field is "1"; other rows use the default editor.
      if (e.FocusedRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
        gcValue.ColumnEdit = null;
      else
      {
        var valueInDrawing = xgvMeasurementParams.GetRowCellValue(xgvMeasurementParams.FocusedRowHandle, LibData.GetValueInDrawing);
        if (valueInDrawing != null && valueInDrawing.ToString() == "1")
          gcValue.ColumnEdit = riMeasureInDrawing;
        else
          gcValue.ColumnEdit = null;
      }
    }

    private void riMeasureInDrawing_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
    {
      if (xgvMeasurementParams.FocusedRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
        return;

      // The code of the focused row is remembered, and the dialog closes with OK so the value can
      // be measured. MeasurementFrm_Activated writes it back when the form is shown again.
      object oCode = xgvMeasurementParams.GetRowCellValue(xgvMeasurementParams.FocusedRowHandle, gcCode);
      GettingParamValueInDrawing = oCode.ToString();
      Data2Measurement();
      DialogResult = DialogResult.OK;
      m_SheetHasChanges = true;
    }

    /// <summary>
    /// Runs each time the form is activated, but acts only while a drawing pick is pending. It
    /// writes ParamValue into the focused row and then clears the pending code.
    /// </summary>
    private void MeasurementFrm_Activated(object sender, EventArgs e)
    {
      if (GettingParamValueInDrawing != "")
      {
        if (xgvMeasurementParams.FocusedRowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
          return;

        try
        {
          // The change handler is detached during the write. Otherwise it would delete the
          // parameter figures that were just drawn; the finally block reattaches it even on
          // failure.
          xgvMeasurementParams.CellValueChanged -= xgvMeasurementParams_CellValueChanged;
          xgvMeasurementParams.SetRowCellValue(xgvMeasurementParams.FocusedRowHandle, gcValue, ParamValue);
        }
        finally
        {
          xgvMeasurementParams.CellValueChanged += xgvMeasurementParams_CellValueChanged;
        }
        GettingParamValueInDrawing = "";
      }
    }

    private void xgvMeasurementParams_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
    {
      if (e.RowHandle == DevExpress.XtraGrid.GridControl.InvalidRowHandle)
        return;
      // Rows flagged with anything other than "1" return here, while a missing flag falls through.
      object valueInDrawing = xgvMeasurementParams.GetRowCellValue(e.RowHandle, LibData.GetValueInDrawing);
      if (valueInDrawing != null && valueInDrawing.ToString() != "1")
        return;

      vdLayer l = (vdLayer)Msrmnt.MsrmntDocCtrl.vdDoc.FindFromHandle(new vdHandle(MeasurementHandle), typeof(vdLayer));
      if (l != null)
      {
        // A manual edit discards the figures drawn for this parameter code on the current
        // instance, then the document is redrawn.
        MsrmntDrngOperations.m_PerformMeasurement.DeleteParamFigs(l, MsrmntDrngOperations.m_PerformMeasurement.ParamFigSpec(xgvMeasurementParams.GetRowCellValue(e.RowHandle, gcCode).ToString(), MeasurementCurrentInstanceNo), false);
        Msrmnt.MsrmntDocCtrl.DocDraw(false);
      }
    }

    private void cbManualLength_CheckStateChanged(object sender, EventArgs e)
    {
      // Manual length and extra length exclude each other. Ticking one clears the other, which
      // keeps MIJobType unambiguous.
      if (cbManualLength.Checked)
        cbExtraLength.Checked = false;
    }

    private void cbExtraLength_CheckStateChanged(object sender, EventArgs e)
    {
      if (cbExtraLength.Checked)
        cbManualLength.Checked = false;
    }

    private void MeasurementFrm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The instance control's SetInstanceFigures is called with 0 and false, and the window
      // position is stored for SetLocation.
      if (ctrlMsrmntInstance != null)
        ctrlMsrmntInstance.SetInstanceFigures(0, false);
      StoreLocation();
    }

    private void ppceLineType_CloseUp(object sender, CloseUpEventArgs e)
    {
      // The popup edits its own state, so the values are pulled back on close and the preview
      // image is refreshed.
      m_LineTypeCtrl.UpdateValues();
      UpdateLineType();
    }
    #region Windows Form Designer generated code
    /// <summary>
    /// Releases the components container, which owns the image collection created with it, and then
    /// the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and layout. Each radio item's value is the integer 1..N that the code
    /// casts from EditValue. rgCount and the area and volume radios get no initial value here, so
    /// InitValues sets them.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
      System.ComponentModel.ComponentResourceManager resourceManager = new System.ComponentModel.ComponentResourceManager(typeof(Msrmnt2dFrm));
      this.pcButtons = new DevExpress.XtraEditors.PanelControl();
      this.sbOK = new DevExpress.XtraEditors.SimpleButton();
      this.sbCancel = new DevExpress.XtraEditors.SimpleButton();
      this.pcMeasurementData = new DevExpress.XtraEditors.PanelControl();
      this.teLabel = new DevExpress.XtraEditors.TextEdit();
      this.lblLabel = new DevExpress.XtraEditors.LabelControl();
      this.lblLineType = new DevExpress.XtraEditors.LabelControl();
      this.peLineType = new DevExpress.XtraEditors.PictureEdit();
      this.ppceLineType = new DevExpress.XtraEditors.PopupContainerEdit();
      this.ppceNotes = new DevExpress.XtraEditors.PopupContainerEdit();
      this.lblSubMeasurement = new DevExpress.XtraEditors.LabelControl();
      this.cbAnalysisInTriangles = new DevExpress.XtraEditors.CheckEdit();
      this.beWP = new DevExpress.XtraEditors.ButtonEdit();
      this.lblWP = new DevExpress.XtraEditors.LabelControl();
      this.meComments = new DevExpress.XtraEditors.MemoEdit();
      this.lblNotes = new DevExpress.XtraEditors.LabelControl();
      this.teUnit = new DevExpress.XtraEditors.TextEdit();
      this.lblUnit = new DevExpress.XtraEditors.LabelControl();
      this.teCoefNum = new DevExpress.XtraEditors.TextEdit();
      this.lblCoefNum = new DevExpress.XtraEditors.LabelControl();
      this.luMeasurementCateg = new DevExpress.XtraEditors.LookUpEdit();
      this.lblCateg = new DevExpress.XtraEditors.LabelControl();
      this.ceColor = new DevExpress.XtraEditors.ColorEdit();
      this.teDescr = new DevExpress.XtraEditors.TextEdit();
      this.lblColor = new DevExpress.XtraEditors.LabelControl();
      this.lblDescr = new DevExpress.XtraEditors.LabelControl();
      this.pcMeasurementInstance = new DevExpress.XtraEditors.PanelControl();
      this.gcMeasurementDetails = new DevExpress.XtraEditors.GroupControl();
      this.xtcMeasurementType = new DevExpress.XtraTab.XtraTabControl();
      this.xtpMsrmntType1 = new DevExpress.XtraTab.XtraTabPage();
      this.pnlCount = new DevExpress.XtraEditors.PanelControl();
      this.teMarkBlockSizeNum = new DevExpress.XtraEditors.TextEdit();
      this.lblMarkBlockSize = new DevExpress.XtraEditors.LabelControl();
      this.cbImageName = new DevExpress.XtraEditors.ComboBoxEdit();
      this.lblImageName = new DevExpress.XtraEditors.LabelControl();
      this.lblCountMeasurementType = new DevExpress.XtraEditors.LabelControl();
      this.sbGetArea = new DevExpress.XtraEditors.SimpleButton();
      this.teBlockValNum = new DevExpress.XtraEditors.TextEdit();
      this.lblBlockVal = new DevExpress.XtraEditors.LabelControl();
      this.rgCount = new DevExpress.XtraEditors.RadioGroup();
      this.xtpMsrmntType2 = new DevExpress.XtraTab.XtraTabPage();
      this.cbManualLength = new DevExpress.XtraEditors.CheckEdit();
      this.lblLengthMeasurementType = new DevExpress.XtraEditors.LabelControl();
      this.cbExtraLength = new DevExpress.XtraEditors.CheckEdit();
      this.rgLinear = new DevExpress.XtraEditors.RadioGroup();
      this.xtpMsrmntType3 = new DevExpress.XtraTab.XtraTabPage();
      this.pnlDetails3d = new DevExpress.XtraEditors.PanelControl();
      this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
      this.teWidthNum = new DevExpress.XtraEditors.TextEdit();
      this.lblWidth = new DevExpress.XtraEditors.LabelControl();
      this.teHeightNum = new DevExpress.XtraEditors.TextEdit();
      this.lblHeight = new DevExpress.XtraEditors.LabelControl();
      this.teBaseOffsetNum = new DevExpress.XtraEditors.TextEdit();
      this.lblBaseOffset = new DevExpress.XtraEditors.LabelControl();
      this.teSlope = new DevExpress.XtraEditors.TextEdit();
      this.lblSlope = new DevExpress.XtraEditors.LabelControl();
      this.lblDetails3d = new DevExpress.XtraEditors.LabelControl();
      this.lblAreaMeasurementType = new DevExpress.XtraEditors.LabelControl();
      this.lblAreaMeasurement = new DevExpress.XtraEditors.LabelControl();
      this.rgAreaMeasurementType = new DevExpress.XtraEditors.RadioGroup();
      this.rgAreaDirection = new DevExpress.XtraEditors.RadioGroup();
      this.xtpMsrmntType4 = new DevExpress.XtraTab.XtraTabPage();
      this.lblVolumeMeasurementType = new DevExpress.XtraEditors.LabelControl();
      this.lblVolumeMeasurement = new DevExpress.XtraEditors.LabelControl();
      this.rgVolumeMeasurementType = new DevExpress.XtraEditors.RadioGroup();
      this.rgVolumeDirection = new DevExpress.XtraEditors.RadioGroup();
      this.xtpInstances = new DevExpress.XtraTab.XtraTabPage();
      this.gcMeasurementParams = new DevExpress.XtraEditors.GroupControl();
      this.xgMeasurementParams = new DevExpress.XtraGrid.GridControl();
      this.xgvMeasurementParams = new DevExpress.XtraGrid.Views.Grid.GridView();
      this.gcDescr = new DevExpress.XtraGrid.Columns.GridColumn();
      this.gcCode = new DevExpress.XtraGrid.Columns.GridColumn();
      this.gcValue = new DevExpress.XtraGrid.Columns.GridColumn();
      this.riMeasureInDrawing = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
      this.icBlocks = new DevExpress.Utils.ImageCollection(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.pcButtons)).BeginInit();
      this.pcButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pcMeasurementData)).BeginInit();
      this.pcMeasurementData.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teLabel.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.peLineType.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ppceLineType.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ppceNotes.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAnalysisInTriangles.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.beWP.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.meComments.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teUnit.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teCoefNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.luMeasurementCateg.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ceColor.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teDescr.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pcMeasurementInstance)).BeginInit();
      this.pcMeasurementInstance.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gcMeasurementDetails)).BeginInit();
      this.gcMeasurementDetails.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.xtcMeasurementType)).BeginInit();
      this.xtcMeasurementType.SuspendLayout();
      this.xtpMsrmntType1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pnlCount)).BeginInit();
      this.pnlCount.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teMarkBlockSizeNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbImageName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teBlockValNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgCount.Properties)).BeginInit();
      this.xtpMsrmntType2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbManualLength.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbExtraLength.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgLinear.Properties)).BeginInit();
      this.xtpMsrmntType3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pnlDetails3d)).BeginInit();
      this.pnlDetails3d.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
      this.panelControl1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teWidthNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teHeightNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teBaseOffsetNum.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.teSlope.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgAreaMeasurementType.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgAreaDirection.Properties)).BeginInit();
      this.xtpMsrmntType4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.rgVolumeMeasurementType.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgVolumeDirection.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gcMeasurementParams)).BeginInit();
      this.gcMeasurementParams.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.xgMeasurementParams)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.xgvMeasurementParams)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.riMeasureInDrawing)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.icBlocks)).BeginInit();
      this.SuspendLayout();
      // 
      // ttcCommon
      // 
      this.ttcCommon.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
      this.ttcCommon.Appearance.Options.UseFont = true;
      // 
      // pcButtons
      // 
      this.pcButtons.Controls.Add(this.sbOK);
      this.pcButtons.Controls.Add(this.sbCancel);
      this.pcButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.pcButtons.Location = new System.Drawing.Point(0, 618);
      this.pcButtons.Name = "pcButtons";
      this.pcButtons.Size = new System.Drawing.Size(386, 43);
      this.pcButtons.TabIndex = 0;
      // 
      // sbOK
      // 
      this.sbOK.Location = new System.Drawing.Point(190, 6);
      this.sbOK.Name = "sbOK";
      this.sbOK.Size = new System.Drawing.Size(75, 23);
      this.sbOK.TabIndex = 1;
      this.sbOK.Text = "OK";
      // 
      // sbCancel
      // 
      this.sbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.sbCancel.Location = new System.Drawing.Point(285, 6);
      this.sbCancel.Name = "sbCancel";
      this.sbCancel.Size = new System.Drawing.Size(75, 23);
      this.sbCancel.TabIndex = 0;
      this.sbCancel.Text = "Cancel";
      // 
      // pcMeasurementData
      // 
      this.pcMeasurementData.Controls.Add(this.teLabel);
      this.pcMeasurementData.Controls.Add(this.lblLabel);
      this.pcMeasurementData.Controls.Add(this.lblLineType);
      this.pcMeasurementData.Controls.Add(this.peLineType);
      this.pcMeasurementData.Controls.Add(this.ppceLineType);
      this.pcMeasurementData.Controls.Add(this.ppceNotes);
      this.pcMeasurementData.Controls.Add(this.lblSubMeasurement);
      this.pcMeasurementData.Controls.Add(this.cbAnalysisInTriangles);
      this.pcMeasurementData.Controls.Add(this.beWP);
      this.pcMeasurementData.Controls.Add(this.lblWP);
      this.pcMeasurementData.Controls.Add(this.meComments);
      this.pcMeasurementData.Controls.Add(this.lblNotes);
      this.pcMeasurementData.Controls.Add(this.teUnit);
      this.pcMeasurementData.Controls.Add(this.lblUnit);
      this.pcMeasurementData.Controls.Add(this.teCoefNum);
      this.pcMeasurementData.Controls.Add(this.lblCoefNum);
      this.pcMeasurementData.Controls.Add(this.luMeasurementCateg);
      this.pcMeasurementData.Controls.Add(this.lblCateg);
      this.pcMeasurementData.Controls.Add(this.ceColor);
      this.pcMeasurementData.Controls.Add(this.teDescr);
      this.pcMeasurementData.Controls.Add(this.lblColor);
      this.pcMeasurementData.Controls.Add(this.lblDescr);
      this.pcMeasurementData.Dock = System.Windows.Forms.DockStyle.Top;
      this.pcMeasurementData.Location = new System.Drawing.Point(0, 0);
      this.pcMeasurementData.Name = "pcMeasurementData";
      this.pcMeasurementData.Size = new System.Drawing.Size(386, 189);
      this.pcMeasurementData.TabIndex = 9;
      // 
      // teLabel
      // 
      this.teLabel.Location = new System.Drawing.Point(107, 160);
      this.teLabel.Name = "teLabel";
      this.teLabel.Properties.Mask.ShowPlaceHolders = false;
      this.teLabel.Size = new System.Drawing.Size(98, 20);
      this.teLabel.TabIndex = 41;
      // 
      // lblLabel
      // 
      this.lblLabel.Location = new System.Drawing.Point(12, 160);
      this.lblLabel.Name = "lblLabel";
      this.lblLabel.Size = new System.Drawing.Size(25, 13);
      this.lblLabel.TabIndex = 40;
      this.lblLabel.Text = "Label";
      // 
      // lblLineType
      // 
      this.lblLineType.Location = new System.Drawing.Point(11, 110);
      this.lblLineType.Name = "lblLineType";
      this.lblLineType.Size = new System.Drawing.Size(44, 13);
      this.lblLineType.TabIndex = 37;
      this.lblLineType.Text = "Line type";
      // 
      // peLineType
      // 
      this.peLineType.Cursor = System.Windows.Forms.Cursors.Default;
      this.peLineType.Location = new System.Drawing.Point(107, 110);
      this.peLineType.Name = "peLineType";
      this.peLineType.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
      this.peLineType.Properties.ShowMenu = false;
      this.peLineType.Size = new System.Drawing.Size(249, 20);
      this.peLineType.TabIndex = 36;
      // 
      // ppceLineType
      // 
      this.ppceLineType.Location = new System.Drawing.Point(107, 110);
      this.ppceLineType.Name = "ppceLineType";
      this.ppceLineType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.ppceLineType.Size = new System.Drawing.Size(267, 20);
      this.ppceLineType.TabIndex = 35;
      // 
      // ppceNotes
      // 
      this.ppceNotes.Location = new System.Drawing.Point(107, 135);
      this.ppceNotes.Name = "ppceNotes";
      this.ppceNotes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.ppceNotes.Size = new System.Drawing.Size(267, 20);
      this.ppceNotes.TabIndex = 29;
      // 
      // lblSubMeasurement
      // 
      this.lblSubMeasurement.Location = new System.Drawing.Point(11, 22);
      this.lblSubMeasurement.Name = "lblSubMeasurement";
      this.lblSubMeasurement.Size = new System.Drawing.Size(83, 13);
      this.lblSubMeasurement.TabIndex = 28;
      this.lblSubMeasurement.Text = "SubMeasurement";
      // 
      // cbAnalysisInTriangles
      // 
      this.cbAnalysisInTriangles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.cbAnalysisInTriangles.Location = new System.Drawing.Point(224, 161);
      this.cbAnalysisInTriangles.Name = "cbAnalysisInTriangles";
      this.cbAnalysisInTriangles.Properties.Caption = "Analysis In Triangles";
      this.cbAnalysisInTriangles.Size = new System.Drawing.Size(150, 20);
      this.cbAnalysisInTriangles.TabIndex = 25;
      // 
      // beWP
      // 
      this.beWP.Location = new System.Drawing.Point(107, 60);
      this.beWP.Name = "beWP";
      this.beWP.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.beWP.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.beWP.Size = new System.Drawing.Size(267, 20);
      this.beWP.TabIndex = 24;
      // 
      // lblWP
      // 
      this.lblWP.Location = new System.Drawing.Point(11, 60);
      this.lblWP.Name = "lblWP";
      this.lblWP.Size = new System.Drawing.Size(21, 13);
      this.lblWP.TabIndex = 22;
      this.lblWP.Text = "Wbs";
      // 
      // meComments
      // 
      this.meComments.Location = new System.Drawing.Point(72, 136);
      this.meComments.Name = "meComments";
      this.meComments.Size = new System.Drawing.Size(31, 20);
      this.meComments.TabIndex = 21;
      // 
      // lblNotes
      // 
      this.lblNotes.Location = new System.Drawing.Point(11, 135);
      this.lblNotes.Name = "lblNotes";
      this.lblNotes.Size = new System.Drawing.Size(28, 13);
      this.lblNotes.TabIndex = 20;
      this.lblNotes.Text = "Notes";
      // 
      // teUnit
      // 
      this.teUnit.Location = new System.Drawing.Point(198, 85);
      this.teUnit.Name = "teUnit";
      this.teUnit.Size = new System.Drawing.Size(54, 20);
      this.teUnit.TabIndex = 19;
      // 
      // lblUnit
      // 
      this.lblUnit.Location = new System.Drawing.Point(162, 85);
      this.lblUnit.Name = "lblUnit";
      this.lblUnit.Size = new System.Drawing.Size(19, 13);
      this.lblUnit.TabIndex = 18;
      this.lblUnit.Text = "Unit";
      // 
      // teCoefNum
      // 
      this.teCoefNum.Location = new System.Drawing.Point(322, 85);
      this.teCoefNum.Name = "teCoefNum";
      this.teCoefNum.Properties.Mask.ShowPlaceHolders = false;
      this.teCoefNum.Size = new System.Drawing.Size(52, 20);
      this.teCoefNum.TabIndex = 17;
      // 
      // lblCoefNum
      // 
      this.lblCoefNum.Location = new System.Drawing.Point(272, 85);
      this.lblCoefNum.Name = "lblCoefNum";
      this.lblCoefNum.Size = new System.Drawing.Size(24, 13);
      this.lblCoefNum.TabIndex = 16;
      this.lblCoefNum.Text = "Coef";
      // 
      // luMeasurementCateg
      // 
      this.luMeasurementCateg.Location = new System.Drawing.Point(107, 35);
      this.luMeasurementCateg.Name = "luMeasurementCateg";
      this.luMeasurementCateg.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.luMeasurementCateg.Properties.ShowHeader = false;
      this.luMeasurementCateg.Size = new System.Drawing.Size(267, 20);
      this.luMeasurementCateg.TabIndex = 14;
      // 
      // lblCateg
      // 
      this.lblCateg.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
      this.lblCateg.Appearance.Options.UseFont = true;
      this.lblCateg.Location = new System.Drawing.Point(11, 35);
      this.lblCateg.Name = "lblCateg";
      this.lblCateg.Size = new System.Drawing.Size(45, 13);
      this.lblCateg.TabIndex = 13;
      this.lblCateg.Text = "Category";
      // 
      // ceColor
      // 
      this.ceColor.EditValue = System.Drawing.Color.Empty;
      this.ceColor.Location = new System.Drawing.Point(107, 85);
      this.ceColor.Name = "ceColor";
      this.ceColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.ceColor.Properties.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.ceColor.Size = new System.Drawing.Size(48, 20);
      this.ceColor.TabIndex = 12;
      // 
      // teDescr
      // 
      this.teDescr.Location = new System.Drawing.Point(107, 10);
      this.teDescr.Name = "teDescr";
      this.teDescr.Size = new System.Drawing.Size(267, 20);
      this.teDescr.TabIndex = 11;
      // 
      // lblColor
      // 
      this.lblColor.Location = new System.Drawing.Point(11, 85);
      this.lblColor.Name = "lblColor";
      this.lblColor.Size = new System.Drawing.Size(25, 13);
      this.lblColor.TabIndex = 10;
      this.lblColor.Text = "Color";
      // 
      // lblDescr
      // 
      this.lblDescr.Location = new System.Drawing.Point(11, 10);
      this.lblDescr.Name = "lblDescr";
      this.lblDescr.Size = new System.Drawing.Size(53, 13);
      this.lblDescr.TabIndex = 9;
      this.lblDescr.Text = "Description";
      // 
      // pcMeasurementInstance
      // 
      this.pcMeasurementInstance.Controls.Add(this.gcMeasurementDetails);
      this.pcMeasurementInstance.Controls.Add(this.gcMeasurementParams);
      this.pcMeasurementInstance.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pcMeasurementInstance.Location = new System.Drawing.Point(0, 189);
      this.pcMeasurementInstance.Name = "pcMeasurementInstance";
      this.pcMeasurementInstance.Size = new System.Drawing.Size(386, 429);
      this.pcMeasurementInstance.TabIndex = 10;
      // 
      // gcMeasurementDetails
      // 
      this.gcMeasurementDetails.Controls.Add(this.xtcMeasurementType);
      this.gcMeasurementDetails.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gcMeasurementDetails.Location = new System.Drawing.Point(2, 2);
      this.gcMeasurementDetails.Name = "gcMeasurementDetails";
      this.gcMeasurementDetails.Size = new System.Drawing.Size(382, 313);
      this.gcMeasurementDetails.TabIndex = 13;
      this.gcMeasurementDetails.Text = "Measurement details";
      // 
      // xtcMeasurementType
      // 
      this.xtcMeasurementType.Dock = System.Windows.Forms.DockStyle.Fill;
      this.xtcMeasurementType.Location = new System.Drawing.Point(2, 23);
      this.xtcMeasurementType.Name = "xtcMeasurementType";
      this.xtcMeasurementType.SelectedTabPage = this.xtpMsrmntType1;
      this.xtcMeasurementType.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
      this.xtcMeasurementType.Size = new System.Drawing.Size(378, 288);
      this.xtcMeasurementType.TabIndex = 12;
      this.xtcMeasurementType.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtpMsrmntType1,
            this.xtpMsrmntType2,
            this.xtpMsrmntType3,
            this.xtpMsrmntType4,
            this.xtpInstances});
      // 
      // xtpMsrmntType1
      // 
      this.xtpMsrmntType1.Controls.Add(this.pnlCount);
      this.xtpMsrmntType1.Name = "xtpMsrmntType1";
      this.xtpMsrmntType1.Size = new System.Drawing.Size(376, 263);
      this.xtpMsrmntType1.Text = "MTp1";
      // 
      // pnlCount
      // 
      this.pnlCount.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.pnlCount.Controls.Add(this.teMarkBlockSizeNum);
      this.pnlCount.Controls.Add(this.lblMarkBlockSize);
      this.pnlCount.Controls.Add(this.cbImageName);
      this.pnlCount.Controls.Add(this.lblImageName);
      this.pnlCount.Controls.Add(this.lblCountMeasurementType);
      this.pnlCount.Controls.Add(this.sbGetArea);
      this.pnlCount.Controls.Add(this.teBlockValNum);
      this.pnlCount.Controls.Add(this.lblBlockVal);
      this.pnlCount.Controls.Add(this.rgCount);
      this.pnlCount.Location = new System.Drawing.Point(15, 3);
      this.pnlCount.Name = "pnlCount";
      this.pnlCount.Size = new System.Drawing.Size(340, 176);
      this.pnlCount.TabIndex = 12;
      // 
      // teMarkBlockSizeNum
      // 
      this.teMarkBlockSizeNum.Location = new System.Drawing.Point(268, 126);
      this.teMarkBlockSizeNum.Name = "teMarkBlockSizeNum";
      this.teMarkBlockSizeNum.Size = new System.Drawing.Size(62, 20);
      this.teMarkBlockSizeNum.TabIndex = 20;
      // 
      // lblMarkBlockSize
      // 
      this.lblMarkBlockSize.Location = new System.Drawing.Point(211, 129);
      this.lblMarkBlockSize.Name = "lblMarkBlockSize";
      this.lblMarkBlockSize.Size = new System.Drawing.Size(18, 13);
      this.lblMarkBlockSize.TabIndex = 19;
      this.lblMarkBlockSize.Text = "size";
      // 
      // cbImageName
      // 
      this.cbImageName.Location = new System.Drawing.Point(111, 127);
      this.cbImageName.Name = "cbImageName";
      this.cbImageName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbImageName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbImageName.Size = new System.Drawing.Size(94, 20);
      this.cbImageName.TabIndex = 18;
      // 
      // lblImageName
      // 
      this.lblImageName.Location = new System.Drawing.Point(1, 129);
      this.lblImageName.Name = "lblImageName";
      this.lblImageName.Size = new System.Drawing.Size(59, 13);
      this.lblImageName.TabIndex = 17;
      this.lblImageName.Text = "Image name";
      // 
      // lblCountMeasurementType
      // 
      this.lblCountMeasurementType.Dock = System.Windows.Forms.DockStyle.Top;
      this.lblCountMeasurementType.Location = new System.Drawing.Point(0, 0);
      this.lblCountMeasurementType.Name = "lblCountMeasurementType";
      this.lblCountMeasurementType.Size = new System.Drawing.Size(92, 13);
      this.lblCountMeasurementType.TabIndex = 16;
      this.lblCountMeasurementType.Text = "Count msrmnt type";
      // 
      // sbGetArea
      // 
      this.sbGetArea.Location = new System.Drawing.Point(149, 148);
      this.sbGetArea.Name = "sbGetArea";
      this.sbGetArea.Size = new System.Drawing.Size(117, 23);
      this.sbGetArea.TabIndex = 15;
      this.sbGetArea.Text = "Get area";
      // 
      // teBlockValNum
      // 
      this.teBlockValNum.Location = new System.Drawing.Point(96, 151);
      this.teBlockValNum.Name = "teBlockValNum";
      this.teBlockValNum.Size = new System.Drawing.Size(45, 20);
      this.teBlockValNum.TabIndex = 14;
      // 
      // lblBlockVal
      // 
      this.lblBlockVal.Location = new System.Drawing.Point(1, 154);
      this.lblBlockVal.Name = "lblBlockVal";
      this.lblBlockVal.Size = new System.Drawing.Size(24, 13);
      this.lblBlockVal.TabIndex = 13;
      this.lblBlockVal.Text = "Block";
      // 
      // rgCount
      // 
      this.rgCount.Location = new System.Drawing.Point(0, 14);
      this.rgCount.Name = "rgCount";
      this.rgCount.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "mark"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "select objects"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "count blocks/text"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(4)), "objects search")});
      this.rgCount.Size = new System.Drawing.Size(205, 107);
      this.rgCount.TabIndex = 12;
      // 
      // xtpMsrmntType2
      // 
      this.xtpMsrmntType2.Controls.Add(this.cbManualLength);
      this.xtpMsrmntType2.Controls.Add(this.lblLengthMeasurementType);
      this.xtpMsrmntType2.Controls.Add(this.cbExtraLength);
      this.xtpMsrmntType2.Controls.Add(this.rgLinear);
      this.xtpMsrmntType2.Name = "xtpMsrmntType2";
      this.xtpMsrmntType2.Size = new System.Drawing.Size(376, 263);
      this.xtpMsrmntType2.Text = "MTp2";
      // 
      // cbManualLength
      // 
      this.cbManualLength.Location = new System.Drawing.Point(15, 178);
      this.cbManualLength.Name = "cbManualLength";
      this.cbManualLength.Properties.Caption = "Manual length";
      this.cbManualLength.Size = new System.Drawing.Size(205, 20);
      this.cbManualLength.TabIndex = 11;
      // 
      // lblLengthMeasurementType
      // 
      this.lblLengthMeasurementType.Location = new System.Drawing.Point(15, 3);
      this.lblLengthMeasurementType.Name = "lblLengthMeasurementType";
      this.lblLengthMeasurementType.Size = new System.Drawing.Size(71, 13);
      this.lblLengthMeasurementType.TabIndex = 10;
      this.lblLengthMeasurementType.Text = "Length msrmnt";
      // 
      // cbExtraLength
      // 
      this.cbExtraLength.Location = new System.Drawing.Point(15, 160);
      this.cbExtraLength.Name = "cbExtraLength";
      this.cbExtraLength.Properties.Caption = "Extra length";
      this.cbExtraLength.Size = new System.Drawing.Size(205, 20);
      this.cbExtraLength.TabIndex = 1;
      // 
      // rgLinear
      // 
      this.rgLinear.EditValue = 1;
      this.rgLinear.Location = new System.Drawing.Point(15, 17);
      this.rgLinear.Name = "rgLinear";
      this.rgLinear.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "select points"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "select objects"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "line enclosing point"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(4)), "Rectangular region"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(5)), "by counting objects")});
      this.rgLinear.Size = new System.Drawing.Size(205, 137);
      this.rgLinear.TabIndex = 0;
      // 
      // xtpMsrmntType3
      // 
      this.xtpMsrmntType3.Controls.Add(this.pnlDetails3d);
      this.xtpMsrmntType3.Controls.Add(this.lblAreaMeasurementType);
      this.xtpMsrmntType3.Controls.Add(this.lblAreaMeasurement);
      this.xtpMsrmntType3.Controls.Add(this.rgAreaMeasurementType);
      this.xtpMsrmntType3.Controls.Add(this.rgAreaDirection);
      this.xtpMsrmntType3.Name = "xtpMsrmntType3";
      this.xtpMsrmntType3.Size = new System.Drawing.Size(376, 263);
      this.xtpMsrmntType3.Text = "MTp3";
      // 
      // pnlDetails3d
      // 
      this.pnlDetails3d.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.pnlDetails3d.Appearance.Options.UseBackColor = true;
      this.pnlDetails3d.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.pnlDetails3d.Controls.Add(this.panelControl1);
      this.pnlDetails3d.Controls.Add(this.lblDetails3d);
      this.pnlDetails3d.Location = new System.Drawing.Point(226, 3);
      this.pnlDetails3d.Name = "pnlDetails3d";
      this.pnlDetails3d.Size = new System.Drawing.Size(143, 122);
      this.pnlDetails3d.TabIndex = 16;
      // 
      // panelControl1
      // 
      this.panelControl1.Appearance.BackColor = System.Drawing.Color.White;
      this.panelControl1.Appearance.Options.UseBackColor = true;
      this.panelControl1.Controls.Add(this.teWidthNum);
      this.panelControl1.Controls.Add(this.lblWidth);
      this.panelControl1.Controls.Add(this.teHeightNum);
      this.panelControl1.Controls.Add(this.lblHeight);
      this.panelControl1.Controls.Add(this.teBaseOffsetNum);
      this.panelControl1.Controls.Add(this.lblBaseOffset);
      this.panelControl1.Controls.Add(this.teSlope);
      this.panelControl1.Controls.Add(this.lblSlope);
      this.panelControl1.Location = new System.Drawing.Point(0, 15);
      this.panelControl1.Name = "panelControl1";
      this.panelControl1.Size = new System.Drawing.Size(140, 101);
      this.panelControl1.TabIndex = 20;
      // 
      // teWidthNum
      // 
      this.teWidthNum.Location = new System.Drawing.Point(100, 27);
      this.teWidthNum.Name = "teWidthNum";
      this.teWidthNum.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
      this.teWidthNum.Size = new System.Drawing.Size(35, 20);
      this.teWidthNum.TabIndex = 26;
      // 
      // lblWidth
      // 
      this.lblWidth.Location = new System.Drawing.Point(6, 30);
      this.lblWidth.Name = "lblWidth";
      this.lblWidth.Size = new System.Drawing.Size(28, 13);
      this.lblWidth.TabIndex = 26;
      this.lblWidth.Text = "Width";
      // 
      // teHeightNum
      // 
      this.teHeightNum.Location = new System.Drawing.Point(100, 3);
      this.teHeightNum.Name = "teHeightNum";
      this.teHeightNum.Size = new System.Drawing.Size(35, 20);
      this.teHeightNum.TabIndex = 25;
      // 
      // lblHeight
      // 
      this.lblHeight.Location = new System.Drawing.Point(6, 6);
      this.lblHeight.Name = "lblHeight";
      this.lblHeight.Size = new System.Drawing.Size(74, 13);
      this.lblHeight.TabIndex = 24;
      this.lblHeight.Text = "Common height";
      // 
      // teBaseOffsetNum
      // 
      this.teBaseOffsetNum.Location = new System.Drawing.Point(100, 75);
      this.teBaseOffsetNum.Name = "teBaseOffsetNum";
      this.teBaseOffsetNum.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
      this.teBaseOffsetNum.Size = new System.Drawing.Size(35, 20);
      this.teBaseOffsetNum.TabIndex = 28;
      // 
      // lblBaseOffset
      // 
      this.lblBaseOffset.Location = new System.Drawing.Point(6, 78);
      this.lblBaseOffset.Name = "lblBaseOffset";
      this.lblBaseOffset.Size = new System.Drawing.Size(56, 13);
      this.lblBaseOffset.TabIndex = 22;
      this.lblBaseOffset.Text = "Base height";
      // 
      // teSlope
      // 
      this.teSlope.Location = new System.Drawing.Point(100, 51);
      this.teSlope.Name = "teSlope";
      this.teSlope.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
      this.teSlope.Size = new System.Drawing.Size(35, 20);
      this.teSlope.TabIndex = 27;
      // 
      // lblSlope
      // 
      this.lblSlope.Location = new System.Drawing.Point(6, 54);
      this.lblSlope.Name = "lblSlope";
      this.lblSlope.Size = new System.Drawing.Size(26, 13);
      this.lblSlope.TabIndex = 20;
      this.lblSlope.Text = "Slope";
      // 
      // lblDetails3d
      // 
      this.lblDetails3d.Location = new System.Drawing.Point(5, 0);
      this.lblDetails3d.Name = "lblDetails3d";
      this.lblDetails3d.Size = new System.Drawing.Size(46, 13);
      this.lblDetails3d.TabIndex = 15;
      this.lblDetails3d.Text = "3d details";
      // 
      // lblAreaMeasurementType
      // 
      this.lblAreaMeasurementType.Location = new System.Drawing.Point(15, 113);
      this.lblAreaMeasurementType.Name = "lblAreaMeasurementType";
      this.lblAreaMeasurementType.Size = new System.Drawing.Size(86, 13);
      this.lblAreaMeasurementType.TabIndex = 9;
      this.lblAreaMeasurementType.Text = "Area msrmnt type";
      // 
      // lblAreaMeasurement
      // 
      this.lblAreaMeasurement.Location = new System.Drawing.Point(15, 3);
      this.lblAreaMeasurement.Name = "lblAreaMeasurement";
      this.lblAreaMeasurement.Size = new System.Drawing.Size(61, 13);
      this.lblAreaMeasurement.TabIndex = 8;
      this.lblAreaMeasurement.Text = "Area msrmnt";
      // 
      // rgAreaMeasurementType
      // 
      this.rgAreaMeasurementType.Location = new System.Drawing.Point(15, 127);
      this.rgAreaMeasurementType.Name = "rgAreaMeasurementType";
      this.rgAreaMeasurementType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "select points"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "select objects"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "line enclosing points"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(4)), "rectangular region")});
      this.rgAreaMeasurementType.Size = new System.Drawing.Size(204, 116);
      this.rgAreaMeasurementType.TabIndex = 4;
      // 
      // rgAreaDirection
      // 
      this.rgAreaDirection.Location = new System.Drawing.Point(15, 18);
      this.rgAreaDirection.Name = "rgAreaDirection";
      this.rgAreaDirection.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "on the drawing\'s level"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "perpendicularly to drawing"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "by counting objects")});
      this.rgAreaDirection.Size = new System.Drawing.Size(205, 91);
      this.rgAreaDirection.TabIndex = 2;
      // 
      // xtpMsrmntType4
      // 
      this.xtpMsrmntType4.Controls.Add(this.lblVolumeMeasurementType);
      this.xtpMsrmntType4.Controls.Add(this.lblVolumeMeasurement);
      this.xtpMsrmntType4.Controls.Add(this.rgVolumeMeasurementType);
      this.xtpMsrmntType4.Controls.Add(this.rgVolumeDirection);
      this.xtpMsrmntType4.Name = "xtpMsrmntType4";
      this.xtpMsrmntType4.Size = new System.Drawing.Size(376, 263);
      this.xtpMsrmntType4.Text = "MTp4";
      // 
      // lblVolumeMeasurementType
      // 
      this.lblVolumeMeasurementType.Location = new System.Drawing.Point(15, 114);
      this.lblVolumeMeasurementType.Name = "lblVolumeMeasurementType";
      this.lblVolumeMeasurementType.Size = new System.Drawing.Size(97, 13);
      this.lblVolumeMeasurementType.TabIndex = 15;
      this.lblVolumeMeasurementType.Text = "Volume msrmnt type";
      // 
      // lblVolumeMeasurement
      // 
      this.lblVolumeMeasurement.Location = new System.Drawing.Point(15, 3);
      this.lblVolumeMeasurement.Name = "lblVolumeMeasurement";
      this.lblVolumeMeasurement.Size = new System.Drawing.Size(72, 13);
      this.lblVolumeMeasurement.TabIndex = 14;
      this.lblVolumeMeasurement.Text = "Volume msrmnt";
      // 
      // rgVolumeMeasurementType
      // 
      this.rgVolumeMeasurementType.Location = new System.Drawing.Point(15, 128);
      this.rgVolumeMeasurementType.Name = "rgVolumeMeasurementType";
      this.rgVolumeMeasurementType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "select points"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "select objects"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "line enclosing point"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(4)), "rectangular region")});
      this.rgVolumeMeasurementType.Size = new System.Drawing.Size(204, 107);
      this.rgVolumeMeasurementType.TabIndex = 9;
      // 
      // rgVolumeDirection
      // 
      this.rgVolumeDirection.Location = new System.Drawing.Point(15, 18);
      this.rgVolumeDirection.Name = "rgVolumeDirection";
      this.rgVolumeDirection.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(1)), "on the drawing\'s level"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(2)), "linear item"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(((object)(3)), "counting objects")});
      this.rgVolumeDirection.Size = new System.Drawing.Size(205, 90);
      this.rgVolumeDirection.TabIndex = 8;
      // 
      // xtpInstances
      // 
      this.xtpInstances.Name = "xtpInstances";
      this.xtpInstances.Size = new System.Drawing.Size(376, 263);
      this.xtpInstances.Text = "Instances";
      // 
      // gcMeasurementParams
      // 
      this.gcMeasurementParams.Controls.Add(this.xgMeasurementParams);
      this.gcMeasurementParams.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.gcMeasurementParams.Location = new System.Drawing.Point(2, 315);
      this.gcMeasurementParams.Name = "gcMeasurementParams";
      this.gcMeasurementParams.Size = new System.Drawing.Size(382, 112);
      this.gcMeasurementParams.TabIndex = 12;
      this.gcMeasurementParams.Text = "Measurement params";
      // 
      // xgMeasurementParams
      // 
      this.xgMeasurementParams.Dock = System.Windows.Forms.DockStyle.Fill;
      this.xgMeasurementParams.Location = new System.Drawing.Point(2, 23);
      this.xgMeasurementParams.MainView = this.xgvMeasurementParams;
      this.xgMeasurementParams.Name = "xgMeasurementParams";
      this.xgMeasurementParams.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.riMeasureInDrawing});
      this.xgMeasurementParams.Size = new System.Drawing.Size(378, 87);
      this.xgMeasurementParams.TabIndex = 3;
      this.xgMeasurementParams.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.xgvMeasurementParams});
      // 
      // xgvMeasurementParams
      // 
      this.xgvMeasurementParams.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcDescr,
            this.gcCode,
            this.gcValue});
      this.xgvMeasurementParams.GridControl = this.xgMeasurementParams;
      this.xgvMeasurementParams.Name = "xgvMeasurementParams";
      this.xgvMeasurementParams.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
      this.xgvMeasurementParams.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
      this.xgvMeasurementParams.OptionsCustomization.AllowQuickHideColumns = false;
      this.xgvMeasurementParams.OptionsView.ShowGroupPanel = false;
      // 
      // gcDescr
      // 
      this.gcDescr.Caption = "Descr";
      this.gcDescr.FieldName = "Descr";
      this.gcDescr.Name = "gcDescr";
      this.gcDescr.OptionsColumn.AllowEdit = false;
      this.gcDescr.OptionsColumn.AllowFocus = false;
      this.gcDescr.Visible = true;
      this.gcDescr.VisibleIndex = 1;
      this.gcDescr.Width = 225;
      // 
      // gcCode
      // 
      this.gcCode.Caption = "Code";
      this.gcCode.FieldName = "Code";
      this.gcCode.Name = "gcCode";
      this.gcCode.OptionsColumn.AllowEdit = false;
      this.gcCode.OptionsColumn.AllowFocus = false;
      this.gcCode.Visible = true;
      this.gcCode.VisibleIndex = 0;
      this.gcCode.Width = 52;
      // 
      // gcValue
      // 
      this.gcValue.Caption = "Value";
      this.gcValue.FieldName = "Value";
      this.gcValue.Name = "gcValue";
      this.gcValue.Visible = true;
      this.gcValue.VisibleIndex = 2;
      this.gcValue.Width = 70;
      // 
      // riMeasureInDrawing
      // 
      this.riMeasureInDrawing.AutoHeight = false;
      this.riMeasureInDrawing.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "Specify length on the drawing", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
      this.riMeasureInDrawing.Name = "riMeasureInDrawing";
      // 
      // icBlocks
      // 
      this.icBlocks.ImageSize = new System.Drawing.Size(32, 32);
      this.icBlocks.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resourceManager.GetObject("icBlocks.ImageStream")));
      // 
      // Msrmnt2dFrm
      // 
      this.AcceptButton = this.sbOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.sbCancel;
      this.ClientSize = new System.Drawing.Size(386, 661);
      this.Controls.Add(this.pcMeasurementInstance);
      this.Controls.Add(this.pcMeasurementData);
      this.Controls.Add(this.pcButtons);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Msrmnt2dFrm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Measuremnt";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MeasurementFrm_FormClosing);
      ((System.ComponentModel.ISupportInitialize)(this.pcButtons)).EndInit();
      this.pcButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pcMeasurementData)).EndInit();
      this.pcMeasurementData.ResumeLayout(false);
      this.pcMeasurementData.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teLabel.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.peLineType.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ppceLineType.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ppceNotes.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAnalysisInTriangles.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.beWP.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.meComments.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teUnit.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teCoefNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.luMeasurementCateg.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ceColor.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teDescr.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pcMeasurementInstance)).EndInit();
      this.pcMeasurementInstance.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gcMeasurementDetails)).EndInit();
      this.gcMeasurementDetails.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.xtcMeasurementType)).EndInit();
      this.xtcMeasurementType.ResumeLayout(false);
      this.xtpMsrmntType1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pnlCount)).EndInit();
      this.pnlCount.ResumeLayout(false);
      this.pnlCount.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teMarkBlockSizeNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbImageName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teBlockValNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgCount.Properties)).EndInit();
      this.xtpMsrmntType2.ResumeLayout(false);
      this.xtpMsrmntType2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbManualLength.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbExtraLength.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgLinear.Properties)).EndInit();
      this.xtpMsrmntType3.ResumeLayout(false);
      this.xtpMsrmntType3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pnlDetails3d)).EndInit();
      this.pnlDetails3d.ResumeLayout(false);
      this.pnlDetails3d.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
      this.panelControl1.ResumeLayout(false);
      this.panelControl1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.teWidthNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teHeightNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teBaseOffsetNum.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.teSlope.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgAreaMeasurementType.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgAreaDirection.Properties)).EndInit();
      this.xtpMsrmntType4.ResumeLayout(false);
      this.xtpMsrmntType4.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.rgVolumeMeasurementType.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rgVolumeDirection.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gcMeasurementParams)).EndInit();
      this.gcMeasurementParams.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.xgMeasurementParams)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.xgvMeasurementParams)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.riMeasureInDrawing)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.icBlocks)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
