/*
 * Loads the plug-in and provides static GIS command handlers for the host CAD application.
 * Initialize sets the resource culture from the host's VERLAN variable, so localized strings
 * resolve in that language. The palette commands create the catalogue and content palette sets
 * through ZwGeoServices and toggle their visibility. The close commands also report the closed
 * state through ZwGeoCmdsUtilManaged. Several commands look up the drawing's GeoLocationData
 * object inside a transaction to choose, check or erase its coordinate system.
 * GetGeoGraphicLocationArg, GeoRemove and MapCSRWindow do not act on the drawing themselves; they
 * return the user's input or answer to their caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using BelbeRio.View;
using BelbeRio.ViewModel;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using BelbeRio.Utility;
using BelbeRio.ViewModel.GISLinkManagePalette;
using ZwGeoManaged;
using Newtonsoft.Json.Linq;
using BelbeRio.Model.DataPersistence;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
namespace BelbeRio
{
    /// <summary>
    /// 我们的扩展插件入口
    /// </summary>
    public class PlugInApplication : IExtensionApplication
    {
        /// <summary>
        /// VERLAN must hold a culture name that .NET recognises, because the CultureInfo
        /// constructor throws on an unknown name and Initialize would then fail.
        /// </summary>
        public void Initialize()
        {
            string sLocalName = Application.GetSystemVariable("VERLAN").ToString();
            Properties.BelbeRioRes.Culture = new CultureInfo(sLocalName);//设置语言环境
        }

        public void Terminate()
        {
        }
    }

    /// <summary>
    /// 我们的命令集
    /// </summary>
    public class Commands
    {
        #region 无模态命令
        /// <summary>
        /// 设置坐标系
        /// </summary>
        /// <remarks>坐标系参数定义了绘图的水平坐标系（投影坐标系）和垂直坐标系（大地基准）。
        /// 此命令将坐标系与“图纸设置”对话框中的“选择椭球”一样</remarks>
        public static void SetCoordinate()
        {
            // This opens the same dialog, with the same false argument, as the Assign keyword of
            // MapCS.
            VM_SetCoordinate setCoordinate = new VM_SetCoordinate(false);
            setCoordinate.ShowModalWindow();
        }

        /// <summary>
        /// 显示地图目录面板
        /// </summary>
        public static void MapCatalogue()
        {
            //显示目录面板
            ZwGeoServices.CreateMapCataloguePaletteSet();
            // Creating the palette set may leave the property null, so the set is shown only if it
            // was actually created.
            if (ZwGeoServices.MapCataloguePaletteSet != null)
            {
                ZwGeoServices.MapCataloguePaletteSet.Visible = true;
            }

        }

        /// <summary>
        /// 显示地图内容面板
        /// </summary>
        public static void MapContents()
        {
            ZwGeoServices.CreateMapContentPaletteSet();

            if (ZwGeoServices.MapContentPaletteSet != null)
            {
                ZwGeoServices.MapContentPaletteSet.Visible = true;
            }
        }
        /// <summary>
        /// 刷新地图内容
        /// </summary>
        public static void RefreshMapContent()
        {
            // The palette set is created on demand first. If it still cannot be created, the
            // method returns before the layer list is touched, so CurrDocLayerInfoList keeps its
            // previous entries.
            if (null == ZwGeoServices.MapContentPaletteSet)
            {
                //显示地图内容面板
                ZwGeoServices.CreateMapContentPaletteSet();
                if (null == ZwGeoServices.MapContentPaletteSet)
                {
                    return;
                }
            }

            //重新获取图像列表
            List<ZwOWSManagedLayerData> layers = ZwOWSManagedMapData.GetLayerList();

            // The shared static list is cleared and refilled, so afterwards it mirrors
            // GetLayerList exactly. An empty layer list leaves it empty.
            ImportedLayers.CurrDocLayerInfoList.Clear();
            foreach (ZwOWSManagedLayerData layer in layers)
            {
                // Each entry pairs the layer title with the layer object. The visibility and
                // dynamic flags are bool values read now, so later changes to a layer only show up
                // after the next refresh.
                ImportedLayerInfo layerInfo = new ImportedLayerInfo(layer.GetLayerTitle(), layer);
                //是否显示勾勾
                layerInfo.Visibility = layer.GetLayerShowStatus();
                //是否显示动态
                layerInfo.IsDynamic = layer.GetLayerDynamicStatus();

                ImportedLayers.CurrDocLayerInfoList.Add(layerInfo);
            }
        }
        /// <summary>
        /// The palette set is hidden rather than destroyed, so MapCatalogue can show it again. When
        /// no set exists, the state call is skipped as well.
        /// </summary>
        public static void MapCatalogueClose()
        {
            //显示目录面板
            if (null != ZwGeoServices.MapCataloguePaletteSet)
            {
                ZwGeoServices.MapCataloguePaletteSet.Visible = false;

                //地图目录关闭的时候设置系统变量，通知C++,MapCatalogue已关闭
                ZwGeoCmdsUtilManaged.SetMCTState(0);
            }

        }

        /// <summary>
        /// This mirrors MapCatalogueClose for the content palette, but reports through SetMCTTState
        /// instead of SetMCTState.
        /// </summary>
        public static void MapContentsClose()
        {
            //关闭地图内容面板
            if (null != ZwGeoServices.MapContentPaletteSet)
            {
                ZwGeoServices.MapContentPaletteSet.Visible = false;
                //地图目录关闭的时候设置系统变量，通知C++,MapContent已关闭
                ZwGeoCmdsUtilManaged.SetMCTTState(0);
            }
        }
        #endregion


        #region 模态命令
        /// <summary>
        /// This is a plain carrier filled by GetGeoGraphicLocationArg from the location dialog.
        /// NorthAngle is 90 unless the dialog sets it. The InScreen flags record a choice to pick
        /// on screen, but the X/Y/Z coordinates and the angle are still copied from the dialog.
        /// </summary>
        public class GeoGraphicLocationArg
        {
            public bool InsertPointInScreen { get; set; }
            public bool NorthAngelInScreen { get; set; }
            public double NorthAngle { get; set; } = 90;
            public double Longitude { get; set; }
            public double Latitude { get; set; }
            public double InsertPointX { get; set; }
            public double InsertPointY { get; set; }
            public double InsertPointZ { get; set; }
            public string CoorSysId { get; set; }

            public double Test { get; set; }
        }

        /// <summary>
        /// 命令桥接类
        /// </summary>
        public static GeoGraphicLocationArg GetGeoGraphicLocationArg()
        {
            // This id is used when the drawing has no GeoLocationData object or the opened object
            // is null.
            string coorId = "3857";
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // The transaction only reads. It is disposed without Commit, which is harmless for a
            // ForRead open.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                ObjectId geoId = GeoLocationData.GetGeoLocationObjId(db);
                if (geoId != ObjectId.Null)//如果找到
                {
                        GeoLocationData geoData = (GeoLocationData)tr.GetObject(geoId, OpenMode.ForRead);
                    if (geoData != null)
                    {
                        coorId = geoData.CoordinateSystem;
                    }
                }
            }

            // The view model is seeded with the drawing's coordinate system id, so the dialog
            // starts from the current setting.
            var vMGeoLocationWindow =new ViewModel.GeoLocationWindow.GeoLocationWindowVM(coorId);
            var wd = new View.GeoLocationWindow()
            {
                DataContext = vMGeoLocationWindow
            };
            // Only an explicit true counts as confirmation. Both false and null make the method
            // return null to its caller.
            bool? bRe = Application.ShowModalWindow(Application.MainWindow.Handle,wd);
            if (bRe == true)
            {
                //准备设置入参
                var re = new GeoGraphicLocationArg();
                var insertPoint = vMGeoLocationWindow.InputInsertPoint;
                re.InsertPointInScreen = insertPoint.SelectInTheScreen;
                re.InsertPointX = insertPoint.X.Value;
                re.InsertPointY = insertPoint.Y.Value;
                re.InsertPointZ = insertPoint.Z.Value;

                var northAngle = vMGeoLocationWindow.InputNorthAngle;
                re.NorthAngelInScreen = northAngle.SelectInTheScreen;
                re.NorthAngle = northAngle.Angle.Value;

                re.Longitude = vMGeoLocationWindow.InputLatitudeAndLongitude.Longitude.Value;
                re.Latitude = vMGeoLocationWindow.InputLatitudeAndLongitude.Latitude.Value;

                // The id comes from the dialog's current selection, so it may differ from the
                // coorId passed in.
                re.CoorSysId = vMGeoLocationWindow.InputCoordinate.Id;
                return re;
            }
            else
                return null;
        }

        /// <summary>
        /// 添加内置地图源到地图目录
        /// </summary>
        public static void AddGeoMap()
        {
            // The platform map configuration is read before the window is built, and the window
            // receives its content.
            PlatformMapConfigContent platformMapConfigContent = PlatformMapConfig.ReadConfig();
            AddMapWindow addMapWindow = new AddMapWindow(platformMapConfigContent);
            Application.ShowModalWindow(Application.MainWindow.Handle, addMapWindow);
        }

        /// <summary>
        /// 地图移除命令
        /// </summary>
        public static bool GeoRemove()
        {
            // Nothing is removed here. The caller gets true only when the user confirms the
            // question.
            if (ViewModel.WindowManager.QuestionMessageWindow(Properties.BelbeRioRes.IDS_GEOREMOVE_QUESTION_LOCALNAME))
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// The user is asked only if the drawing has a geolocation object. Otherwise a message goes
        /// to the command line and false is returned without prompting. The transaction covers just
        /// the lookup.
        /// </summary>
        public static bool MapCSRWindow()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ObjectId geoId = GeoLocationData.GetGeoLocationObjId(db);
                if (geoId.IsNull)//如果没找到
                {
                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    ed.WriteMessage(Properties.BelbeRioRes.IDS_GEO_REMOVE_CS_NOT_FOUND);
                    return false;
                }

            }
            if (ViewModel.WindowManager.QuestionMessageWindow(Properties.BelbeRioRes.IDS_MAPCS_R_QUESTION_LOCALNAME))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加自定义GIS服务命令
        /// </summary>
        public static void AddGeoService()
        {
            // The catalogue palette is created or shown only when adding the custom service
            // reports success.
            if (GISLinkManagePaletteVM.Instance.addCustomServices())
            {
                MapCatalogue();
            }
        }

        public static void MapCS()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The keyword list is space-separated. Any status other than OK, such as a cancel,
            // ends the command without doing anything.
            PromptKeywordOptions pko = new PromptKeywordOptions(Properties.BelbeRioRes.IDS_GEO_MAPCS_COMMAND_TEXT, "Assign Remove");

            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status == PromptStatus.OK)
            {
                string enterStr = pr.StringResult;
                // The comparison is exact and case-sensitive against the listed keyword names that
                // GetKeywords returns in StringResult.
                if (enterStr.Equals("Assign"))
                {
                    VM_SetCoordinate vMSetCoordinate = new VM_SetCoordinate(false);
                    vMSetCoordinate.ShowModalWindow();
                }
                else if (enterStr.Equals("Remove"))
                {
                    Database db = Application.DocumentManager.MdiActiveDocument.Database;

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        ObjectId geoId = GeoLocationData.GetGeoLocationObjId(db);
                        // With no geolocation object, the empty transaction is still committed and
                        // the drawing is left unchanged.
                        if (!geoId.IsNull)//如果找到
                        {
                            if (MessageBoxResult.No == System.Windows.MessageBox.Show(Properties.BelbeRioRes.IDS_GEO_REMOVE_CS_YESNO, "ZWCAD", MessageBoxButton.YesNo, MessageBoxImage.Question))
                            {
                                // Returning inside the using block disposes the transaction
                                // without Commit, so nothing is erased.
                                return;
                            }
                            // The object must be opened ForWrite to be erased. The erase only
                            // takes effect when the transaction commits below.
                            using (GeoLocationData geoLocationData = (GeoLocationData)trans.GetObject(geoId, OpenMode.ForWrite))
                            {
                                geoLocationData.eraseFromDb();
                            }


                        }
                        trans.Commit();
                    }
                }
            }
        }

        public static void SwitchCoordinate()
        {
            VM_SwitchCoordinate vMSwitchCoordinate = new VM_SwitchCoordinate();
            vMSwitchCoordinate.ShowModalWindow();
        }

        #region 加载对应命令的Reactor命令
        /// <summary>
        /// 初始化地图目录的Reactor
        /// </summary>
        public static void InitPaletteRector()
        {
            Reactor.PaletteDocReactor.InitImportLayerDocReactor();
        }
        #endregion

        #region 新建WKT坐标系
        /// <summary>
        /// 新建地理坐标系命令
        /// </summary>
        public static void NewGeoCS()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The two New…CS commands differ only in this flag: false here, and true in NewProjCS.
            VM_NewCoordinate vMNewCoordinate = new VM_NewCoordinate(false);
            if (vMNewCoordinate.ShowModalWindow().Value)
            {
                string wkt = vMNewCoordinate.GetCurrentCSWKT();
                // The WKT is stored under the dialog's Name in the "ZWGIS_CRS" store. Geographic
                // and projected definitions both go into this same store.
                ZwDatabaseHelper.SetCoordinateSystem(wkt, vMNewCoordinate.Name, "ZWGIS_CRS");
                List<string> wkts = ZwDatabaseHelper.GetCoordinateSystem("ZWGIS_CRS");
            }
        }

        /// <summary>
        /// 新建投影坐标系命令
        /// </summary>
        public static void NewProjCS()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            VM_NewCoordinate vMNewCoordinate = new VM_NewCoordinate(true);
            if (vMNewCoordinate.ShowModalWindow().Value)
            {
                string wkt = vMNewCoordinate.GetCurrentCSWKT();
                ZwDatabaseHelper.SetCoordinateSystem(wkt, vMNewCoordinate.Name, "ZWGIS_CRS");
                //测试读取
                List<string> wkts = ZwDatabaseHelper.GetCoordinateSystem("ZWGIS_CRS");
            }
        }



        #endregion
    }
}
