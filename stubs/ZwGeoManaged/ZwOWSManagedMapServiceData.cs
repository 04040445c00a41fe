// Stands in for the CAD host's GIS module (ZwGeoManaged): the request to a WMS or WMTS map service.
namespace ZwGeoManaged
{
    public class ZwOWSManagedMapServiceData
    {
        internal string Url { get; private set; }
        internal string ServicesType { get; private set; }
        internal string Version { get; private set; }
        internal string UserName { get; private set; }
        internal string Password { get; private set; }
        internal string Key { get; private set; }

        /// <summary>servicesType "WMS" names a WMS service; any other value is read as WMTS.</summary>
        public void Initial(string url, string servicesType, string version, string userName, string password)
        {
            Url = url;
            ServicesType = servicesType;
            Version = version;
            UserName = userName;
            Password = password;
        }

        /// <summary>A key, when set, goes with the request as the query parameter "key".</summary>
        public void SetKey(string key)
        {
            Key = key;
        }
    }
}
