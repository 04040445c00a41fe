/*
 * Represents the supported map service kinds, WMS and WMTS, as singletons behind IServicesType,
 * each giving its name, default version, allowed versions and sample URLs. ServicesTypeEnum
 * exposes the two instances and maps a name string back to its instance, and ServicesTypeConverter
 * turns an instance into its name for WPF bindings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace BelbeRio.Model
{
    public interface IServicesType
    {
        string GetName();
        string GetDefaultVersion();
        IList<string> GetVersionList();
        IList<string> GetExampleUrlList();
    }

    public class ServicesTypeEnum
    {
        public static IServicesType WMS = WMSType.Instance;
        public static IServicesType WMTS = WMTSType.Instance;
        /// <summary>
        /// Compares with case-sensitive string equality, so "wms" or null gives null rather than a
        /// type.
        /// </summary>
        public static IServicesType Get(string type)
        {
            if(type == WMS.GetName())
            {
                return WMS;
            }
            else if(type == WMTS.GetName())
            {
                return WMTS; 
            }
            return null;
        }
    }

    public class WMSType : IServicesType
    {
        private WMSType()
        {

        }

        /// <summary>
        /// The private constructor plus this static field keep one shared instance, so types can be
        /// compared by reference.
        /// </summary>
        public static IServicesType Instance = new WMSType();

        public string GetName()
        {
            return "WMS";
        }

        public string GetDefaultVersion()
        {
            return "1.3.0";
        }

        /// <summary>
        /// Builds a new list on each call, so a caller changing it affects nothing else; the
        /// default version 1.3.0 is its last entry.
        /// </summary>
        public IList<string> GetVersionList()
        {
            return new List<string>{"1.0.0", "1.1.0", "1.1.1", "1.3.0"};
        }

        /// <summary>
        /// Sample strings only; nothing here parses or checks them.
        /// </summary>
        public IList<string> GetExampleUrlList()
        {
            return new List<string> { "http://www.myserver.com/arcgis/services mymap MapServer wMSServer?",
                                      "http://www.example.com/servlet/com.esri.wms.Esrimap?ServiceName =Name&" };
        }
    }

    public class WMTSType : IServicesType
    {
        private WMTSType()
        {

        }
        public static IServicesType Instance = new WMTSType();
        public string GetName()
        {
            return "WMTS";
        }

        public string GetDefaultVersion()
        {
            return "1.0.0";
        }

        public IList<string> GetVersionList()
        {
            return new List<string> { "1.0.0"};
        }

        public IList<string> GetExampleUrlList()
        {
            return new List<string> { "http://myserver/arcgis/rest/services/mymap/MapServer WMTS/1.0.0/WMTSCapabilities.xml",
                                      "http://www.myserver.com/maps.cgi?" };
        }
    }



    /// <summary>
    /// One-way converter: anything that is not an IServicesType, null included, shows as null, and
    /// ConvertBack always returns null, so edits cannot flow back to the source.
    /// </summary>
    public class ServicesTypeConverter : IValueConverter 
    {
        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if(value is IServicesType item)
            {
                return item.GetName();
            }
            return null;
        }

        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
