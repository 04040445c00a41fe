/*
 * Maps unit names, as plain strings, to GeoCSUnit values through one static, publicly writable
 * dictionary. A caller turns a name into its enum value by looking it up. Keys are matched exactly
 * and case-sensitively, because the dictionary uses the default string comparer. Several keys
 * share one value, such as "Meter" and "metre per second", so the table cannot be inverted
 * reliably to get a name back from a unit.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.Utility
{
    /// <summary>
    /// Holds only the static lookup table and is never instantiated for state.
    /// </summary>
    class CoordinateSystemUtility
    {
        /// <summary>
        /// Key strings are taken as stored, so "IFoot" yields GeoCSUnit.US_IFoot and not IFoot. A
        /// name that is not a key makes the indexer throw KeyNotFoundException, while TryGetValue
        /// returns false. The collection initializer calls Add for each entry, so adding a
        /// duplicate key here would throw while the type initializes. Because the field is public
        /// and not readonly, other code can replace or edit the table at runtime.
        /// </summary>
        public static Dictionary<string, GeoCSUnit> g_Dic_CSUnit = new Dictionary<string, GeoCSUnit> 
        {
            { "Unknown",   GeoCSUnit.Unknow },
            { "Meter",   GeoCSUnit.IMeter },
            { "metre per second",   GeoCSUnit.IMeter },
            { "Foot",   GeoCSUnit.IFoot },
            { "Inch",   GeoCSUnit.IInch },
            { "IFoot",   GeoCSUnit.US_IFoot },
            { "ClarkeFoot",   GeoCSUnit.IClarkeFoot },
            { "IInch",   GeoCSUnit.US_IInch },
            { "Centimeter",   GeoCSUnit.ICentimeter },
            { "Kilometer",   GeoCSUnit.IKilometer },
            { "Yard",   GeoCSUnit.IYard },
            { "SearsYard",   GeoCSUnit.ISearsYard },
            { "Mile",   GeoCSUnit.IMile },
            { "IYard",   GeoCSUnit.US_IYard },
            { "IMile",   GeoCSUnit.US_IMile },
            { "Knot",   GeoCSUnit.IKnot },
            { "NautM",   GeoCSUnit.INautM },
            { "Lat66",   GeoCSUnit.ILat66 },
            { "Lat83",   GeoCSUnit.ILat83 },
            { "Decimeter",   GeoCSUnit.IDecimeter },
            { "Millimeter",   GeoCSUnit.IMillimeter },
            { "Dekameter",   GeoCSUnit.IDekameter },
            { "Hectometer",   GeoCSUnit.IHectometer },
            { "GermanMeter",   GeoCSUnit.IGermanMeter },
            { "CaGrid",   GeoCSUnit.ICaGrid },
            { "ClarkeChain",   GeoCSUnit.IClarkeChain },
            { "GunterChain",   GeoCSUnit.IGunterChain },
            { "BenoitChain",   GeoCSUnit.IBenoitChain },
            { "SearsChain",   GeoCSUnit.ISearsChain },
            { "ClarkeLink",   GeoCSUnit.IClarkeLink },
            { "GunterLink",   GeoCSUnit.IGunterLink },
            { "BenoitLink",   GeoCSUnit.IBenoitLink },
            { "SearsLink",   GeoCSUnit.ISearsLink },
            { "Rod",   GeoCSUnit.IRod },
            { "Perch",   GeoCSUnit.IPerch },
            { "Pole",   GeoCSUnit.IPole },
            { "Furlong",   GeoCSUnit.IFurlong },
            { "Rood",   GeoCSUnit.IRood },
            { "CapeFoot",   GeoCSUnit.ICapeFoot },
            { "Brealey",   GeoCSUnit.IBrealey },
            { "SearsFoot",   GeoCSUnit.ISearsFoot },
            { "GoldCoastFoot",   GeoCSUnit.IGoldCoastFoot },
            { "MicroInch",   GeoCSUnit.IMicroInch },
            { "IndianYard",   GeoCSUnit.IIndianYard },
            { "IndianFoot",   GeoCSUnit.IIndianFoot },
            { "IndianFt37",   GeoCSUnit.IIndianFt37 },
            { "IndianFt62",   GeoCSUnit.IIndianFt62 },
            { "IndianFt75",   GeoCSUnit.IIndianFt75 },
            { "IndianYd37",   GeoCSUnit.IIndianYd37 },
            { "Decameter",   GeoCSUnit.IDecameter },
            { "InternationalChain",   GeoCSUnit.IInternationalChain },
            { "InternationalLink",   GeoCSUnit.IInternationalLink },
            { "Degree",   GeoCSUnit.Degree },
            { "Grad",   GeoCSUnit.Grad },
            { "Grade",   GeoCSUnit.Grade },
            { "MapInfo",   GeoCSUnit.MapInfo },
            { "Mil",   GeoCSUnit.IMil },
            { "Minute",   GeoCSUnit.Minute },
            { "Radian",   GeoCSUnit.Radian },
            { "Second",   GeoCSUnit.Second },
            { "Decisec",   GeoCSUnit.Decisec },
            { "Centisec",   GeoCSUnit.Centisec },
            { "Millisec",   GeoCSUnit.Millisec },
        };
    }
}
