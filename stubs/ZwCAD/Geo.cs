// Stands in for the CAD host's .NET API: coordinate systems and the drawing's geolocation
// (ZwSoft.ZwCAD.DatabaseServices). A small catalogue of real systems; conversion between geographic
// systems and Mercator_Auxiliary_Sphere (spherical Web Mercator) ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using ZwSoft.ZwCAD.Geometry;

namespace ZwSoft.ZwCAD.DatabaseServices
{
    /// <summary>
    /// Reads and writes WKT with a small hand-written parser. It converts only between geographic
    /// systems and Web Mercator, with no datum shift. Catalogue lookups, categories and CreateAll
    /// see just three systems, and custom systems are kept in a JSON file rather than in the host's
    /// coordinate system library.
    /// </summary>
    public enum GeoCSType
    {
        All = 0,
        Geographic = 1,
        Projected = 2,
        Custom = 3,
        kGeoProjectedCS = Projected,
    }

    public enum CoordinateType { Local = 1, Grid = 2, Projected = 3, Geographic = 4 }

    public enum GeoCSUnit
    {
        Unknow = 0, IMeter, IFoot, IInch, US_IFoot, IClarkeFoot, US_IInch, ICentimeter, IKilometer, IYard,
        ISearsYard, IMile, US_IYard, US_IMile, IKnot, INautM, ILat66, ILat83, IDecimeter, IMillimeter,
        IDekameter, IHectometer, IGermanMeter, ICaGrid, IClarkeChain, IGunterChain, IBenoitChain, ISearsChain,
        IClarkeLink, IGunterLink, IBenoitLink, ISearsLink, IRod, IPerch, IPole, IFurlong, IRood, ICapeFoot,
        IBrealey, ISearsFoot, IGoldCoastFoot, IMicroInch, IIndianYard, IIndianFoot, IIndianFt37, IIndianFt62,
        IIndianFt75, IIndianYd37, IDecameter, IInternationalChain, IInternationalLink,
        Degree = 1001, Grad, Grade, MapInfo, IMil, Minute, Radian, Second, Decisec, Centisec, Millisec,
    }

    public class GeoDatum
    {
        public GeoDatum(string name, string desc) { this.name = name; this.desc = desc; }
        public string name { get; }
        public string desc { get; }
    }

    public class GeoEllipsoid
    {
        /// <summary>flatteningRatio is the inverse flattening, a / (a - b), as WKT writes it.</summary>
        public GeoEllipsoid(string name, string desc, double equatorialRadius, double polarRadius, double flatteningRatio, double eccentricity)
        {
            this.name = name; this.desc = desc; this.equatorialRadius = equatorialRadius;
            this.polarRadius = polarRadius; this.flatteningRatio = flatteningRatio;
        }
        public string name { get; }
        public string desc { get; }
        public double equatorialRadius { get; }
        public double polarRadius { get; }
        public double flatteningRatio { get; }
    }

    public class GeoProjectionParameter
    {
        public GeoProjectionParameter(string name, double value) { Name = name; Value = value; }
        public string Name { get; }
        public double Value { get; }
    }

    /// <summary>
    /// A coordinate system: one of the catalogue's (found by Id or EPSG code) or a custom one built
    /// from WKT text.
    /// </summary>
    public class GeoCoordinateSystem
    {
        private double[] _area = { -180, -90, 180, 90 }; // west, south, east, north
        private string _geoUnitName = "Degree";
        private double _geoUnitScale = 0.0174532925199433;
        private List<GeoProjectionParameter> _parameters = new List<GeoProjectionParameter>();

        /// <summary>The system's name; the WKT's root name, and the name AddToCustomCoordinate saves it under.</summary>
        public string Id { get; set; }
        public string Name { get; private set; }
        public string Code { get; private set; } = "";
        public string AuthName { get; private set; } = "";
        public string CatMajor { get; private set; } = "";
        public GeoCSType Type { get; private set; }
        public string GeoCSName { get; private set; }
        public string StringUnit { get; private set; }
        public GeoCSUnit Unit { get; set; }
        public double UnitScale { get; set; }
        public string Primem { get; set; } = "Greenwich";
        public double PositiveLongitude { get; set; }
        public GeoDatum Datum { get; set; }
        public GeoEllipsoid Ellipsoid { get; set; }
        public string ProjectionCode { get; private set; } = "";

