/*
 * Root object of the platform map configuration file; Version keeps "1.0.0" when the JSON omits
 * it, while both collections stay null.
 */
using System;
using System.Collections.Generic;

namespace BelbeRio.Model.DataPersistence
{
    public class PlatformMapConfigContent
    {
        public string Version { get; set; } = "1.0.0";
        public IDictionary<string, PlatformMapType> PlatformMapTypeDictionary { get; set; }
        public IList<PlatformMapInfo> PlatformMapInfoList { get; set; }
    }
}
