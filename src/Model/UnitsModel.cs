/*
 * Pairs each ZwCAD drawing unit with a localized name and a factor giving its length in meters.
 * The same 21 units appear twice, as a dictionary for lookup by UnitsValue and as an ordered list
 * with Meters first, then Undefined, then the rest. The two tables are filled separately, so a
 * changed factor or name has to be edited in both.
 */
using System.Collections.Generic;
using BelbeRio.Properties;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.Model
{
    public class UnitsModel
    {
        /// <summary>
        /// One US survey foot is 1200/3937 meters, slightly longer than the international foot of
        /// 0.3048 meters used in the tables.
        /// </summary>
        const double USSurveyFeetToMeter = 0.3048006096012192; //!< Mean USSurveyFoot to Meter
        /// <summary>
        /// The inch factors below follow from this: 25.4 millimeters is 0.0254 meters, a mil is a
        /// thousandth of that at 2.54e-05, and a microinch a millionth at 2.54e-08.
        /// </summary>
        const double kMmPerInch = 25.4;                    //!< Millimeters per inch

        public string Name { get; set; }
        /// <summary>
        /// Meters per one unit; multiplying a length in this unit by it gives meters, so 10 feet
        /// times 0.3048 is 3.048 meters.
        /// </summary>
        public double Value { get; set; }
        public UnitsValue UnitCode { get; set; }

        /// <summary>
        /// Leaves UnitCode at the enum's default value, so entries built this way rely on something
        /// else, such as a dictionary key, to tell their unit.
        /// </summary>
        public UnitsModel(string name, double val)
        {
            Name = name;
            Value = val;
        }
        /// <summary>
        /// Used by the list, where each entry must carry its own code because there is no key.
        /// </summary>
        public UnitsModel(UnitsValue unitcode, string name, double val)
        {
            UnitCode = unitcode;
            Name = name;
            Value = val;
        }

        /// <summary>
        /// Lookup by unit code; Undefined maps to 1.0 and so converts like meters. Since every
        /// factor is meters per unit, the ratio of two factors relates the units: 1609.344 / 0.9144
        /// gives 1760 yards per mile. Names are read from the resource strings once, when the
        /// static fields initialize, and are not refreshed later.
        /// </summary>
        public static Dictionary<UnitsValue, UnitsModel> g_dicUnits = new Dictionary<UnitsValue, UnitsModel>()
            {
                { UnitsValue.Undefined,    new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_UNDEFINED,    1.0) },
                { UnitsValue.Inches,       new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_INCHES,       0.0254) },
                { UnitsValue.Feet,         new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_FEET,         0.3048) },
                { UnitsValue.Miles,        new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_MILES,        1609.344) },
                { UnitsValue.Millimeters,  new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_MILLIMETERS,  0.001) },
                { UnitsValue.Centimeters,  new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_CENTIMETERS,  0.01) },
                { UnitsValue.Meters,       new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_METERS,       1.0) },
                { UnitsValue.Kilometers,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_KILOMETERS,   1000.0) },
                { UnitsValue.Microinches,  new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_MICROINCHES,  2.54e-08) },
                { UnitsValue.Mils,         new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_MILS,         2.5399999999999997e-05) },
                { UnitsValue.Yards,        new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_YARDS,        0.9144) },
                { UnitsValue.Angstroms,    new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_ANGSTROMS,    1e-10) },
                { UnitsValue.Nanometers,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_NANOMETERS,   1e-09) },
                { UnitsValue.Microns,      new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_MICRONS,      1e-06) },
                { UnitsValue.Decimeters,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_DECIMETERS,   0.1) },
                { UnitsValue.Dekameters,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_DEKAMETERS,   10.0) },
                { UnitsValue.Hectometers,  new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_HECTOMETERS,  100.0) },
                { UnitsValue.Gigameters,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_GIGAMETERS,   1e+09) },
                { UnitsValue.Astronomical, new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_ASTRONOMICAL, 1.49598e+11) },
                { UnitsValue.Lightyears,   new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_LIGHTYEARS,   9.4605284e+15) },
                { UnitsValue.Parsecs,      new UnitsModel(BelbeRioRes.IDS_GEO_UNIT_PARSECS,      3.08568025e+16) }
            };

        /// <summary>
        /// Ordered list in which Meters leads and Undefined follows; unlike the dictionary entries,
        /// each item carries its UnitCode.
        /// </summary>
        public static List<UnitsModel> g_ListUnits = new List<UnitsModel>()
        {
            new UnitsModel(UnitsValue.Meters,   BelbeRioRes.IDS_GEO_UNIT_METERS, 1.0),
            new UnitsModel(UnitsValue.Undefined,   BelbeRioRes.IDS_GEO_UNIT_UNDEFINED, 1.0),
            new UnitsModel(UnitsValue.Inches,   BelbeRioRes.IDS_GEO_UNIT_INCHES, 0.0254),
            new UnitsModel(UnitsValue.Feet,   BelbeRioRes.IDS_GEO_UNIT_FEET, 0.3048),
            new UnitsModel(UnitsValue.Miles,   BelbeRioRes.IDS_GEO_UNIT_MILES, 1609.344),
            new UnitsModel(UnitsValue.Millimeters,   BelbeRioRes.IDS_GEO_UNIT_MILLIMETERS, 0.001),
            new UnitsModel(UnitsValue.Centimeters,   BelbeRioRes.IDS_GEO_UNIT_CENTIMETERS, 0.01),
            new UnitsModel(UnitsValue.Kilometers,   BelbeRioRes.IDS_GEO_UNIT_KILOMETERS, 1000.0),
            new UnitsModel(UnitsValue.Microinches,   BelbeRioRes.IDS_GEO_UNIT_MICROINCHES, 2.54e-08),
            new UnitsModel(UnitsValue.Mils,   BelbeRioRes.IDS_GEO_UNIT_MILS, 2.5399999999999997e-05),
            new UnitsModel(UnitsValue.Yards,   BelbeRioRes.IDS_GEO_UNIT_YARDS, 0.9144),
            new UnitsModel(UnitsValue.Angstroms,   BelbeRioRes.IDS_GEO_UNIT_ANGSTROMS, 1e-10),
            new UnitsModel(UnitsValue.Nanometers,   BelbeRioRes.IDS_GEO_UNIT_NANOMETERS, 1e-09),
            new UnitsModel(UnitsValue.Microns,   BelbeRioRes.IDS_GEO_UNIT_MICRONS, 1e-06),
            new UnitsModel(UnitsValue.Decimeters,   BelbeRioRes.IDS_GEO_UNIT_DECIMETERS, 0.1),
            new UnitsModel(UnitsValue.Dekameters,   BelbeRioRes.IDS_GEO_UNIT_DEKAMETERS, 10.0),
            new UnitsModel(UnitsValue.Hectometers,   BelbeRioRes.IDS_GEO_UNIT_HECTOMETERS, 100.0),
            new UnitsModel(UnitsValue.Gigameters,   BelbeRioRes.IDS_GEO_UNIT_GIGAMETERS, 1e+09),
            new UnitsModel(UnitsValue.Astronomical,   BelbeRioRes.IDS_GEO_UNIT_ASTRONOMICAL, 1.49598e+11),
            new UnitsModel(UnitsValue.Lightyears,   BelbeRioRes.IDS_GEO_UNIT_LIGHTYEARS, 9.4605284e+15),
            new UnitsModel(UnitsValue.Parsecs,   BelbeRioRes.IDS_GEO_UNIT_PARSECS, 3.08568025e+16)
        };

    }
}