        public GeoProjectionParameter[] GetProjectionParameters(bool includeSpecialParams) => _parameters.ToArray();

        private static readonly string[] CatalogueWkt =
        {
            "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]",
            "PROJCS[\"WGS_1984_Web_Mercator_Auxiliary_Sphere\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Mercator_Auxiliary_Sphere\"],PARAMETER[\"False_Easting\",0.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",0.0],PARAMETER[\"Standard_Parallel_1\",0.0],PARAMETER[\"Auxiliary_Sphere_Type\",0.0],UNIT[\"Meter\",1.0]]",
            "GEOGCS[\"GCS_China_Geodetic_Coordinate_System_2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]",
        };

        /// <summary>The catalogue: WGS 84, Web Mercator and CGCS2000, with their EPSG names, codes and areas.</summary>
        internal static List<GeoCoordinateSystem> Catalogue() => new List<GeoCoordinateSystem>
        {
            FromWkt(CatalogueWkt[0]).Describe("WGS 84", "4326", "World", -180, -90, 180, 90),
            FromWkt(CatalogueWkt[1]).Describe("WGS 84 / Pseudo-Mercator", "3857", "World", -180, -85.06, 180, 85.06),
            FromWkt(CatalogueWkt[2]).Describe("China Geodetic Coordinate System 2000", "4490", "China", 73.62, 16.7, 134.77, 53.56),
        };

        private GeoCoordinateSystem Describe(string name, string code, string category, double west, double south, double east, double north)
        {
            Name = name; Code = code; AuthName = "EPSG"; CatMajor = category;
            _area = new[] { west, south, east, north };
            return this;
        }

