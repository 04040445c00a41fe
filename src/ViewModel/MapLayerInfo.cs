/*
 * Keeps the shared list of layer tree roots and offers two static helpers: one fetches service
 * metadata for saved connection data and one checks whether a custom name is already used by a
 * root.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using BelbeRio.Model.DataPersistence;
using ZwGeoManaged;



namespace BelbeRio.ViewModel
{
    public class MapLayerInfo
    {
        public static ObservableCollection<LayerTreeRoot> LayerTreeNodeList => _layerTreeNodeList;

        /// <summary>
        /// Initializes the native service data with the URL, type, version, credentials and key,
        /// then requests metadata; returns null if the request fails.
        /// </summary>
        public static  ZwOWSManagedServiceMetadataObtain RequestMapData(CustomServicesSaveData servicesData)
        {
            var mapInfoGetter = new ZwOWSManagedMapServiceData();
            mapInfoGetter.Initial(servicesData.Url, servicesData.ServicesType, servicesData.Version, servicesData.UserName, servicesData.Password);
            mapInfoGetter.SetKey(servicesData.Key);
            var getMetadataReq = new ZwOWSManagedServiceMetadataObtain();
            if (!getMetadataReq.GetMetadataIsSuccess(mapInfoGetter))
            {
                return null;
            }
            return getMetadataReq;
        }

        /// <summary>
        /// Exact, case-sensitive comparison with each root's CustomName; an empty list returns
        /// false.
        /// </summary>
        public static bool IsNameExists(string name)
        {
            foreach(var i in LayerTreeNodeList)
            {
                if(i.CustomName == name)
                {
                    return true;
                }
            }
            return false;
        }

        private   static ObservableCollection<LayerTreeRoot>  _layerTreeNodeList = new ObservableCollection<LayerTreeRoot>();
    }
}
