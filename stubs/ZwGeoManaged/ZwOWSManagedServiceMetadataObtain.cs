// Stands in for the CAD host's GIS module (ZwGeoManaged): fetches and reads a map service's capabilities document.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace ZwGeoManaged
{
    public class ZwOWSManagedServiceMetadataObtain
    {
        private ZwOWSManagedLayer _root;

        /// <summary>
        /// Fetches the service's capabilities document over HTTP and reads its layers. False on any
        /// failure: no answer, an answer that is not XML, or a document without layers.
        /// </summary>
        public bool GetMetadataIsSuccess(ZwOWSManagedMapServiceData serviceData)
        {
            _root = null;
            bool isWms = serviceData.ServicesType == "WMS";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(CapabilitiesUrl(serviceData, isWms));
                if (!string.IsNullOrEmpty(serviceData.UserName))
                {
                    string credentials = serviceData.UserName + ":" + serviceData.Password;
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
                }
                var document = new XmlDocument();
                // WMS 1.1.x documents name an external DTD: it is not fetched.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (WebResponse response = request.GetResponse())
                using (XmlReader reader = XmlReader.Create(response.GetResponseStream(), settings))
                {
                    document.Load(reader);
                }
                _root = isWms ? ZwOWSManagedLayer.WmsRoot(document) : ZwOWSManagedLayer.WmtsRoot(document);
            }
            catch (Exception)
            {
                _root = null;
            }
            return _root != null;
        }

        /// <summary>
        /// WMS: the top Layer of the Capability. WMTS: a root whose children are the layers of Contents.
        /// </summary>
        public ZwOWSManagedLayer GetRootLayer()
        {
            return _root;
        }

        /// <summary>The layer as it is imported into a drawing: its title, shown, not dynamic.</summary>
        public ZwOWSManagedLayerData GetLayerData(ZwOWSManagedLayer layer)
        {
            return new ZwOWSManagedLayerData(layer.GetTitle(), layer.GetMapExtents(out string crs));
        }

        /// <summary>
        /// The URL as given when it already names a request (a REQUEST parameter, or a document such as
        /// .../WMTSCapabilities.xml); else with the GetCapabilities request added. The key, when set, is
        /// added as the parameter "key".
        /// </summary>
        private static string CapabilitiesUrl(ZwOWSManagedMapServiceData serviceData, bool isWms)
        {
            string url = serviceData.Url;
            int queryStart = url.IndexOf('?');
            string path = queryStart < 0 ? url : url.Substring(0, queryStart);
            string query = queryStart < 0 ? "" : url.Substring(queryStart + 1);
            bool namesRequest = path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ||
                query.Split('&').Any(p => p.StartsWith("REQUEST=", StringComparison.OrdinalIgnoreCase));

            string added = "";
            if (!namesRequest)
            {
                added = isWms
                    ? "SERVICE=WMS&REQUEST=GetCapabilities&VERSION=" + Uri.EscapeDataString(serviceData.Version ?? "")
                    : "SERVICE=WMTS&REQUEST=GetCapabilities";
            }
            if (!string.IsNullOrEmpty(serviceData.Key))
            {
                added += (added.Length > 0 ? "&" : "") + "key=" + Uri.EscapeDataString(serviceData.Key);
            }
            if (added.Length == 0)
            {
                return url;
            }
            if (queryStart < 0)
            {
                return url + "?" + added;
            }
            return url + (url.EndsWith("?") || url.EndsWith("&") ? "" : "&") + added;
        }
    }
}