        /// <summary>
        /// The catalogue system whose Id or code is text, or a custom system built from WKT text
        /// (GEOGCS[...] or PROJCS[...]); null for anything else.
        /// </summary>
        public static GeoCoordinateSystem Create(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            GeoCoordinateSystem cs = Catalogue().FirstOrDefault(c => c.Id == text || c.Code == text);
            if (cs != null) return cs;
            // A custom system saved with AddToCustomCoordinate is found by its name too.
            text = ReadCustomEntries(out _).FirstOrDefault(e => e.Name == text)?.Content ?? text;
            try
            {
                cs = FromWkt(text);
                cs.CatMajor = "Custom";
                return cs;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>The catalogue systems whose area holds the point (X longitude, Y latitude).</summary>
        public static GeoCoordinateSystem[] CreateAll(Point3d point) =>
            Catalogue().Where(c => point.X >= c._area[0] && point.Y >= c._area[1] && point.X <= c._area[2] && point.Y <= c._area[3]).ToArray();

        /// <summary>The system as WKT (ESRI style), from its current values.</summary>
        internal string WKT
        {
            get
            {
                var inv = CultureInfo.InvariantCulture;
                // A Unit set apart from StringUnit is written by its own name.
                string unit = Unit == GeoCSUnit.Unknow || Unit == UnitOf(StringUnit) ? StringUnit : Unit.ToString();
                string geo = string.Format(inv, "GEOGCS[\"{0}\",DATUM[\"{1}\",SPHEROID[\"{2}\",{3},{4}]],PRIMEM[\"{5}\",{6}],UNIT[\"{7}\",{8}]]",
                    Type == GeoCSType.Projected ? GeoCSName : Id, Datum.name, Ellipsoid.name, Ellipsoid.equatorialRadius, Ellipsoid.flatteningRatio,
                    Primem, PositiveLongitude, Type == GeoCSType.Projected ? _geoUnitName : unit, Type == GeoCSType.Projected ? _geoUnitScale : UnitScale);
                if (Type != GeoCSType.Projected) return geo;
                var sb = new StringBuilder();
                sb.AppendFormat(inv, "PROJCS[\"{0}\",{1},PROJECTION[\"{2}\"],", Id, geo, ProjectionCode);
                foreach (var p in _parameters) sb.AppendFormat(inv, "PARAMETER[\"{0}\",{1}],", p.Name, p.Value);
                sb.AppendFormat(inv, "UNIT[\"{0}\",{1}]]", unit, UnitScale);
                return sb.ToString();
            }
        }

        [DataContract]
        private class CustomEntry
        {
            [DataMember(Order = 0)] public string Name { get; set; }
            [DataMember(Order = 1)] public string Content { get; set; }
        }

        /// <summary>
        /// Appends {Name, Content} (Name the Id, Content the WKT) to CustomCoordinateSystem.json in the GIS
        /// module's config folder: ZWGEO_CONFIG_DIR when set, else this assembly's folder.
        /// </summary>
        public void AddToCustomCoordinate()
        {
            List<CustomEntry> entries = ReadCustomEntries(out string path);
            entries.Add(new CustomEntry { Name = Id, Content = WKT });
            using (var stream = File.Create(path))
            {
                new DataContractJsonSerializer(typeof(List<CustomEntry>)).WriteObject(stream, entries);
            }
        }

        private static List<CustomEntry> ReadCustomEntries(out string path)
        {
            string dir = Environment.GetEnvironmentVariable("ZWGEO_CONFIG_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.GetDirectoryName(typeof(GeoCoordinateSystem).Assembly.Location);
            path = Path.Combine(dir, "CustomCoordinateSystem.json");
            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    if (stream.Length > 0) return (List<CustomEntry>)new DataContractJsonSerializer(typeof(List<CustomEntry>)).ReadObject(stream);
                }
            }
            return new List<CustomEntry>();
        }

        /// <summary>Builds a system from GEOGCS[...] or PROJCS[...] text; FormatException if it is neither.</summary>
        private static GeoCoordinateSystem FromWkt(string text)
        {
            WktNode root = WktNode.Parse(text);
            WktNode geo = root.Keyword == "PROJCS" ? root.Child("GEOGCS") : root.Keyword == "GEOGCS" ? root : null;
            WktNode datum = geo?.Child("DATUM");
            WktNode spheroid = datum?.Child("SPHEROID");
            if (spheroid == null) throw new FormatException("Not a coordinate system");
            double a = spheroid.Number(1), invf = spheroid.Number(2);
            var cs = new GeoCoordinateSystem
            {
                Id = root.Text(0),
                Name = root.Text(0),
                GeoCSName = geo.Text(0),
                Datum = new GeoDatum(datum.Text(0), datum.Text(0)),
                Ellipsoid = new GeoEllipsoid(spheroid.Text(0), spheroid.Text(0), a, invf == 0 ? a : a * (1 - 1 / invf), invf,
                    invf == 0 ? 0 : Math.Sqrt(2 / invf - 1 / (invf * invf))),
                Type = root.Keyword == "PROJCS" ? GeoCSType.Projected : GeoCSType.Geographic,
            };
            WktNode primem = geo.Child("PRIMEM");
            if (primem != null) { cs.Primem = primem.Text(0); cs.PositiveLongitude = primem.Number(1); }
            WktNode geoUnit = geo.Child("UNIT");
            if (geoUnit != null) { cs._geoUnitName = geoUnit.Text(0); cs._geoUnitScale = geoUnit.Number(1); }
            WktNode unit = root.Child("UNIT");
            cs.StringUnit = unit?.Text(0) ?? cs._geoUnitName;
            cs.UnitScale = unit != null ? unit.Number(1) : cs._geoUnitScale;
            cs.Unit = UnitOf(cs.StringUnit);
            if (cs.Type == GeoCSType.Projected)
            {
                cs.ProjectionCode = root.Child("PROJECTION")?.Text(0) ?? "";
                cs._parameters = root.Children("PARAMETER").Select(p => new GeoProjectionParameter(p.Text(0), p.Number(1))).ToList();
            }
            return cs;
        }

        private static GeoCSUnit UnitOf(string name) =>
            Enum.TryParse(name, true, out GeoCSUnit u) ? u : Enum.TryParse("I" + name, true, out u) ? u : GeoCSUnit.Unknow;

        /// <summary>One WKT element: KEYWORD[value, ...], each value quoted text, a number or an element.</summary>
        private class WktNode
        {
            public string Keyword;
            public readonly List<object> Values = new List<object>();

            public WktNode Child(string keyword) => Children(keyword).FirstOrDefault();
            public IEnumerable<WktNode> Children(string keyword) => Values.OfType<WktNode>().Where(n => n.Keyword == keyword);
            public string Text(int index) => index < Values.Count ? Values[index] as string : null;
            public double Number(int index) =>
                index < Values.Count && Values[index] is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                    ? d : 0;

            public static WktNode Parse(string text)
            {
                int pos = 0;
                WktNode node = ParseNode(text.Trim(), ref pos);
                if (pos != text.Trim().Length) throw new FormatException("Text after the WKT");
                return node;
            }

            private static WktNode ParseNode(string s, ref int pos)
            {
                int start = pos;
                while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_')) pos++;
                if (pos == start || pos >= s.Length || (s[pos] != '[' && s[pos] != '(')) throw new FormatException("Expected KEYWORD[");
                var node = new WktNode { Keyword = s.Substring(start, pos - start).ToUpperInvariant() };
                pos++;
                while (true)
                {
                    while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                    if (pos >= s.Length) throw new FormatException("Unclosed bracket");
                    if (s[pos] == '"')
                    {
                        int end = s.IndexOf('"', pos + 1);
                        if (end < 0) throw new FormatException("Unclosed quote");
                        node.Values.Add(s.Substring(pos + 1, end - pos - 1));
                        pos = end + 1;
                    }
                    else if (char.IsLetter(s[pos]))
                    {
                        node.Values.Add(ParseNode(s, ref pos));
                    }
                    else
                    {
                        int begin = pos;
                        while (pos < s.Length && s[pos] != ',' && s[pos] != ']' && s[pos] != ')') pos++;
                        node.Values.Add(s.Substring(begin, pos - begin).Trim());
                    }
                    while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
                    if (pos >= s.Length) throw new FormatException("Unclosed bracket");
                    if (s[pos] == ',') { pos++; continue; }
                    if (s[pos] == ']' || s[pos] == ')') { pos++; return node; }
                    throw new FormatException("Expected , or ]");
                }
            }
        }
    }

