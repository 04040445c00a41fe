/*
 * Keeps the view model's current-document layer list in step with the active drawing. It registers
 * handlers for document activation and deactivation and for document windows being floated or
 * docked, then fills the list once straight away. On activation the list is cleared and rebuilt
 * from ZwOWSManagedMapData.GetLayerList, copying each layer's title, show status and dynamic
 * status. Before deactivation the list is emptied.
 */
using ZwSoft.ZwCAD.ApplicationServices;

namespace BelbeRio.Reactor
{
    public class PaletteDocReactor
    {
        /// <summary>
        /// Needs an active document, since it reads MdiActiveDocument's Database. Each call adds
        /// the handlers again, so it should run once.
        /// </summary>
        public static void InitImportLayerDocReactor()
        {
            ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += new ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentToBeDeactivated);

            // Floating or docking a document window reuses the activation handler, so the layer
            // list is rebuilt then too.
            ZwSoft.ZwCAD.ApplicationServices.Application.DocumentWindowCollection.DocumentWindowFloated += new ZwSoft.ZwCAD.ApplicationServices.MultiDocWindowFloatedEventHandler(DocumentManager_DocumentActivated);
            ZwSoft.ZwCAD.ApplicationServices.Application.DocumentWindowCollection.DocumentWindowDocked += new ZwSoft.ZwCAD.ApplicationServices.MultiDocWindowDockedEventHandler(DocumentManager_DocumentActivated);

            ZwSoft.ZwCAD.DatabaseServices.Database db = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // Fills the list for the document already active, because DocumentActivated fires only
            // on later switches.
            DocumentManager_DocumentActivated(null, null);
        }

        /// <summary>
        /// Both parameters are ignored, which is why the direct call can pass null for each.
        /// </summary>
        private static void DocumentManager_DocumentActivated(object sender, System.EventArgs e)
        {
            System.Collections.Generic.List<ZwGeoManaged.ZwOWSManagedLayerData> layerInfo = ZwGeoManaged.ZwOWSManagedMapData.GetLayerList();
            // Clearing first keeps layers from the previous document out of the list and prevents
            // duplicates when several events fire.
            ViewModel.ImportedLayers.CurrDocLayerInfoList.Clear();
            foreach (var layer in layerInfo)
            {
                ViewModel.ImportedLayerInfo info = new ViewModel.ImportedLayerInfo(layer.GetLayerTitle(), layer);
                info.Visibility = layer.GetLayerShowStatus();
                info.IsDynamic = layer.GetLayerDynamicStatus();
                ViewModel.ImportedLayers.CurrDocLayerInfoList.Add(info);
            }
        }

        private static void DocumentManager_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            ViewModel.ImportedLayers.CurrDocLayerInfoList.Clear();
        }
    }
}
