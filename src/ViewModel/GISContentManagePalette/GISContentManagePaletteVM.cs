/*
 * Backs the palette that lists the GIS layers already imported into the current drawing, through
 * one shared instance whose commands remove a layer, capture it as an image, or zoom to it. The
 * list is not stored here: ImportedLayerList reads ImportedLayers.CurrDocLayerInfoList on every
 * get, so bindings see whatever that collection holds at the moment. Each command first checks
 * that the drawing is in model space, and when it is not, it shows a localized error box instead
 * of acting.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BelbeRio.Model;
using System.Collections.ObjectModel;
using ZwSoft.ZwCAD.Windows;
using System.Windows;

using ZwGeoManaged;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.ViewModel.GISContentManagePalette
{
    public class GISContentManagePaletteVM : ViewModelBase
    {
        private ImportedLayerInfo _selectedLayerInfo = null;

        /// <summary>
        /// Private so that the static Instance is the only object of this type; the three commands
        /// exist before any view can bind to them.
        /// </summary>
        private GISContentManagePaletteVM()
        {
            RemoveCommand = new RelayCommand<ImportedLayerInfo>(remove);
            // Each command takes the row's ImportedLayerInfo as its parameter and does no null
            // check on it.
            AreaCaptureCommand = new RelayCommand<ImportedLayerInfo>(capture);
            ZoomToCommand = new RelayCommand<ImportedLayerInfo>(zoomTo);
        }

        public static GISContentManagePaletteVM Instance = new GISContentManagePaletteVM();

        public ObservableCollection<ImportedLayerInfo> ImportedLayerList { get { return ImportedLayers.CurrDocLayerInfoList; } }
        
        public RelayCommand<ImportedLayerInfo> RemoveCommand { get; }

        public RelayCommand<ImportedLayerInfo> AreaCaptureCommand { get; }

        public RelayCommand<ImportedLayerInfo> ZoomToCommand { get; }
        
        private void remove(ImportedLayerInfo importedLayerInfo)
        {
            if (!ZwGeoManaged.ZwGeoCmdsUtilManaged.IsInModelSpace())
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                return;
            }
            ZwGeoManaged.ZwOWSManagedMapData.RemoveLayer(importedLayerInfo.LayerData);
        }

        private void capture(ImportedLayerInfo imported)
        {
            if (!ZwGeoManaged.ZwGeoCmdsUtilManaged.IsInModelSpace())
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                return;
            }

            if (!ZwGeoManaged.ZwGeoCmdsUtilManaged.IsTopDownView())
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_TOPVIEW_LOCALNAME);
                return;
            }

            // A hidden layer is refused only after the model-space and top-down view checks have
            // passed, so those two messages take priority.
            if (!imported.Visibility)
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_INVISIBLE_LOCALNAME);
                return;
            }

            // Builds a command-line script: the command name, a newline that ends it, then the
            // layer name as the next input. For a layer named Roads the string is
            // "GEOMAPIMAGE\nRoads\n".
            string command = "GEOMAPIMAGE\n";
            command += imported.LayerName;
            command += "\n";
            // The string is queued on the current document's command line, so capture returns
            // before the command has run.
            ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.SendStringToExecute(command, true, false, true);
        }

        private void zoomTo(ImportedLayerInfo importedLayerInfo)
        {
            if (!ZwGeoManaged.ZwGeoCmdsUtilManaged.IsInModelSpace())
            {
                WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                return;
            }

            ZwGeoManaged.ZwOWSMapManager.ZoomToLayer(importedLayerInfo.LayerData);
        }

        /// <summary>
        /// Two-way selection; Set raises PropertyChanged only when the value actually changes.
        /// </summary>
        public ImportedLayerInfo SelectedLayerInfo
        {
            get { return _selectedLayerInfo; }
            set { Set(ref _selectedLayerInfo, value); }
        }
    }
}