    /// <summary>The catalogue's systems grouped by category.</summary>
    public class GeoCoordinateSystemCategory
    {
        private readonly List<GeoCoordinateSystem> _systems;
        private GeoCoordinateSystemCategory(List<GeoCoordinateSystem> systems) { _systems = systems; }

        public int NumOfCoordinateSystem() => _systems.Count;
        public GeoCoordinateSystem getCoordinateSystemAt(int index) => _systems[index];

        public static GeoCoordinateSystemCategory[] createAll() =>
            GeoCoordinateSystem.Catalogue().GroupBy(c => c.CatMajor).Select(g => new GeoCoordinateSystemCategory(g.ToList())).ToArray();
    }

    /// <summary>
    /// Converts points between geographic systems (longitude, latitude as they stand) and systems
    /// projected by Mercator_Auxiliary_Sphere (spherical Web Mercator).
    /// </summary>
    public class GeoCoordinateSystemTransformer
    {
        private const double R = 6378137.0;
        private readonly GeoCoordinateSystem _from, _to;
        private GeoCoordinateSystemTransformer(GeoCoordinateSystem from, GeoCoordinateSystem to) { _from = from; _to = to; }

        /// <summary>A transformer between two systems named by Id or code; null unless both can be converted.</summary>
        public static GeoCoordinateSystemTransformer Create(string sourceCoordinateSystemId, string targetCoordinateSystemId)
        {
            GeoCoordinateSystem from = GeoCoordinateSystem.Create(sourceCoordinateSystemId);
            GeoCoordinateSystem to = GeoCoordinateSystem.Create(targetCoordinateSystemId);
            return Known(from) && Known(to) ? new GeoCoordinateSystemTransformer(from, to) : null;
        }

        private static bool Known(GeoCoordinateSystem cs) =>
            cs != null && (cs.Type != GeoCSType.Projected || cs.ProjectionCode == "Mercator_Auxiliary_Sphere");

        public Point3d transformPoint(Point3d point) => Transform(point, _from, _to);

