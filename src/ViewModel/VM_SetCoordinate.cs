/*
 * View model for a WPF dialog that lists the available coordinate systems, filters them, shows
 * details of the selected one and, on OK, can write geo-location data and units into the active
 * drawing. A constructor creates the window, fills CoordinateSystems from one of two sources,
 * selects the first row and then moves the selection to the system already stored in the drawing,
 * if it is found. Changing TextType, TextCategory, TextUnit or TextSearch calls Refresh, which
 * rebuilds the view filter and re-selects the first visible row. Selection runs through
 * CS_SelectionChange, which keeps CurrentCSInfo and CSDetail in step. The command handlers close
 * the dialog and set its result from CurrentCSInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using System.Collections.ObjectModel;
using BelbeRio.Model;
using System.Windows.Controls;
using System.Windows.Input;
using BelbeRio.Utility;
using System.Windows.Data;
using Newtonsoft.Json;
using System.IO;
using ZwSoft.ZwCAD.Geometry;
using GalaSoft.MvvmLight.Messaging;
using ZwSoft.ZwCAD.ApplicationServices;
using ApplicationService = ZwSoft.ZwCAD.ApplicationServices.Core.Application;
namespace BelbeRio.ViewModel
{
    /// <summary>
    /// Owns the window it creates in its constructor: UI holds it, and it is bound to this object
    /// only at the end of each constructor.
    /// </summary>
    public class VM_SetCoordinate : BaseViewModel
    {
        /// <summary>
        /// The selected system. It is null when no row is selected, and CommandOK uses it both to
        /// decide whether to write geo data and to set the dialog result.
        /// </summary>
        public GeoCoordinateSystem CurrentCSInfo;
        /// <summary>
        /// Shown until the constructor finds a coordinate system in the drawing's geo data; the
        /// constructor then replaces it with that system's name.
        /// </summary>
        private string _currentCSName = Properties.BelbeRioRes.IDS_GEO_CURRENT_CS_NOT_DEFINED;
        /// <summary>
        /// CommandOK matches this display name exactly against ListUnitValues to choose the
        /// drawing's Insunits, so it must equal a UnitsModel.Name.
        /// </summary>
        private string _currentUnitsName = Properties.BelbeRioRes.IDS_GEO_CURRENT_UNIT_NOT_DEFINED;

        // Search variables
        private string _textSearch;
        /// <summary>
        /// CSCollectionView asks for the default view on every read; for the same collection WPF
        /// returns the same view, so a Filter set in Refresh stays in place.
        /// </summary>
        public ObservableCollection<CSDataGridModel> CoordinateSystems { get; set; } = new ObservableCollection<CSDataGridModel>();
        public ICollectionView CSCollectionView { get { return CollectionViewSource.GetDefaultView(CoordinateSystems); } }


        // Filter variables
        private GeoCSType _textType;
        /// <summary>
        /// The "all" resource string doubles as a sentinel: while a filter field holds it, Refresh
        /// skips that filter.
        /// </summary>
        private string _textCategory = Properties.BelbeRioRes.IDS_GEO_TYPE_ALL;
        private string _textUnit = Properties.BelbeRioRes.IDS_GEO_TYPE_ALL;


        private bool _showPopup = false;
        private bool _isNoCSSelected = true;
        private bool _isNoCSFound = false;
        private const double USSurveyFeetToMeter = 0.3048006096012192;
        private const double kMmPerInch = 25.4;

        /// <summary>
        /// Filled only by InitCoordinateSystem, through InitGeographicCSList, and handed to the new
        /// projected system dialog as its choice of base geographic systems.
        /// </summary>
        public List<GeoCoordinateSystem> m_listGeographicCS { get; set; }
        private VM_CSDetail _csDetail;


        /// <summary>
        /// Unit name to unit code table used by CommandOK; both Init methods set it to
        /// UnitsModel.g_ListUnits.
        /// </summary>
        public List<UnitsModel> ListUnitValues { get; set; }
        /// <summary>
        /// Filters are applied in order: type, category, unit, then text search; the first mismatch
        /// rejects the row. For example, with TextType Projected, category and unit at "all" and
        /// TextSearch "utm", a projected row is kept if its code or name contains "utm" in any
        /// letter case.
        /// </summary>
        public void Refresh()
        {
            // A new predicate is assigned on each call, but it reads the properties at the time
            // each row is tested, not when it was built.
            this.CSCollectionView.Filter = e =>
            {
                CSDataGridModel model = (CSDataGridModel)e;
                // GeoCSType.All matches none of the three type branches, so it places no limit on
                // type.
                if (TextType.Equals(GeoCSType.Projected) && !model.Type.Equals(GeoCSType.Projected))
                {
                    return false;
                }
                else if (TextType.Equals(GeoCSType.Geographic) && !model.Type.Equals(GeoCSType.Geographic))
                {
                    return false;
                }
                else if (TextType.Equals(GeoCSType.Custom) && !model.Type.Equals(GeoCSType.Custom))
                {
                    return false;
                }
                else if (!TextCategory.Equals(Properties.BelbeRioRes.IDS_GEO_TYPE_ALL) && !model.Category.Equals(TextCategory, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                else if (!TextUnit.Equals(Properties.BelbeRioRes.IDS_GEO_TYPE_ALL) && !model.Unit.Equals(TextUnit, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                else if ((!string.IsNullOrEmpty(TextSearch)) && (!model.Code.ToLower().Contains(TextSearch.ToLower())) && (!model.Name.ToLower().Contains(TextSearch.ToLower())))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            };
            this.CSCollectionView.Refresh();
            // Selecting the first visible row after each filter change keeps the grid's current
            // item among the visible rows.
            this.CSCollectionView.MoveCurrentToFirst();
            if (this.CSCollectionView.CurrentItem != null)
            {
                // The current row is sent under the "ScrollTable" token so that a listener can
                // bring it into view.
                Messenger.Default.Send<object>(this.CSCollectionView.CurrentItem, "ScrollTable");
            }
            // ICollectionView exposes no count, so the visible rows are counted by enumerating the
            // view.
            if (this.CSCollectionView.Cast<object>().Count() == 0)
            {
                IsNoCSFound = true;
            }
            else
            {
                IsNoCSFound = false;
            }
        }

        /// <summary>
        /// Maps each type value to its display string for the type selector; the All entry uses the
        /// same resource string as the filter sentinel.
        /// </summary>
        public Dictionary<GeoCSType, string> ListType { get; set; }
        public ObservableCollection<string> ListCategory { get; set; }
        public List<string> ListUnit { get; set; }
        /// <summary>
        /// When true, CommandOK writes nothing to the drawing and only reports through the dialog
        /// result whether a system is selected.
        /// </summary>
        public bool IsSelectCS { get; set; } = false;
        /// <summary>
        /// These three are get-only, so only the constructors can set them, and only the
        /// point-based constructor does.
        /// </summary>
        public bool IsSelectByPoint { get; } = false;
        public double SelectLongitude { get; }
        public double SelectLatitude { get; }

        public string TextSearch
        {
            get => _textSearch;
            set
            {
                // The field is stored before Refresh runs because the filter reads the property.
                _textSearch = value;
                Refresh();
                RaisePropertyChanged(nameof(TextSearch));
            }
        }

        public bool IsNoCSFound
        {
            get => _isNoCSFound;
            set
            {
                _isNoCSFound = value;
                RaisePropertyChanged(nameof(IsNoCSFound));
            }
        }

        public bool IsNoCSSelected
        {
            get => _isNoCSSelected;
            set
            {
                _isNoCSSelected = value;
                RaisePropertyChanged(nameof(IsNoCSSelected));
            }
        }

        /// <summary>
        /// Changing the type also rebuilds the category choices and resets the category to "all".
        /// ListCategory must already exist, which is why both Init methods create it before they
        /// assign TextType.
        /// </summary>
        public GeoCSType TextType
        {
            get => _textType;
            set
            {
                _textType = value;
                ListCategory.Clear();
                List<string> listCategory = new List<string>();
                // All takes categories from every row; Custom takes none, so its list holds only
                // "all"; any other type takes just its own rows' categories. For example,
                // Geographic rows with categories World, Europe and World give the list: all,
                // Europe, World.
                if (_textType == GeoCSType.All)
                {
                    listCategory = CoordinateSystems.Where(cs => cs.Category != string.Empty).Select(cs => cs.Category).Distinct().ToList();
                }
                else if (_textType != GeoCSType.Custom)
                {
                    listCategory = CoordinateSystems.Where(cs => cs.Type == TextType && cs.Category != string.Empty).Select(cs => cs.Category).Distinct().ToList();
                }
                listCategory.Sort();
                foreach (var cat in listCategory)
                {
                    ListCategory.Add(cat);
                }
                ListCategory.Insert(0, Properties.BelbeRioRes.IDS_GEO_TYPE_ALL);
                // Setting TextCategory already runs Refresh, so the filter is applied twice: once
                // with the new category and once more below.
                TextCategory = ListCategory[0];
                Refresh();
                RaisePropertyChanged(nameof(TextType));
            }
        }

        public string TextCategory
        {
            get => _textCategory;
            set
            {
                // The filter compares categories with ordinal case-insensitive matching.
                _textCategory = value;
                Refresh();
                RaisePropertyChanged(nameof(TextCategory));
            }
        }

        public string TextUnit
        {
            get => _textUnit;
            set
            {
                // Units are compared the same way, against each row's StringUnit text.
                _textUnit = value;
                Refresh();
                RaisePropertyChanged(nameof(TextUnit));
            }
        }
        public string CurrentUnitsName
        {
            get => _currentUnitsName;
            set
            {
                _currentUnitsName = value;
                RaisePropertyChanged(nameof(CurrentUnitsName));
            }
        }
        public string CurrentCSName
        {
            get => _currentCSName;
            set
            {
                _currentCSName = value;
                RaisePropertyChanged(nameof(CurrentCSName));
            }
        }
        public bool ShowPopup
        {
            get => _showPopup;
            set
            {
                _showPopup = value;
                RaisePropertyChanged(nameof(ShowPopup));
            }
        }
        public VM_CSDetail CSDetail
        {
            get => _csDetail;
            set
            {
                _csDetail = value;
                RaisePropertyChanged(nameof(CSDetail));
            }
        }

        /// <summary>
        /// Each read of the property builds a new BaseCommand around the same handler.
        /// </summary>
        public BaseCommand CSSelectionChangedCommand => new BaseCommand(CS_SelectionChange);
        /// <summary>
        /// A null row clears the selection. A row whose Id cannot be turned back into a system
        /// leaves the earlier selection and details as they were.
        /// </summary>
        public void CS_SelectionChange(object sender)
        {
            // The cast lets null through, so the null check below handles an empty selection; any
            // other type would throw.
            CSDataGridModel model = (CSDataGridModel)sender;
            if (model == null)
            {
                CurrentCSInfo = null;
                IsNoCSSelected = true;
                return;
            }

            GeoCoordinateSystem csinfo = GeoCoordinateSystem.Create(model.Id);
            if (csinfo == null)
                return;

            CurrentCSInfo = csinfo;
            // CSDetail must already exist, which the constructors ensure by creating it before the
            // first call here.
            InitCSDetail(CurrentCSInfo);
            IsNoCSSelected = false;
        }

        public BaseCommand CommandNewCSPopup => new BaseCommand(CommandNewCSPopup_Execute);
        public void CommandNewCSPopup_Execute(object sender)
        {
            ShowPopup = true;
        }

        public BaseCommand CommandOK => new BaseCommand(CommandOK_Execute);
        /// <summary>
        /// Writes to the drawing only when a system is selected and the dialog is not in select
        /// mode. In every other case it just sets the dialog result and closes.
        /// </summary>
        public void CommandOK_Execute(object sender)
        {
            // Setting DialogResult requires the window to have been shown as a modal dialog;
            // otherwise WPF throws.
            Window window = this.UI as Window;
            if (CurrentCSInfo != null && !IsSelectCS)
            {

                Database db = ApplicationService.DocumentManager.MdiActiveDocument.Database;
                // The document is locked because the database is changed from a dialog rather than
                // from inside a command.
                using (DocumentLock documentLock = ApplicationService.DocumentManager.MdiActiveDocument.LockDocument())
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The unit is chosen by exact, case-sensitive name; if no entry matches, the
                    // drawing's units become Undefined.
                    UnitsModel model = ListUnitValues.FirstOrDefault(item => item.Name.Equals(CurrentUnitsName));
                    if (model != null)
                    {
                        db.Insunits = model.UnitCode;
                    }
                    else
                    {
                        // The units are set before the geo object is built, because its horizontal
                        // and vertical units are copied from db.Insunits below.
                        db.Insunits = UnitsValue.Undefined;
                    }
                    ObjectId geoDataObjId = GeoLocationData.GetGeoLocationObjId(db);
                    if (!geoDataObjId.IsNull)
                    {
                        //修改地理数据
                        GeoLocationData geoData = (GeoLocationData)trans.GetObject(geoDataObjId, OpenMode.ForRead);
                        // When the drawing already holds geo data for this same system, only the
                        // coordinate type is set and the dialog closes without creating a new
                        // object or updating the map. The object is opened for write only here.
                        if (geoData != null && geoData.CoordinateSystem == CurrentCSInfo.Id)
                        {
                            geoData.UpgradeOpen();
                            geoData.CoordType = CoordinateType.Projected;
                            window.DialogResult = true;
                            trans.Commit();
                            Close();
                            return;
                        }
                    }
                    // Model space is opened only to take its id, which the new geo object uses as
                    // its BlockId.
                    BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blkTblRcd = (BlockTableRecord)trans.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                    using (GeoLocationData newGeoData = new GeoLocationData())
                    {
                        newGeoData.BlockId = blkTblRcd.Id;
                        newGeoData.CoordinateSystem = CurrentCSInfo.Id;
                        // Horizontal and vertical units both take the drawing units just set
                        // above.
                        newGeoData.HorizontalUnits = newGeoData.VerticalUnits = db.Insunits;
                        newGeoData.CoordType = CoordinateType.Projected;
                        if (CurrentCSInfo.Type == GeoCSType.Projected)
                        {
                            // For projected systems the design point is divided by the vertical
                            // unit scale; with a scale of 1000, a point of (5000, 2000, 0) becomes
                            // (5, 2, 0).
                            newGeoData.DesignPoint = newGeoData.DesignPoint / newGeoData.VerticalUnitsScale;
                        }
                        // The matrix is rebuilt only after the system, units and design point are
                        // set, so it reflects all of them.
                        newGeoData.UpdateTransformationMatrix();
                        newGeoData.postToDb();
                        // The object is posted to the database first and then registered with the
                        // transaction, so that Commit keeps it.
                        trans.AddNewlyCreatedDBObject(newGeoData, true);

                        // 设置新地理数据对象的默认地图数据
                        Point3d defMapCenter = newGeoData.TransformToLonLatAlt(newGeoData.DesignPoint);
                        db.Longitude = defMapCenter.X;
                        db.Latitude = defMapCenter.Y;
                        db.NorthDirection = newGeoData.NorthDirectionRad;
                    }
                    trans.Commit();
                    // Runs after Commit, still inside the document lock, so the CRS and map update
                    // reads the committed geo data.
                    ZwGeoManaged.ZwGeoCRSManaged.UpdateCRSandMap(true);
                }
            }
            // In select mode, or when no system is selected, this is the only result the caller
            // gets: true exactly when a system is selected.
            window.DialogResult = CurrentCSInfo != null;
            Close();
        }

        public BaseCommand CommandCancel => new BaseCommand(CommandCancel_Execute);
        public void CommandCancel_Execute(object sender)
        {
            Window window = this.UI as Window;
            // Cancel always reports false, whatever is selected.
            window.DialogResult = false;
            Close();
        }

        public BaseCommand CommandHelp => new BaseCommand(CommandHelp_Execute);
        private void CommandHelp_Execute(object sender)
        {
            ZwSoft.ZwCAD.ApplicationServices.Application.InvokeHelp(null, null);
        }

        public BaseCommand CommandNewCS => new BaseCommand(CommandNewCS_Execute);
        /// <summary>
        /// The argument "Geograph" opens the geographic system editor seeded with WGS 84. Any other
        /// value, null included, opens the projected editor seeded with Web Mercator and given the
        /// collected geographic systems. Only a true dialog result saves the new system as a custom
        /// one.
        /// </summary>
        public void CommandNewCS_Execute(object sender)
        {
            string arg = sender as string;
            if (arg == "Geograph")
            {
                string csId = "GCS_WGS_1984";
                GeoCoordinateSystem csInfo = GeoCoordinateSystem.Create(csId);
                if (csInfo != null)
                {
                    VM_NewGeoCoordinate Dialog = new VM_NewGeoCoordinate(csInfo);
                    bool? result = Dialog.ShowModalWindow();
                    if (result.Value)
                    {
                        Dialog.GeoCs.AddToCustomCoordinate();
                    }
                }
            }
            else
            {
                string prjId = "WGS_1984_Web_Mercator_Auxiliary_Sphere";
                GeoCoordinateSystem csInfo = GeoCoordinateSystem.Create(prjId);
                if (csInfo != null)
                {
                    // m_listGeographicCS is filled only when the list was built by
                    // InitCoordinateSystem.
                    VM_NewProjCoordinate Dialog = new VM_NewProjCoordinate(csInfo, m_listGeographicCS);
                    bool? result = Dialog.ShowModalWindow();
                    if (result.Value)
                    {
                        Dialog.ProjectionCS.AddToCustomCoordinate();
                    }
                }
            }
        }

        public BaseCommand CommandImportCS => new BaseCommand(CommandImportCS_Execute);

        /// <summary>
        /// Imports a coordinate system from a WKT file (.prj) as a custom system.
        /// </summary>
        public void CommandImportCS_Execute(object sender)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "WKT (*.prj)|*.prj";
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The whole file text is handed to Create, which elsewhere in this class receives
                // an id. A null result means the text could not be parsed, and the user is shown
                // an error.
                GeoCoordinateSystem csInfo = GeoCoordinateSystem.Create(File.ReadAllText(ofd.FileName));
                if (csInfo == null)
                {
                    WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_MAPCATALOGUE_UNVALID_INPUT_LOCALNAME);
                    return;
                }
                csInfo.AddToCustomCoordinate();
            }
        }

        // constructor
        public VM_SetCoordinate(bool isSelectCS = false)
        {
            IsSelectCS = isSelectCS;
            var Window = new View.Windows.SetCoordinateSystemWindow();
            this.UI = Window;

            CSDetail = new VM_CSDetail();
            CoordinateSystems = new ObservableCollection<CSDataGridModel>();
            InitCoordinateSystem();
            CS_SelectionChange(CoordinateSystems.Count > 0 ? CoordinateSystems[0] : null);
            Database dwgDb = ApplicationService.DocumentManager.MdiActiveDocument.Database;
            // The transaction only reads, so it is disposed without Commit and changes nothing.
            using (Transaction trans = dwgDb.TransactionManager.StartTransaction())
            {
                // 地理坐标系名称
                ObjectId geoDataObjId = GeoLocationData.GetGeoLocationObjId(dwgDb);
                if (!geoDataObjId.IsNull)
                {
                    try
                    {
                        GeoLocationData geoData = (GeoLocationData)trans.GetObject(geoDataObjId, OpenMode.ForRead);
                        var csId = geoData.CoordinateSystem;
                        GeoCoordinateSystem geocs = GeoCoordinateSystem.Create(csId);
                        if (geocs != null)
                        {
                            CurrentCSName = geocs.Name;
                            var Code = geocs.Code;
                            // A drawing system is matched by both code and name, so only a row
                            // equal in both fields takes the selection.
                            var model = CoordinateSystems.Where(item => item.Code == Code && item.Name == CurrentCSName).FirstOrDefault();
                            if (model != null)
                            {
                                this.CSCollectionView.MoveCurrentTo(model);
                                Messenger.Default.Send<object>(model, "ScrollTable");
                                this.CS_SelectionChange(model);
                            }
                        }
                    }
                    catch(System.Exception e)
                    {
                        // Any failure while reading the geo data is sent out with the exception's
                        // message as its token, and the constructor carries on with the default
                        // selection.
                        Messenger.Default.Send(e, e.Message);
                    }
                }

                // set unit as drawing's insunits
                UnitsValue units = dwgDb.Insunits;
                // Units that have no entry in g_dicUnits leave the "not defined" text in place.
                if (UnitsModel.g_dicUnits.ContainsKey(units))
                {
                    this.CurrentUnitsName = UnitsModel.g_dicUnits[units].Name;
                }
            }
            // Bound last: the lists filled above raise no change of their own.
            Window.DataContext = this;
        }
        /// <summary>
        /// Select mode for a given point: the list holds only the systems returned for that
        /// longitude and latitude, and CommandOK never writes to the drawing. The rest follows the
        /// other constructor, except that the drawing's system is matched by code alone.
        /// </summary>
        public VM_SetCoordinate(double longitude, double latitude)
        {
            IsSelectCS = true;
            IsSelectByPoint = true;
            SelectLongitude = longitude;
            SelectLatitude = latitude;
            var Window = new View.Windows.SetCoordinateSystemWindow();
            UI = Window;

            CSDetail = new VM_CSDetail();
            CoordinateSystems = new ObservableCollection<CSDataGridModel>();
            // The point's X is the longitude and Y the latitude, with zero height.
            InitCoordinateSystemByPoint(new Point3d(longitude,latitude,0));
            CS_SelectionChange(CoordinateSystems.Count > 0 ? CoordinateSystems[0] : null);
            Database dwgDb = ApplicationService.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = dwgDb.TransactionManager.StartTransaction())
            {
                // 地理坐标系名称
                ObjectId geoDataObjId = GeoLocationData.GetGeoLocationObjId(dwgDb);
                if (!geoDataObjId.IsNull)
                {
                    try
                    {
                        GeoLocationData geoData = (GeoLocationData)trans.GetObject(geoDataObjId, OpenMode.ForRead);
                        var csId = geoData.CoordinateSystem;
                        GeoCoordinateSystem geocs = GeoCoordinateSystem.Create(csId);
                        if (geocs != null)
                        {
                            CurrentCSName = geocs.Name;
                            var Code = geocs.Code;
                            var model = CoordinateSystems.Where(item => item.Code == Code).FirstOrDefault();
                            if (model != null)
                            {
                                this.CSCollectionView.MoveCurrentTo(model);
                                Messenger.Default.Send<object>(model, "ScrollTable");
                                this.CS_SelectionChange(model);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Messenger.Default.Send(e, e.Message);
                    }
                }

                // set unit as drawing's insunits
                UnitsValue units = dwgDb.Insunits;
                if (UnitsModel.g_dicUnits.ContainsKey(units))
                {
                    this.CurrentUnitsName = UnitsModel.g_dicUnits[units].Name;
                }
            }
            // Bound last: the lists filled above raise no change of their own.
            Window.DataContext = this;
        }
        /// <summary>
        /// Builds the same type map, rows and unit list as InitCoordinateSystem, but from the
        /// systems returned for one point. It reads no custom systems and does not fill
        /// m_listGeographicCS.
        /// </summary>
        private void InitCoordinateSystemByPoint(Point3d point)
        {
            ListType = new Dictionary<GeoCSType, string>()
            {
                {GeoCSType.All,Properties.BelbeRioRes.IDS_GEO_TYPE_ALL},
                {GeoCSType.Geographic,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_GEOGRAPHIC},
                {GeoCSType.Projected,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_PROJECTED},
                {GeoCSType.Custom,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_CUSTOM}
            };
            ListCategory = new ObservableCollection<string>();
            ListUnit = new List<string>();
            // 枚举所有坐标系统并加载到控件中
            GeoCoordinateSystem[] allCS = GeoCoordinateSystem.CreateAll(point);
            for (int i = 0; i < allCS.Length; i++)
            {
                GeoCoordinateSystem cs = allCS[i];
                CSDataGridModel model = new CSDataGridModel();
                model.Name = cs.Name;
                model.Code = cs.Code;
                model.Id = cs.Id;
                model.Category = cs.CatMajor;
                model.AuthName = cs.AuthName;
                model.Type = cs.Type;
                model.Unit = cs.StringUnit;
                model.Datum = cs.Datum.desc;
                CoordinateSystems.Add(model);
                // ListUnit gathers each distinct non-empty unit string once, in the order found,
                // and is sorted afterwards.
                if (!string.IsNullOrEmpty(model.Unit) && !ListUnit.Contains(model.Unit))
                {
                    ListUnit.Add(model.Unit);
                }
            }
            ListUnit.Sort();
            // "all" is put at the top after sorting so it stays first, no matter how it sorts.
            ListUnit.Insert(0, Properties.BelbeRioRes.IDS_GEO_TYPE_ALL);

            // Assigning TextType builds the category list and applies the first filter over the
            // rows loaded above.
            TextType = GeoCSType.All;
            ListUnitValues = UnitsModel.g_ListUnits;
        }
        /// <summary>
        /// Loads every built-in system, category by category, then adds the custom systems saved in
        /// CustomCoordinateSystem.json. It finishes by resetting the type filter to All, which
        /// fills the category list and filters the view.
        /// </summary>
        public void InitCoordinateSystem()
        {
            ListType = new Dictionary<GeoCSType, string>()
            {
                {GeoCSType.All,Properties.BelbeRioRes.IDS_GEO_TYPE_ALL},
                {GeoCSType.Geographic,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_GEOGRAPHIC},
                {GeoCSType.Projected,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_PROJECTED},
                {GeoCSType.Custom,Properties.BelbeRioRes.IDS_GEO_CS_TYPE_CUSTOM}
            };
            ListCategory = new ObservableCollection<string>();
            ListUnit = new List<string>();
            // 枚举所有坐标系统并加载到控件中
            GeoCoordinateSystemCategory[] allCsCat = GeoCoordinateSystemCategory.createAll();
            // The geographic systems are kept for the new projected system dialog.
            m_listGeographicCS = new List<GeoCoordinateSystem>();
            foreach (GeoCoordinateSystemCategory csCat in allCsCat)
            {
                // A tree is built for each category only so that its geographic systems can be
                // collected; the tree itself is not kept.
                InitGeographicCSList(new ObservableCollection<CoordinateTreeViewModel>(ConvertCategoryToTree(csCat)));
                int csCount = csCat.NumOfCoordinateSystem();
                for (int i = 0; i < csCount; i++)
                {
                    GeoCoordinateSystem cs = csCat.getCoordinateSystemAt(i);
                    CSDataGridModel model = new CSDataGridModel();
                    model.Name = cs.Name;
                    model.Code = cs.Code;
                    model.Id = cs.Id;
                    model.Category = cs.CatMajor;
                    model.AuthName = cs.AuthName;
                    model.Type = cs.Type;
                    model.Unit = cs.StringUnit;
                    model.Datum = cs.Datum.desc;
                    CoordinateSystems.Add(model);
                    if (!string.IsNullOrEmpty(model.Unit) && !ListUnit.Contains(model.Unit))
                    {
                        ListUnit.Add(model.Unit);
                    }
                }
            }

            string fileName = "CustomCoordinateSystem.json";
            // The file name is joined by plain string concatenation, so the resource path must
            // already end with a separator.
            string jsonPath = ResourceFilePath.GetResourceFilePath() + fileName;
            string jsonContent = null;
            if (File.Exists(jsonPath))
            {
                using (StreamReader streamReader = new StreamReader(jsonPath))
                {
                    jsonContent = streamReader.ReadToEnd();
                }
                // Deserializing empty or "null" JSON yields null, which the check below treats as
                // having no custom systems.
                var result = JsonConvert.DeserializeObject<List<CustomCSModel>>(jsonContent);
                if (result != null)
                {
                    foreach (var i in result)
                    {
                        // Entries whose content cannot be parsed are skipped without notice.
                        GeoCoordinateSystem cs = GeoCoordinateSystem.Create(i.Content);
                        if (cs != null)
                        {
                            CSDataGridModel model = new CSDataGridModel();
                            model.Name = cs.Name;
                            model.Code = cs.Code;
                            model.Id = cs.Id;
                            // Custom rows always get this fixed category and the Custom type,
                            // whatever the parsed system says, so the Custom type filter finds all
                            // of them.
                            model.Category = "Custom Coordinate System";
                            model.AuthName = cs.AuthName;
                            model.Type = GeoCSType.Custom;
                            model.Unit = cs.StringUnit;
                            model.Datum = cs.Datum.desc;
                            CoordinateSystems.Add(model);
                            if (!string.IsNullOrEmpty(model.Unit) && !ListUnit.Contains(model.Unit))
                            {
                                ListUnit.Add(model.Unit);
                            }
                        }
                    }
                }
            }
            // Runs after the custom rows are added, so their category appears in the list for All.
            TextType = GeoCSType.All;
            ListUnit.Sort();
            ListUnit.Insert(0, Properties.BelbeRioRes.IDS_GEO_TYPE_ALL);
            ListUnitValues = UnitsModel.g_ListUnits;
        }
        /// <summary>
        /// Copies the selected system's fields into the detail panel. Projection data is shown only
        /// for projected systems that return at least one parameter.
        /// </summary>
        public void InitCSDetail(GeoCoordinateSystem csinfo)
        {
            CSDetail.Name = csinfo.Name;
            CSDetail.Code = csinfo.Code;
            CSDetail.AuthName = csinfo.AuthName;
            CSDetail.Unit = csinfo.StringUnit;
            CSDetail.UnitScale = csinfo.UnitScale;
            CSDetail.GeoCSName = csinfo.GeoCSName;
            CSDetail.Datum = csinfo.Datum.desc;
            CSDetail.Primem = csinfo.Primem;
            GeoEllipsoid ellipsoid = csinfo.Ellipsoid;
            CSDetail.SpheroId = ellipsoid.desc;
            CSDetail.LongHalfAxis = ellipsoid.equatorialRadius;
            CSDetail.ShortHalfAxis = ellipsoid.polarRadius;
            CSDetail.Oblateness = ellipsoid.flatteningRatio;
            if (csinfo.Type == GeoCSType.Projected)
            {
                CSDetail.ProjectionParas = new ObservableCollection<GeoProjectionParameter>(csinfo.GetProjectionParameters(true));
                if (CSDetail.ProjectionParas.Count > 0)
                {
                    CSDetail.IsProjection = true;
                    // Projection is assigned only on this branch; in the other cases only
                    // IsProjection changes.
                    CSDetail.Projection = csinfo.ProjectionCode.ToString();
                }
                else
                {
                    CSDetail.IsProjection = false;
                }
            }
            else
            {
                CSDetail.IsProjection = false;
            }
        }

        /// <summary>
        /// Groups the category's systems by CatMajor into one parent node per group, in order of
        /// first appearance, each with one child per system named by its Id. For example, systems A
        /// (X), B (Y) and C (X) give X: [A, C] and Y: [B].
        /// </summary>
        public List<CoordinateTreeViewModel> ConvertCategoryToTree(GeoCoordinateSystemCategory cat)
        {
            List<CoordinateTreeViewModel> csTree = new List<CoordinateTreeViewModel>();
            List<GeoCoordinateSystem> csList = new List<GeoCoordinateSystem>();
            int csCount = cat.NumOfCoordinateSystem();
            for (int i = 0; i < csCount; i++)
            {
                GeoCoordinateSystem cs = cat.getCoordinateSystemAt(i);
                csList.Add(cs);
            }
            var csGroup = csList.GroupBy(x => x.CatMajor);
            foreach (var group in csGroup)
            {
                CoordinateTreeViewModel model = new CoordinateTreeViewModel();
                model.Name = group.Key;
                model.DisplayName = group.Key;
                var children = group.ToList();
                foreach (var i in children)
                {
                    CoordinateTreeViewModel childModel = new CoordinateTreeViewModel();
                    childModel.Name = i.Id;
                    // Only child nodes carry a system here, which is what InitGeographicCSList
                    // checks for.
                    childModel.CSInfo = i;
                    childModel.DisplayName = i.Id;
                    model.Children.Add(childModel);
                }
                csTree.Add(model);
            }
            return csTree;
        }

        /// <summary>
        /// Geographic systems are collected from the tree by walking it recursively.
        /// m_listGeographicCS must be created before this runs; entries are appended, not replaced.
        /// </summary>
        public void InitGeographicCSList(ObservableCollection<CoordinateTreeViewModel> node)
        {
            // Depth-first: each node is checked before its children, so systems are appended in
            // tree order.
            foreach (var cs in node)
            {
                if (cs.CSInfo != null && cs.CSInfo.Type == GeoCSType.Geographic)
                {
                    m_listGeographicCS.Add(cs.CSInfo);
                }
                if (cs.Children != null && cs.Children.Count > 0)
                {
                    InitGeographicCSList(cs.Children);
                }
            }
        }
    }
}
