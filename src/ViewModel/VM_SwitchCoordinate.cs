/*
 * Converts the model-space entities of the active drawing from its geolocated coordinate system
 * into a chosen output coordinate system and saves the result as a separate DWG file. The
 * constructor fills in the input system from any geolocation already in the drawing.
 * SelectCS_Execute can instead write a new geolocation into the drawing, or it records the output
 * system. StartConvert_Execute checks the path and both systems, builds a transformer from EPSG
 * 4326 to the output system, and starts a BackgroundWorker. On that worker, ConvertDwg saves a
 * copy of the drawing, reads the copy back, and sends each entity through TransformEntity, which
 * moves points directly, resamples curves into polylines, or fits text and blocks by their
 * extents. Per-type counts in ConvertLogs become the log text when the run completes, and the
 * geoLocationData and geoTransformer fields must both be set before the worker runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using BelbeRio.Model;
using BelbeRio.Properties;
using BelbeRio.Utility;
using BelbeRio.View.Windows;
using ZwGeoManaged;
using System.IO;
using System.Text.RegularExpressions;

namespace BelbeRio.ViewModel
{
    /// <summary>
    /// Used as the DataContext of its own window, which the constructor creates. Each bound
    /// property raises a change notification under its own name so the window's bindings refresh.
    /// </summary>
    public class VM_SwitchCoordinate : BaseViewModel
    {
        /// <summary>
        /// ConvertDwg returns one of these values as the worker's result, and
        /// worker_WorkerCompleted casts it back to choose the message it shows.
        /// </summary>
        private enum SwitchStatus : int
        {
            kSuccess = 0,         // 转换成功
            kPartialSuccess = 1,  // 部分成功
            kFail = 2,            // 转换失败
            kNoEntity = 3,        // 没有图元实体
            kCanceled = 4,             // 转换取消
        };

        /// <summary>
        /// Coordinate system id of the drawing's input system. It comes from the existing
        /// geolocation in the constructor or from SelectCS_Execute, and StartConvert_Execute
        /// refuses to run while it is empty.
        /// </summary>
        private string InputCrsDef;
        /// <summary>
        /// Target coordinate system id. It is the destination of geoTransformer and is written into
        /// the geolocation of the converted copy.
        /// </summary>
        private string OutputCrsDef;
        /// <summary>
        /// Geolocation of the active drawing, which TransformPoint uses to turn drawing points into
        /// longitude, latitude and altitude. While it is null, every TransformPoint call returns
        /// false.
        /// </summary>
        private GeoLocationData geoLocationData;

        #region UI

        private bool _showLog;
        /// <summary>
        /// Toggled by ViewLog_Execute to show or hide the log panel.
        /// </summary>
        public Boolean ShowLog { get { return _showLog; } set { _showLog = value; RaisePropertyChanged("ShowLog"); } }

        private bool _selectInputCrsEnable;
        /// <summary>
        /// Starts true and is cleared when the drawing already carries a geolocation with a
        /// recognised system, or whenever the convert button is disabled.
        /// </summary>
        public Boolean SelectInputCrsEnable { get { return _selectInputCrsEnable; } set { _selectInputCrsEnable = value; RaisePropertyChanged("SelectInputCrsEnable"); } }

        private bool _convertingBtnEnable = true;
        /// <summary>
        /// Disabling also disables input selection, but enabling leaves SelectInputCrsEnable as it
        /// is, so input selection stays off after a run has finished.
        /// </summary>
        public Boolean ConvertingBtnEnable { get { return _convertingBtnEnable; } set { _convertingBtnEnable = value; if (!value) SelectInputCrsEnable = value; RaisePropertyChanged("ConvertingBtnEnable"); } }

        private string _outputPath;
        /// <summary>
        /// StartConvert_Execute may rewrite this value, for example by appending ".dwg".
        /// </summary>
        public string OutputPath { get { return _outputPath; } set { _outputPath = value; RaisePropertyChanged("OutputPath"); } }

        private int _transformProcess;
        /// <summary>
        /// Progress percentage from 0 to 100, fed by worker_ProgressChanged.
        /// </summary>
        public int TransformProcess { get { return _transformProcess; } set { _transformProcess = value; RaisePropertyChanged("TransformProcess"); } }

        private string _inputCSName;
        public string InputCSName { get { return _inputCSName; } set { _inputCSName = value; RaisePropertyChanged("InputCSName"); } }

        private string _outputCSName;
        public string OutputCSName { get { return _outputCSName; } set { _outputCSName = value; RaisePropertyChanged("OutputCSName"); } }

        private string _convertLog;
        /// <summary>
        /// Cleared at the start of each ConvertDwg run and filled by worker_WorkerCompleted.
        /// </summary>
        public string ConvertLog { get { return _convertLog; } set { _convertLog = value; RaisePropertyChanged("ConvertLog"); } }
        #endregion

        /// <summary>
        /// Output path the user has already accepted, either through the save dialog or by
        /// answering the overwrite question. StartConvert_Execute compares it case-insensitively so
        /// that it does not ask again for the same file.
        /// </summary>
        private string CurrentOutPath = "";

        #region Command
        /// <summary>
        /// Each read of this property builds a new command bound to Closing_Execute, and the other
        /// command properties follow the same pattern.
        /// </summary>
        public BaseCommand ClosingCommand
        {
            get
            {
                return new BaseCommand(Closing_Execute);
            }
        }
        /// <summary>
        /// Only requests cancellation and does not wait. ConvertDwg checks the pending flag after
        /// each entity and returns kCanceled.
        /// </summary>
        public void Closing_Execute(Object sender)
        {
            if (worker.IsBusy && worker.WorkerSupportsCancellation)
            {
                worker.CancelAsync();
            }
        }
        public BaseCommand CommandCancel
        {
            get
            {
                return new BaseCommand(CommandCancel_Execute);
            }
        }

        /// <summary>
        /// Closes the window without cancelling the worker itself.
        /// </summary>
        public void CommandCancel_Execute(Object sender)
        {
            this.Close();
        }

        public BaseCommand SelectPathCommand
        {
            get
            {
                return new BaseCommand(SelectPath_Execute);
            }
        }
        /// <summary>
        /// Sets both properties, so a file picked through the dialog is not questioned again in
        /// StartConvert_Execute.
        /// </summary>
        public void SelectPath_Execute(Object sender)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_FILE_FILTER;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CurrentOutPath = OutputPath = sfd.FileName;
            }
        }

        public BaseCommand SelectCSCommand
        {
            get
            {
                return new BaseCommand(SelectCS_Execute);
            }
        }
        /// <summary>
        /// The sender is the command parameter, and the string "input" selects the input system
        /// while any other string selects the output system. Nothing changes unless the coordinate
        /// system dialog returns true.
        /// </summary>
        public void SelectCS_Execute(Object sender)
        {
            string val = sender as string;
            var vmSetCoordinate = new VM_SetCoordinate(true);
            if (vmSetCoordinate.ShowModalWindow().Value)
            {
                if (val.Equals("input"))
                {
                    //选择
                    InputCrsDef = vmSetCoordinate.CurrentCSInfo.Id;
                    InputCSName = vmSetCoordinate.CurrentCSInfo.Name;
                    // Geolocation is written into the active drawing itself, not into the copy
                    // made later.
                    Database geoDb = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    geoLocationData = new GeoLocationData();
                    using (var tran = geoDb.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)tran.GetObject(geoDb.BlockTableId, OpenMode.ForRead);
                        // Model space is opened for write because the new geolocation object is
                        // attached to it through BlockId.
                        BlockTableRecord btr = (BlockTableRecord)tran.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        UpdateCrs = true;
                        geoLocationData.CoordinateSystem = InputCrsDef;
                        geoLocationData.BlockId = btr.Id;
                        // The transformation matrix is updated from the new coordinate system
                        // before the object is posted to the database.
                        geoLocationData.UpdateTransformationMatrix();
                        geoLocationData.postToDb();
                        // Registering the new object with the transaction makes the commit keep
                        // it.
                        tran.AddNewlyCreatedDBObject(geoLocationData, true);
                        tran.Commit();
                        // Runs after the commit so the refresh sees the stored coordinate system.
                        ZwGeoCRSManaged.UpdateCRSandMap(true);
                    }
                }
                else
                {
                    // The output choice only stores the id and the name; nothing is written to the
                    // active drawing.
                    OutputCrsDef = vmSetCoordinate.CurrentCSInfo.Id;
                    OutputCSName = vmSetCoordinate.CurrentCSInfo.Name;
                }
            }
        }

        public BaseCommand CommandHelp
        {
            get
            {
                return new BaseCommand(Help_Execute);
            }
        }
        /// <summary>
        /// Opens the help topic registered under this key.
        /// </summary>
        public void Help_Execute(Object sender)
        {
            //跳转帮助文档表
            ZwSoft.ZwCAD.ApplicationServices.Application.InvokeHelp(null, "SWITCHCOORDINATE_dia");
        }

        public BaseCommand CommandViewLog
        {
            get
            {
                return new BaseCommand(ViewLog_Execute);
            }
        }
        public void ViewLog_Execute(Object sender)
        {
            ShowLog = !ShowLog;
        }

        public BaseCommand CommandStartConvert
        {
            get
            {
                return new BaseCommand(StartConvert_Execute);
            }
        }
        /// <summary>
        /// Checks run in a fixed order: path present, path valid, file not locked, overwrite
        /// confirmed, input system set, output system set, transformer built. The first failure
        /// shows its message and returns before the worker starts.
        /// </summary>
        public void StartConvert_Execute(Object sender)
        {
            if (string.IsNullOrEmpty(OutputPath))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_PATH_NULL);
                return;
            }
            string path = OutputPath;
            //判断文件路径是否有效
            if (!IsValidFolderPath(ref  path))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_PATH_INVALID);
                return;
            }

            // Checks the normalised path, since that is the file ConvertDwg will write.
            if (IsFileInUse(path))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_PATH_INUSE);
                return;
            }
            // Writes the normalised path back so the bound field shows the actual target.
            OutputPath = path;
            //确认文件是否已存在
            if (File.Exists(OutputPath) && !OutputPath.Equals(CurrentOutPath, StringComparison.OrdinalIgnoreCase))
            {
                if (!WindowManager.QuestionMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_PATH_EXIST))
                {
                    return;
                }
                CurrentOutPath = OutputPath;
            }
            if (string.IsNullOrEmpty(InputCSName) || string.IsNullOrEmpty(InputCrsDef))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_DLG_INPUT_CS_NULL);
                return;
            }
            if (string.IsNullOrEmpty(OutputCSName) || string.IsNullOrEmpty(OutputCrsDef))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_DLG_OUTPUT_CS_NULL);
                return;
            }
            // The source is always EPSG 4326, because TransformPoint first turns drawing points
            // into longitude and latitude through the drawing's geolocation. The input system only
            // drives that geolocation.
            geoTransformer = GeoCoordinateSystemTransformer.Create("4326", OutputCrsDef);
            // A null transformer means the output definition could not be paired with EPSG 4326.
            if (geoTransformer == null)
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_PARAMETERS_ERROR);
                return;
            }
            // Disabled before the worker starts, which also locks input selection for the run.
            // worker_WorkerCompleted enables it again.
            ConvertingBtnEnable = false;
            startWorker();
        }
        #endregion

        #region Worker
        /// <summary>
        /// Keyed by the exact runtime type name from GetType().Name, so a derived type with another
        /// name does not match. The values are the display names counted in ConvertLogs.
        /// </summary>
        private Dictionary<string, string> SwitchableEntity = new Dictionary<string, string>
            {
                {"DBPoint",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POINT},
                {"Line",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_LINE},
                {"Polyline",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POLYLINE},
                {"Polyline2d",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POLYLINE2D},
                {"Polyline3d",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POLYLINE3D},
                {"Arc",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_ARC},
                {"Ellipse",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_ELLIPSE},
                {"Circle",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_CIRCLE},
                {"Spline",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SPLINE},
                {"DBText",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_TEXT},
                {"MText",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_MTEXT},
                {"AttributeDefinition",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_ATTRTRIBUTEDEFINITION},
            };
        /// <summary>
        /// Consulted only with the name from getEntityName, for types not found in
        /// SwitchableEntity. A match counts the entity as failed under this label, and it is erased
        /// from the copy unless its layer is locked or frozen.
        /// </summary>
        private Dictionary<string, string> SwitchUnableEntity = new Dictionary<string, string>
            {
                {"BlockBegin",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_BLOCKBEGIN},
                {"BlockEnd",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_BLOCKEND},
                {"Dimension",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_DIMENSION},
                {"Body",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_BODY},
                {"FeatureControlFrame",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_FEATURECONTROLFRAME}, //特征控制框对象
                {"ProxyEntity",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_PROXYENTITY},    //代理图元
                {"Section",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SECTION},    //剖切线对象

                {"SequenceEnd",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SEQUENCEEND},    //序列终点对象
                {"Surface",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SURFACE},    // NURBS 曲面图元对象
                {"UnderlayReference",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_UNDERLAYREFERENCE},    //底层参照对象
                {"Vertex",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_VERTEX},    //顶点图元对象
                {"Viewport",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_VIEWPORT},    //视区对象

                {"Table",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_TABLE},
                {"Mline",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_MLINE},
                {"Solid",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SOLID},
                {"Trace",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_TRACE},
                {"Leader",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_LEADER},
                {"Ray",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_RAY},
                {"Xline",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_XLINE},
                {"AttributeReference",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_ATTRTRIBUTEREFERENCE},
                {"BlockReference",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_BLOCKREFERENCE},
                {"Curve",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_Curve},
                {"Face",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_FACE},
                {"Hatch",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_HATCH},
                {"Image",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_IMAGE},
                {"MLeader",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_MLEADER},
                {"Shape",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SHAPE},
                {"PolyFaceMesh",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POLYFACEMESH},
                {"PolygonMesh",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_POLYGONMESH},
                {"Solid3d",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_SOLID3D},
                {"Ole2Frame",BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_OLE2FRAME},
            };
        /// <summary>
        /// Names listed here would be moved through TransformEntityByExtent after a CheckEnt lock
        /// test.
        /// </summary>
        private Dictionary<string, string> SwitchExtEntity = new Dictionary<string, string>
        {

        };
        /// <summary>
        /// A single worker is reused across runs, and its handlers are attached once in the
        /// constructor.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Set to true when SelectCS_Execute writes a new input system into the drawing.
        /// </summary>
        public bool UpdateCrs = false;
        /// <summary>
        /// If the active drawing already has a geolocation whose system GeoCoordinateSystem.Create
        /// accepts, that system becomes the input and its selection is locked. Otherwise the input
        /// stays empty and selectable.
        /// </summary>
        public VM_SwitchCoordinate()
        {
            UI = new SwitchCoordinateSystemWindow();
            ((SwitchCoordinateSystemWindow)UI).DataContext = this;

            SelectInputCrsEnable = true;

            Database geoDb = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (var tran = geoDb.TransactionManager.StartTransaction())
            {
                var geoLocationDataId = GeoLocationData.GetGeoLocationObjId(geoDb);
                if (!geoLocationDataId.IsNull)
                {
                    geoLocationData = (GeoLocationData)tran.GetObject(geoLocationDataId, OpenMode.ForRead);
                    string def = geoLocationData.CoordinateSystem;
                    // A null result means the stored definition is not recognised, and the input
                    // fields are then left unset.
                    GeoCoordinateSystem gcs = GeoCoordinateSystem.Create(def);
                    if (gcs != null)
                    {
                        InputCrsDef = def;
                        InputCSName = gcs.Name;
                        SelectInputCrsEnable = false;
                    }
                }
            }

            // Handlers and flags are wired before any call to RunWorkerAsync. Progress reporting
            // and cancellation must both be enabled for ReportProgress and CancelAsync in this
            // class to work.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_WorkerCompleted);
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
        }
        /// <summary>
        /// StartConvert_Execute disables the convert button before calling this, so normally the
        /// worker is idle when it starts.
        /// </summary>
        public void startWorker()
        {
            if (worker.IsBusy && worker.WorkerSupportsCancellation)
            {
                // Cancel the asynchronous operation.
                worker.CancelAsync();
            }
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// Passes the worker itself as sender so ConvertDwg can report progress and poll for
        /// cancellation. The returned status becomes e.Result.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = ConvertDwg(sender);
        }
        /// <summary>
        /// The worker is started from the UI, so this handler runs there and can update the bound
        /// percentage.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            TransformProcess = e.ProgressPercentage;
        }
        /// <summary>
        /// The log is built on the UI thread from the per-type counts gathered during the run, and
        /// the button is enabled again whatever the result. A conversion that threw shows its error.
        /// </summary>
        private void worker_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            foreach (var item in ConvertLogs)
            {
                // The format receives, in order, total, display name, locked, succeeded and failed
                // counts for each entity type.
                ConvertLog += string.Format(BelbeRioRes.IDS_GEO_SWITCH_CS_LOG_FORMAT, item.Value.TotalCount, item.Value.Name, item.Value.LockCount, item.Value.SuccessCount, item.Value.FailureCount);
            }
            ConvertingBtnEnable = true;
            // When DoWork threw, reading e.Result would throw as well, so the handler returns
            // before the switch.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }
            // A cancelled run still has a readable result, because ConvertDwg returns kCanceled
            // instead of marking the event as cancelled.
            switch ((SwitchStatus)e.Result)
            {
                case SwitchStatus.kSuccess:
                    WindowManager.OkMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_SUCCESS);
                    break;
                case SwitchStatus.kPartialSuccess:
                    WindowManager.OkMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_PARTIAL_SUCCESS);
                    break;
                case SwitchStatus.kFail:
                    WindowManager.OkMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_FAIL);
                    break;
                case SwitchStatus.kNoEntity:
                    WindowManager.OkMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_NO_ENTITY);
                    break;
                case SwitchStatus.kCanceled:
                    WindowManager.OkMessageWindow(BelbeRioRes.IDS_GEO_SWITCH_CS_CANCEL);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Built in StartConvert_Execute from EPSG 4326 to OutputCrsDef. While it is null,
        /// TransformPoint returns false.
        /// </summary>
        private GeoCoordinateSystemTransformer geoTransformer = null;
        /// <summary>
        /// Per-type counts keyed by type name, "ProxyEntity" or "Other". They are cleared at the
        /// start of ConvertDwg and read in worker_WorkerCompleted.
        /// </summary>
        private Dictionary<string, ConvertLogModel> ConvertLogs = new Dictionary<string, ConvertLogModel>();
        /// <summary>
        /// Returns the ratio of the plan diagonal of the drawing extents after transformation to
        /// the same diagonal before it. Example: extents (0,0) to (1000,500) give 1118; if they map
        /// to (0,0) to (2000,1000), which gives 2236, the result is 2. When TransformPoint fails,
        /// both corners stay unchanged and the ratio is 1. Zero-size extents divide 0 by 0, which
        /// yields NaN.
        /// </summary>
        private double GetTransformScale(Database db)
        {
            double result = 1.0;
            try
            {
                Point3d ptMax = db.Extmax;
                Point3d ptMin = db.Extmin;
                Vector3d vec0 = ptMax - ptMin;
                // Subtracting the vector (0,0,Z) drops the height difference, so only the XY
                // diagonal counts.
                vec0 = vec0 - (new Point3d(0, 0, vec0.Z) - Point3d.Origin);
                TransformPoint(geoLocationData, ref ptMax);
                TransformPoint(geoLocationData, ref ptMin);
                Vector3d vec1 = ptMax - ptMin;
                vec1 = vec1 - (new Point3d(0, 0, vec1.Z) - Point3d.Origin);
                result = vec1.Length / vec0.Length;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Saves the active drawing to OutputPath, reads that file into a separate database, and
        /// transforms its model-space entities in one transaction. It then tags the copy with the
        /// output system and saves it over the same path. The status is derived from the entity
        /// count and the number of successes.
        /// </summary>
        private SwitchStatus ConvertDwg(object sender)
        {
            int totalCount = 0;
            int successCount = 0;
            int index = 0;
            // Only SaveAs touches this database, and it runs inside the dispatcher call below.
            Database db = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // The copy has to exist on disk before it is read back. The active drawing belongs to
            // the UI thread, so it is locked and saved there; this thread works on the copy only.
            UI.Dispatcher.Invoke(new Action(() =>
            {
                using (ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // AC1027 is the DWG format version written here, and the final save of the
                    // copy uses the same version.
                    db.SaveAs(OutputPath, DwgVersion.AC1027);
                }
            }));
            {
                //读取新建的图纸
                using (var nDb = new Database(true, true))//打开另存为后的新Database
                {
                    // If the save did not produce the file, nothing is read and the later steps
                    // run against the freshly built database instead of the copy.
                    if (File.Exists(OutputPath))
                    {
                        nDb.ReadDwgFile(OutputPath, FileOpenMode.OpenTryForReadShare, false, null);
                        // Loads everything and releases the input file, so the final SaveAs can
                        // write to the same path.
                        nDb.CloseInput(true);
                    }
                    ConvertLogs.Clear();
                    ConvertLog = string.Empty;
                    using (var trans = nDb.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(nDb.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        //整体比例
                        var scale = GetTransformScale(nDb);
                        //开始处理点
                        ObjectIdCollection entIdc = new ObjectIdCollection();
                        foreach (ObjectId entId in btr)
                        {
                            entIdc.Add(entId);
                        }
                        totalCount = entIdc.Count;
                        foreach (ObjectId entId in entIdc)
                        {
                            try
                            {
                                // Opened for read here, and TransformEntity upgrades the entity
                                // itself before changing it.
                                using (Entity ent = (Entity)trans.GetObject(entId, OpenMode.ForRead))
                                {
                                    if (TransformEntity(trans, ent, btr, scale))
                                    {
                                        successCount += 1;
                                    }
                                    BackgroundWorker wk = sender as BackgroundWorker;
                                    // Returning here leaves the transaction uncommitted. Its
                                    // disposal discards the changes, and the file on disk stays
                                    // the unconverted copy saved above.
                                    if (wk.CancellationPending)
                                    {
                                        return SwitchStatus.kCanceled;
                                    }
                                    // Example: the third of 8 entities reports 300 / 8 = 37 by
                                    // integer division.
                                    wk.ReportProgress((++index) * 100 / totalCount);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one entity is shown and the loop moves on. That
                                // entity does not count as a success, so the run ends partial or
                                // failed.
                                MessageBox.Show(e.Message);
                            }
                        }
                        // Inside this block the name refers to the new object, not the field. It
                        // records the output system on the copy's model space.
                        using (var geoLocationData = new GeoLocationData())
                        {
                            geoLocationData.CoordinateSystem = OutputCrsDef;
                            geoLocationData.BlockId = btr.Id;
                            geoLocationData.postToDb();
                            trans.AddNewlyCreatedDBObject(geoLocationData, true);
                        }
                        trans.Commit();
                    }
                    // The thumbnail is stored in the copy, which is then written over the file
                    // that was read.
                    ZwSoft.ZwCAD.Internal.Utils.SaveThumbnailEx(nDb, true, false);
                    nDb.SaveAs(OutputPath, DwgVersion.AC1027);
                }
                // Example: 10 entities with 10 successes give kSuccess, 4 successes give
                // kPartialSuccess, 0 give kFail, and an empty model space gives kNoEntity.
                if (totalCount == 0) return SwitchStatus.kNoEntity;
                else if (successCount == totalCount) return SwitchStatus.kSuccess;
                else if (successCount > 0 && successCount < totalCount) return SwitchStatus.kPartialSuccess;
                else return SwitchStatus.kFail;
            }
        }

        /// <summary>
        /// Two steps: the geolocation maps the drawing point to longitude, latitude and altitude,
        /// then the transformer maps that from EPSG 4326 into the output system. If either object
        /// is missing, the point is left untouched and false is returned. Only CAD runtime
        /// exceptions are turned into false, and callers write the point back only on true.
        /// </summary>
        public bool TransformPoint(GeoLocationData geoLocationData, ref Point3d pt)
        {
            if (geoLocationData == null || geoTransformer == null)
                return false;
            try
            {
                pt = geoLocationData.TransformToLonLatAlt(pt);
                pt = geoTransformer.transformPoint(pt);
                return true;
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Returns true when the entity's layer is locked or frozen. The layer is opened through
        /// ObjectId.GetObject, which relies on a transaction being open at the time of the call.
        /// </summary>
        public bool Islocked(Entity ent)
        {
            ObjectId id = ent.LayerId;
            LayerTableRecord pLayer = (LayerTableRecord)id.GetObject(OpenMode.ForRead);
            if (pLayer != null)
                return pLayer.IsLocked || pLayer.IsFrozen;
            return false;
        }
        /// <summary>
        /// Gets or creates the log entry for the key and counts the entity in its total. The name
        /// is used only when the entry is first created. A locked or frozen layer also raises
        /// LockCount and returns false.
        /// </summary>
        public bool CheckEnt(Entity ent, string keyWord, string name, out ConvertLogModel log)
        {
            if (ConvertLogs.ContainsKey(keyWord))
            {
                log = ConvertLogs[keyWord];
            }
            else
            {
                log = new ConvertLogModel();
                log.Name = name;
                ConvertLogs.Add(keyWord, log);
            }
            log.TotalCount++;
            if (Islocked(ent))
            {
                log.LockCount++;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces a curve with a polyline through transformed sample points, because a curve's
        /// shape does not survive a point-wise coordinate change. The sample count is 100 per full
        /// turn of the parameter span, clamped to between 3 and 200. Example: a full circle with
        /// span 2π gives 100 points, and a quarter arc with span π/2 gives 25.
        /// </summary>
        public bool TransformAsPolyline(Transaction trans, GeoLocationData geoLocationData, Curve curve, BlockTableRecord btr)
        {
            Double startParam = curve.StartParam;
            Double endParam = curve.EndParam;
            Curve3d geCurve = curve.GetGeCurve();
            if (geCurve == null) return false;
            double angle = endParam - startParam;//弧度
            // A negative span is wrapped by one full turn.
            if (angle < 0) angle += 2 * Math.PI;
            // For a spline the parameters are not angles. A span of 0 to 1 gives 100 / 2π ≈ 15.9,
            // which truncates to 15, so the minimum of 3 matters there.
            int sampleCount = Math.Min(200, (int)(100 * angle / Math.PI / 2));//如果是圆的话 简单给个200个点
            sampleCount = Math.Max(sampleCount, 3);//最小不能低于3个点

            PointOnCurve3d[] pts = geCurve.GetSamplePoints(sampleCount);
            if (pts.Length < 2) return false;
            double width = 0;
            // Circles and arcs carry their extrusion thickness over; other curves get 0.
            if (curve is Circle circle)
            {
                width = circle.Thickness;
            }
            else if (curve is Arc arc)
            {
                width = arc.Thickness;
            }
            using (Polyline pline = new Polyline())
            {
                // Display properties are copied so the replacement looks like the original curve.
                pline.Color = curve.Color;
                pline.LayerId = curve.LayerId;
                pline.Linetype = curve.Linetype;
                pline.LinetypeScale = curve.LinetypeScale;
                pline.LineWeight = curve.LineWeight;
                pline.Transparency = curve.Transparency;
                pline.Thickness = width;

                // On the first point that fails, the method returns before appending. The new
                // polyline is disposed and the original curve remains for TransformEntity to
                // handle as a failure.
                for (int i = 0; i < pts.Length; i++)
                {
                    Point3d pt = pts[i].Point;
                    if (TransformPoint(geoLocationData, ref pt))
                    {
                        // Converting against a default Plane keeps X and Y and drops Z. A bulge of
                        // 0 makes each segment straight.
                        pline.AddVertexAt(i, pt.Convert2d(new Plane()), 0, 0, 0);
                    }
                    else
                        return false;
                }
                if (curve.Closed)
                {
                    pline.Closed = true;
                }
                btr.AppendEntity(pline);
                trans.AddNewlyCreatedDBObject(pline, true);
                // The original was upgraded to write in TransformEntity before this call, so it
                // can be erased here.
                curve.Erase();
                return true;
            }
        }
        /// <summary>
        /// Maps an entity to a label by testing base types in order, and the first match wins. A
        /// Polyline reaching this method is reported as "Curve", and a type matching none of the
        /// tests yields an empty string, which falls into the "Other" bucket.
        /// </summary>
        string getEntityName(Entity ent)
        {
            string name = "";
            if (ent is Table)
            {
                name = "Table";
            }
            else if (ent is BlockReference)
            {
                name = "BlockReference";
            }
            else if (ent is Face)
            {
                name = "Face";
            }
            else if (ent is Hatch)
            {
                name = "Hatch";
            }
            else if (ent is Ole2Frame)
            {
                name = "Ole2Frame";
            }
            else if (ent is Image)
            {
                name = "Image";
            }
            else if (ent is MLeader)
            {
                name = "MLeader";
            }
            else if (ent is Shape)
            {
                name = "Shape";
            }
            else if (ent is PolyFaceMesh)
            {
                name = "PolyFaceMesh";
            }
            else if (ent is PolygonMesh)
            {
                name = "PolygonMesh";
            }
            else if (ent is Region)
            {
                name = "Region";
            }
            else if (ent is Solid3d)
            {
                name = "Solid3d";
            }
            else if (ent is Curve)
            {
                name = "Curve";
            }
            else if (ent is BlockBegin)
            {
                name = "BlockBegin";
            }
            else if (ent is BlockEnd)
            {
                name = "BlockEnd";
            }
            else if (ent is Body)
            {
                name = "Body";
            }
            else if (ent is FeatureControlFrame)
            {
                name = "FeatureControlFrame";
            }
            else if (ent is ProxyEntity)
            {
                name = "ProxyEntity";
            }
            else if (ent is Section)
            {
                name = "Section";
            }
            else if (ent is Dimension)
            {
                name = "Dimension";
            }
            else if (ent is SequenceEnd)
            {
                name = "SequenceEnd";
            }
            else if (ent is Surface)
            {
                name = "Surface";
            }
            else if (ent is UnderlayReference)
            {
                name = "UnderlayReference";
            }
            else if (ent is Vertex)
            {
                name = "Vertex";
            }
            else if (ent is Viewport)
            {
                name = "Viewport";
            }
            return name;
        }
        /// <summary>
        /// Routes the entity by type, counts it in ConvertLogs and returns whether it was
        /// converted. On failure the entity is erased from the copy unless its layer is locked or
        /// frozen, so failed entities do not keep their old coordinates in the output. An exception
        /// returns false without updating the counts.
        /// </summary>
        public bool TransformEntity(Transaction trans, Entity ent, BlockTableRecord btr, double scale)
        {
            bool result = true;
            try
            {
                // Placeholder entry; each branch replaces it with the entry that is actually
                // counted.
                ConvertLogModel log = new ConvertLogModel();
                Type type = ent.GetType();
                // Entities already erased, such as those removed earlier in this run, are skipped
                // without being counted.
                if (ent.IsErased)
                {
                    return false;
                }
                // Proxy entities are counted as failed and returned before the erase step, so they
                // stay in the copy unconverted.
                if (ent is ProxyEntity)
                {
                    if (ConvertLogs.ContainsKey("ProxyEntity"))
                    {
                        log = ConvertLogs["ProxyEntity"];
                    }
                    else
                    {
                        log = new ConvertLogModel();
                        log.Name = BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_PROXYENTITY;
                        ConvertLogs.Add("ProxyEntity", log);
                    }
                    log.TotalCount++;
                    log.FailureCount++;
                    return false;
                }
                // Exact type-name match; other types go to the getEntityName lookup below.
                if (SwitchableEntity.ContainsKey(type.Name))
                {
                    // A locked or frozen entity is counted under both LockCount and FailureCount,
                    // and is neither changed nor erased.
                    if (CheckEnt(ent, type.Name, SwitchableEntity[type.Name], out log))
                    {
                        // Upgraded to write before any setter runs, and downgraded again after the
                        // type branches.
                        ent.UpgradeOpen();
                        if (ent is DBPoint point)
                        {
                            Point3d val = point.Position;
                            if (TransformPoint(geoLocationData, ref val))
                            {
                                point.Position = val;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (ent is Line line)
                        {
                            Point3d startpt = line.StartPoint;
                            Point3d endpt = line.EndPoint;
                            if (TransformPoint(geoLocationData, ref startpt) && TransformPoint(geoLocationData, ref endpt))
                            {
                                line.StartPoint = startpt;
                                line.EndPoint = endpt;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (ent is Polyline pl)
                        {
                            // Width follows the overall scale, and results below 0.001 become 0.
                            // Example: width 0.5 with scale 0.0001 gives 0.00005, which becomes 0.
                            double val = pl.ConstantWidth * scale;
                            if (val < 0.001)
                            {
                                pl.ConstantWidth = 0;
                            }
                            else
                            {
                                pl.ConstantWidth = val;
                            }
                            //平面多线段顶点是以2D点的形式保存的，每个2D点包含Z坐标（可能为0）及起始线宽、终止线宽。
                            for (int i = 0; i < pl.NumberOfVertices; i++)
                            {
                                // Vertices are read as 3D points but written back as 2D, so the
                                // polyline's elevation is not changed.
                                Point3d point3d = pl.GetPoint3dAt(i);
                                if (TransformPoint(geoLocationData, ref point3d))
                                {
                                    pl.SetPointAt(i, point3d.Convert2d(new Plane()));
                                }
                                else
                                {
                                    result = false;
                                    // Stopping on the first failure leaves earlier vertices moved,
                                    // but the entity is then erased as failed.
                                    break;
                                }
                            }
                        }
                        else if (ent is Polyline2d pl2d)
                        {
                            // The vertices of a 2D polyline are separate objects, so they are
                            // enumerated by id and each one is opened for write.
                            System.Collections.IEnumerator ver2d = pl2d.GetEnumerator();
                            double val = pl2d.ConstantWidth * scale;
                            if (val < 0.001)
                            {
                                pl2d.ConstantWidth = 0;
                            }
                            else
                            {
                                pl2d.ConstantWidth = val;
                            }
                            while (ver2d.MoveNext())
                            {
                                ObjectId curId = (ObjectId)ver2d.Current;

                                var vertex2d = (Vertex2d)trans.GetObject(curId, OpenMode.ForWrite);

                                Point3d pos = vertex2d.Position;
                                if (TransformPoint(geoLocationData, ref pos))
                                {
                                    vertex2d.Position = pos;
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        else if (ent is Polyline3d pl3d)
                        {
                            // The vertices of a 3D polyline are transformed in full 3D, and no
                            // width is scaled.
                            System.Collections.IEnumerator ver2d = pl3d.GetEnumerator();
                            while (ver2d.MoveNext())
                            {
                                ObjectId curId = (ObjectId)ver2d.Current;
                                var vertex3d = (PolylineVertex3d)trans.GetObject(curId, OpenMode.ForWrite);

                                Point3d pos = vertex3d.Position;
                                if (TransformPoint(geoLocationData, ref pos))
                                {
                                    vertex3d.Position = pos;
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        else if (ent is Arc arc)
                        {
                            // Arcs, circles, ellipses and splines are all replaced through
                            // TransformAsPolyline.
                            if (!TransformAsPolyline(trans, geoLocationData, arc, btr))
                            {
                                result = false;
                            }
                        }
                        else if (ent is Circle circle)
                        {
                            if (!TransformAsPolyline(trans, geoLocationData, circle, btr))
                            {
                                result = false;
                            }
                        }
                        else if (ent is Ellipse ell)
                        {
                            if (!TransformAsPolyline(trans, geoLocationData, ell, btr))
                            {
                                result = false;
                            }
                        }
                        else if (ent is Spline spl)
                        {
                            if (!TransformAsPolyline(trans, geoLocationData, spl, btr))
                            {
                                result = false;
                            }
                        }
                        else if (ent is Leader leader)
                        {
                            // Each leader vertex is transformed in place by its index.
                            int count = leader.NumVertices;
                            for (int i = 0; i < count; i++)
                            {
                                Point3d point3d = leader.VertexAt(i);
                                if (TransformPoint(geoLocationData, ref point3d))
                                {
                                    leader.SetVertexAt(i, point3d);
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        else if (ent is Ray ray)
                        {
                            // Both defining points are transformed so the direction follows the
                            // new coordinates.
                            Point3d point3d = ray.BasePoint;
                            Point3d pt2 = ray.SecondPoint;
                            if (TransformPoint(geoLocationData, ref point3d) && TransformPoint(geoLocationData, ref pt2))
                            {
                                ray.BasePoint = point3d;
                                ray.SecondPoint = pt2;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (ent is Xline xLine)
                        {
                            Point3d point3d = xLine.BasePoint;
                            Point3d pt2 = xLine.SecondPoint;
                            if (TransformPoint(geoLocationData, ref point3d) && TransformPoint(geoLocationData, ref pt2))
                            {
                                xLine.BasePoint = point3d;
                                xLine.SecondPoint = pt2;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (ent is DBText text)
                        {
                            // Text has no point list to map, so it is moved, scaled and rotated as
                            // a whole from its extents.
                            if (!TransformEntityByExtent(trans, geoLocationData, ent, scale))
                            {
                                result = false;
                            }
                        }
                        else if (ent is MText mtext)
                        {
                            if (!TransformEntityByExtent(trans, geoLocationData, ent, scale))
                            {
                                result = false;
                            }
                        }
                        else if (ent is Mline mline)
                        {
                            // Each vertex is moved in place with MoveVertexAt.
                            int count = mline.NumberOfVertices;
                            for (int i = 0; i < count; i++)
                            {
                                mline.Scale = mline.Scale * scale;
                                Point3d point3d = mline.VertexAt(i);
                                if (TransformPoint(geoLocationData, ref point3d))
                                {
                                    mline.MoveVertexAt(i, point3d);
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        else if (ent is Solid solid)
                        {
                            // Solid and trace outlines have exactly four corners, indexed 0 to 3.
                            for (int i = 0; i < 4; i++)
                            {
                                Point3d point3d = solid.GetPointAt((short)i);
                                if (TransformPoint(geoLocationData, ref point3d))
                                {
                                    solid.SetPointAt((short)i, point3d);
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        else if (ent is Trace trace)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                Point3d point3d = trace.GetPointAt((short)i);
                                if (TransformPoint(geoLocationData, ref point3d))
                                {
                                    trace.SetPointAt((short)i, point3d);
                                }
                                else
                                {
                                    result = false;
                                    break;
                                }
                            }
                        }
                        ent.DowngradeOpen();
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    // Types that are not convertible by name are classified by base type through
                    // getEntityName.
                    string entName = getEntityName(ent);
                    if (SwitchExtEntity.ContainsKey(entName))
                    {
                        if (CheckEnt(ent, entName, SwitchExtEntity[entName], out log))
                        {
                            if (!TransformEntityByExtent(trans, geoLocationData, ent, scale))
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else if (SwitchUnableEntity.ContainsKey(entName))
                    {
                        result = false;
                        // CheckEnt is called here only to count the entity; its lock result does
                        // not change the outcome.
                        CheckEnt(ent, entName, SwitchUnableEntity[entName], out log);
                    }
                    else
                    {
                        result = false;
                        // Entities matching no known label are gathered under "Other" and fail.
                        CheckEnt(ent, "Other", BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_OTHER, out log);
                    }
                }
                if (result)
                {
                    // log is the entry filled by CheckEnt, so success is counted under the same
                    // type as the total.
                    log.SuccessCount++;
                }
                else
                {
                    // Example: a Dimension on an unlocked layer is counted as failed and removed
                    // from the copy, while one on a frozen layer is kept.
                    if (!Islocked(ent))
                    {

                        ent.UpgradeOpen();
                        ent.Erase();
                        ent.DowngradeOpen();
                    }
                    log.FailureCount++;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return result;
        }
        /// <summary>
        /// Names of block definitions whose attribute heights were already scaled, so a definition
        /// shared by several references is skipped when it is met again.
        /// </summary>
        private List<string> Blocks = new List<string>();
        /// <summary>
        /// Approximates a transformation for an entity that has no point list by fitting its
        /// bounding box. The method moves the box centre, scales by the ratio of the plan diagonals
        /// and rotates by the turn of that diagonal. It fails on empty extents or when the corners
        /// cannot be transformed.
        /// </summary>
        public bool TransformEntityByExtent(Transaction trans, GeoLocationData geoLocationData, Entity ent, double scale)
        {
            try
            {
                // For a block reference, the attribute definitions in its block definition are
                // also scaled in height by the overall scale.
                if (ent is BlockReference blockReference)
                {
                    var blockTableRecord = (BlockTableRecord)trans.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead);
                    if (!Blocks.Contains(blockTableRecord.Name))
                    {
                        Blocks.Add(blockReference.Name);
                        foreach (ObjectId id in blockTableRecord)
                        {
                            var e = trans.GetObject(id, OpenMode.ForRead) as Entity;
                            if (e != null && e is AttributeDefinition attDef)
                            {
                                attDef.UpgradeOpen();
                                attDef.Height = attDef.Height * scale;
                                attDef.DowngradeOpen();
                            }
                        }
                    }
                }
                Extents3d extentNew = ent.GeometricExtents;
                // Extents equal to a default-constructed Extents3d are treated as unusable, and
                // the entity fails.
                if (extentNew.IsEqualTo(new Extents3d()))
                {
                    return false;
                }
                Point3d pointMax = extentNew.MaxPoint;
                Point3d pointMin = extentNew.MinPoint;
                // A zero-size box can only be moved. If that transform fails, the general path
                // below is tried next.
                if (pointMax == pointMin)
                {
                    Point3d pt = pointMax;
                    if (TransformPoint(geoLocationData, ref pt))
                    {
                        Matrix3d moveMat = Matrix3d.Displacement(pt - pointMax);
                        ent.TransformBy(moveMat);
                        return true;
                    }
                }

                // The centre of the box is taken in plan at Z = 0 and serves as the pivot for
                // scaling and rotation.
                Point3d basPt = new Point3d((pointMax.X + pointMin.X) / 2, (pointMax.Y + pointMin.Y) / 2, 0);
                Vector3d vec0 = pointMax - pointMin;
                vec0 = vec0 - (new Point3d(0, 0, vec0.Z) - Point3d.Origin);

                Point3d newMaxPt = pointMax;
                Point3d newMinPt = pointMin;

                if (TransformPoint(geoLocationData, ref newMaxPt) && TransformPoint(geoLocationData, ref newMinPt))
                {
                    Point3d ptNew = new Point3d((newMaxPt.X + newMinPt.X) / 2, (newMaxPt.Y + newMinPt.Y) / 2, 0);
                    Vector3d vecNew = newMaxPt - newMinPt;
                    vecNew = vecNew - (new Point3d(0, 0, vecNew.Z) - Point3d.Origin);

                    // Example: an old diagonal of 10 that becomes 20 gives a scale of 2.
                    var newScale = vecNew.Length / vec0.Length;

                    //处理位移
                    Matrix3d moveMat = Matrix3d.Displacement(ptNew - basPt);
                    //处理放缩
                    Matrix3d scaleMat = Matrix3d.Scaling(newScale, basPt);
                    //处理旋转
                    // The angle is measured counter-clockwise about Z, so it carries the direction
                    // in which the diagonal turned.
                    var ang = vec0.GetAngleTo(vecNew, Vector3d.ZAxis);
                    // Scaling and rotation pivot on the old centre, which they leave fixed.
                    Matrix3d rotaMat = Matrix3d.Rotation(ang, Vector3d.ZAxis, basPt);
                    ent.UpgradeOpen();
                    // Order matters: scaling and rotating about basPt keep that point in place,
                    // and the displacement then carries it to ptNew. Moving first would shift the
                    // pivot away from the entity.
                    ent.TransformBy(scaleMat);
                    ent.TransformBy(rotaMat);
                    ent.TransformBy(moveMat);
                    ent.DowngradeOpen();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects paths with &lt;, &gt;, | or a quote, a directory that does not exist, or an
        /// empty or illegal file name, and otherwise forces a .dwg extension through the ref
        /// argument. Example: "D:\maps\site." becomes "D:\maps\site.dwg", and "D:\maps\site.txt"
        /// becomes "D:\maps\site.txt.dwg". A bare name such as "site.dwg" has an empty directory
        /// and is rejected.
        /// </summary>
        public bool IsValidFolderPath(ref string val)
        {
            string pattern = "[<>|\"]";
            if (Regex.IsMatch(val, pattern)) return false;
            string directory = Path.GetDirectoryName(val);
            if (!Directory.Exists(directory)) { return false; }
            // Uses whichever separator, backslash or slash, occurs last.
            int separatorIndex = val.LastIndexOf("\\") > val.LastIndexOf("/") ? val.LastIndexOf("\\") : val.LastIndexOf("/");
            if (separatorIndex == -1 || val.Length - 1 == separatorIndex) { return false; }
            string name = val.Substring(separatorIndex + 1, val.Length - separatorIndex - 1);
            if (string.IsNullOrEmpty(name)) return false;
            pattern = "[/:*?\"<>|]";
            if (Regex.IsMatch(name, pattern)) return false;
            string passExtension = Path.GetExtension(name).ToLower();
            if (!passExtension.EndsWith(".dwg")) { val = val.TrimEnd('.'); val += ".dwg"; }
            return true;
        }
        /// <summary>
        /// The file counts as in use when opening it with no sharing fails for any reason,
        /// including denied access. A missing file counts as free.
        /// </summary>
        public bool IsFileInUse(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return false;
                }
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                { }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
        #endregion
    }

}