        internal static Point3d Transform(Point3d p, GeoCoordinateSystem from, GeoCoordinateSystem to)
        {
            if (!Known(from) || !Known(to)) throw new Runtime.Exception("No transformation from " + from?.Id + " to " + to?.Id);
            // Two systems of the same type pass the point through unchanged, so WGS 84 to
            // CGCS2000, or one Web Mercator system to another, gives the input back; the host
            // applies the datum or projection change.
            if (from.Type == to.Type) return p;
            if (to.Type == GeoCSType.Projected)
            {
                if (Math.Abs(p.Y) >= 90) throw new Runtime.Exception("Latitude out of range");
                // The projection's PARAMETER values (false easting, central meridian and the rest)
                // are not read, so they shift nothing here, unlike the host.
                return new Point3d(R * p.X * Math.PI / 180, R * Math.Log(Math.Tan(Math.PI / 4 + p.Y * Math.PI / 360)), p.Z);
            }
            return new Point3d(p.X / R * 180 / Math.PI, (2 * Math.Atan(Math.Exp(p.Y / R)) - Math.PI / 2) * 180 / Math.PI, p.Z);
        }
    }

    /// <summary>
    /// The drawing's geolocation: the design point (drawing coordinates) sits at the reference point
    /// (coordinates of CoordinateSystem).
    /// </summary>
    public class GeoLocationData : DBObject
    {
        private static readonly double[] MetersPerUnit =
        {
            1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000, 2.54e-8, 2.54e-5, 0.9144, 1e-10, 1e-9, 1e-6, 0.1, 10,
            100, 1e9, 1.495978707e11, 9.4607304725808e15, 3.0856775814913673e16,
        };

        private static readonly GeoCoordinateSystem LonLat = ZwSoft.ZwCAD.DatabaseServices.GeoCoordinateSystem.Create("4326");

        public string CoordinateSystem { get; set; }
        public ObjectId BlockId { get; set; }
        public Point3d DesignPoint { get; set; }
        public Point3d ReferencePoint { get; set; }
        public Vector2d NorthDirection { get; set; } = new Vector2d(0, 1);
        public double NorthDirectionRad => NorthDirection.Angle;
        public UnitsValue HorizontalUnits { get; set; } = UnitsValue.Meters;
        public UnitsValue VerticalUnits { get; set; } = UnitsValue.Meters;
        public double VerticalUnitsScale => MetersPerUnit[(int)VerticalUnits];
        public CoordinateType CoordType { get; set; } = CoordinateType.Local;

        /// <summary>Nothing to rebuild here: TransformToLonLatAlt reads the current values.</summary>
        public void UpdateTransformationMatrix() { }

        /// <summary>
        /// Adds the object to the database of its block (BlockId), in place of the geolocation the
        /// drawing had: a drawing has one.
        /// </summary>
        public ObjectId postToDb()
        {
            ObjectId old = GetGeoLocationObjId(BlockId.Database);
            if (!old.IsNull) ((GeoLocationData)old.GetObject(OpenMode.ForWrite)).eraseFromDb();
            BlockId.Database.Add(this);
            return Id;
        }

        public void eraseFromDb() { Erase(); }

        /// <summary>The drawing's geolocation object, or ObjectId.Null when it has none.</summary>
        public static ObjectId GetGeoLocationObjId(Database db) =>
            db.Objects.OfType<GeoLocationData>().Select(g => g.Id).FirstOrDefault();

        /// <summary>
        /// The point moved from the design point to the reference point, then converted from
        /// CoordinateSystem to longitude, latitude and altitude (EPSG 4326).
        /// </summary>
        public Point3d TransformToLonLatAlt(Point3d point)
        {
            // Only the offset from the design point is applied. NorthDirection, HorizontalUnits
            // and CoordType are not read, whereas the host rotates by the north direction and
            // scales by the units before converting.
            Point3d cs = ReferencePoint + (point - DesignPoint);
            return GeoCoordinateSystemTransformer.Transform(cs, ZwSoft.ZwCAD.DatabaseServices.GeoCoordinateSystem.Create(CoordinateSystem), LonLat);
        }
    }
}
