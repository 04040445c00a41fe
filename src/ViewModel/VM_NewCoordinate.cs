/*
 * Backs the dialog for defining a new geographic or projected coordinate system and turns the
 * entered values into WKT text. Choosing a name from one of the lists fills the dependent numeric
 * fields: a geographic system name fills all of its parts, and a unit, prime meridian or datum
 * name pulls its number out of that item's WKT. GetCurrentCSWKT fills the GEOGCS template and, for
 * a projected system, wraps it in the PROJCS template with the projection parameters. The
 * constructor creates and binds the window; OK and Cancel set its DialogResult and close it.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BelbeRio.Model;
using BelbeRio.Utility;


namespace BelbeRio.ViewModel
{
    public class VM_NewCoordinate : BaseViewModel
    {
        private string _name;
        private string _title;
        private bool _isProjection;

        /// <summary>
        /// The name setters below look up their item in these lists by case-insensitive name and
        /// read the item's wkt.
        /// </summary>
        public ObservableCollection<CSAttributeModel> LinearUnitList { set; get; } = new ObservableCollection<CSAttributeModel>();
        public ObservableCollection<ProjectionModel> ProjectionList { set; get; } = new ObservableCollection<ProjectionModel>();
        public ObservableCollection<CSAttributeModel> GeoCSList { set; get; } = new ObservableCollection<CSAttributeModel>();
        public ObservableCollection<CSAttributeModel> AngleUnitList { set; get; } = new ObservableCollection<CSAttributeModel>();
        public ObservableCollection<CSAttributeModel> PrimemList { set; get; } = new ObservableCollection<CSAttributeModel>();
        public ObservableCollection<CSAttributeModel> DatumList { set; get; } = new ObservableCollection<CSAttributeModel>();
        public ObservableCollection<ProjectionParaModel> ProjectionParas { set; get; } = new ObservableCollection<ProjectionParaModel>();

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
        public bool IsProjection 
        {
            get => _isProjection;
            set
            {
                _isProjection = value;
                RaisePropertyChanged("IsProjection");
            }
        }
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string GeoCSName 
        { 
            get => _geoCSName; 
            set
            {
                _geoCSName = value;
                // With no match, only the name changes and every other field keeps its value.
                var selectItem = GeoCSList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (selectItem != null)
                {
                    var geoCSModel = new GeoCSModel(selectItem.wkt);
                    // Each name setter here also derives numbers from its own list, but the
                    // assignments that follow overwrite them, so the values from the selected
                    // system's WKT win. For example, AngleUnit sets RadianPerUnit from
                    // AngleUnitList, and the next line then replaces it with
                    // geoCSModel.RadianPerUnit.
                    AngleUnit = geoCSModel.AngleUnit;
                    RadianPerUnit = geoCSModel.RadianPerUnit;
                    Primem = geoCSModel.Primem;
                    PositiveLongitude = geoCSModel.PositiveLongitude;
                    Datum = geoCSModel.Datum;
                    SpheroId = geoCSModel.SpheroId;
                    LongHalfAxis = geoCSModel.LongHalfAxis;
                    ShortHalfAxis = geoCSModel.ShortHalfAxis;
                    Oblateness = geoCSModel.Oblateness;
                    LinearUnit = geoCSModel.LinearUnit;
                }
                RaisePropertyChanged("GeoCSName");
            }
        }
        public string AngleUnit 
        { 
            get => _angleUnit; 
            set
            {
                _angleUnit = value;
                RaisePropertyChanged("AngleUnit");
                if (AngleUnitList is null) return;
                var selectItem = AngleUnitList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (selectItem != null)
                {
                    double value2;
                    // Strips the UNIT prefix built from the name, and every closing bracket,
                    // leaving the number: UNIT["Degree",0.0174532925199433] gives
                    // 0.0174532925199433. Replace is case-sensitive, so if value differs in case
                    // from the name inside the wkt, the prefix stays, TryParse fails and
                    // RadianPerUnit becomes 0.
                    double.TryParse(selectItem.wkt.Replace("UNIT[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value2);
                    RadianPerUnit = value2;
                }
            }
        }
        public double RadianPerUnit
        {
            get => _radianPerUnit;
            set
            {
                _radianPerUnit = value;
                RaisePropertyChanged("RadianPerUnit");
            }
        }
        public string Primem
        {
            get => _primem;
            set
            {
                _primem = value;
                RaisePropertyChanged("Primem");
                if (PrimemList is null)
                {
                    return;
                }
                var selectItem = PrimemList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (selectItem != null)
                {
                    double value2;
                    // Same stripping as for units: PRIMEM["Greenwich",0] gives 0, and a failed
                    // parse also sets PositiveLongitude to 0.
                    double.TryParse(selectItem.wkt.Replace("PRIMEM[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value2);
                    PositiveLongitude = value2;
                }
            }
        }
        public double PositiveLongitude
        {
            get => _positiveLongitude;
            set
            {
                _positiveLongitude = value;
                RaisePropertyChanged("PositiveLongitude");
            }
        }
        public string Datum
        {
            get => _datum;
            set
            {
                _datum = value;
                RaisePropertyChanged("Datum");
                if (DatumList is null) return;
                var selectItem = DatumList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (selectItem != null)
                {
                    // Removing the DATUM prefix and every ] leaves the spheroid part, for example
                    // SPHEROID["WGS 1984",6378137,298.257223563. That splits into name, semi-major
                    // axis and flattening value.
                    string[] datumAttribute = selectItem.wkt.Replace("DATUM[\"" + value + "\",", "").Replace("]", "").Split(',');
                    // With fewer than three parts, the datum name is kept but spheroid, axes and
                    // flattening stay unchanged.
                    if (datumAttribute.Length < 3) return;
                    SpheroId = datumAttribute[0].Replace("SPHEROID[\"", "").Replace("\"", "");
                    double value2;
                    double.TryParse(datumAttribute[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value2);
                    LongHalfAxis = value2;
                    double.TryParse(datumAttribute[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value2);
                    Oblateness = value2;
                    // The value is used as inverse flattening. Within 1e-6 of zero the body is
                    // treated as a sphere and the division is skipped. Otherwise b = a(1 −
                    // 1/value): for 6378137 and 298.257223563, that is about 6356752.31.
                    if (Oblateness < 0.000001 && Oblateness > -0.000001)
                    {
                        ShortHalfAxis = LongHalfAxis;
                    }
                    else
                    {
                        ShortHalfAxis = LongHalfAxis * (1 - (1 / Oblateness));
                    }
                }
            }
        }
        public string SpheroId 
        { 
            get => _spheroId; 
            set
            {
                _spheroId = value;
                RaisePropertyChanged("SpheroId");
            }
        }
        public double LongHalfAxis 
        { 
            get => _longHalfAxis; 
            set
            {
                _longHalfAxis = value;
                RaisePropertyChanged("LongHalfAxis");
            }
        }
        public double ShortHalfAxis 
        { 
            get => _shortHalfAxis; 
            set
            {
                _shortHalfAxis = value;
                RaisePropertyChanged("ShortHalfAxis");
            }
        }
        public double Oblateness
        {
            get => _oblateness; 
            set
            {
                _oblateness = value; 
                RaisePropertyChanged("Oblateness");
            }
        }
        public string LinearUnit
        {
            get => _linearUnit;
            set
            {
                _linearUnit = value;
                var selectItem = LinearUnitList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (selectItem != null)
                {
                    double value2;
                    // Same lookup and stripping as AngleUnit, but into MeterPerUnit:
                    // UNIT["Meter",1] gives 1.
                    double.TryParse(selectItem.wkt.Replace("UNIT[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value2);
                    MeterPerUnit = value2;
                }
                RaisePropertyChanged("LinearUnit");
            }
        }
        public double MeterPerUnit
        {
            get => _meterPerUnit;
            set
            {
                _meterPerUnit = value;
                RaisePropertyChanged("MeterPerUnit");
            }
        }
        public string Projection
        {
            get => _projection;
            set
            {
            }
        }
        /// <summary>
        /// A new command object is created on every read of the property.
        /// </summary>
        public BaseCommand CommandOK
        {
            get
            {
                return new BaseCommand(CommandOK_Execute);
            }
        }
        public void CommandOK_Execute(object sender)
        {
            // UI is the window created in the constructor; DialogResult lets the code that showed
            // the dialog tell OK from Cancel.
            var theWindow = UI as Window;
            theWindow.DialogResult = true;
            Close();
        }
        public BaseCommand CommandCancel
        {
            get
            {
                return new BaseCommand(CommandCancel_Execute);
            }
        }
        public void CommandCancel_Execute(object sender)
        {
            var theWindow = UI as Window;
            theWindow.DialogResult = false;
            Close();
        }
        /// <summary>
        /// Values are placed with string.Format in the invariant culture, so numbers always use a
        /// dot as the decimal separator.
        /// </summary>
        public string GeoCSTemplate = "GEOGCS[\"{0}\",DATUM[\"{1}\",SPHEROID[\"{2}\",{3},{4}]],PRIMEM[\"{5}\",{6}],UNIT[\"{7}\",{8}]]";
        public string ProjCSTemplate = "PROJCS[\"{0}\",{1},PROJECTION[\"{2}\"],{3}UNIT[\"{4}\",{5}]]";
        public string ParamTemplate = "PARAMETER[\"{0}\",{1}]";
        /// <summary>
        /// These defaults fill every template slot, so GetCurrentCSWKT produces complete text
        /// before the user picks anything.
        /// </summary>
        private string _geoCSName = "GCS_WGS_1984";
        private string _angleUnit = "Degree";
        private double _radianPerUnit = 0.0174532925199433;
        private string _primem = "Greenwich";
        private double _positiveLongitude = 0;
        private string _datum = "D_WGS_1984";
        private string _spheroId = "WGS 1984";
        private double _longHalfAxis = 6378137;
        private double _shortHalfAxis = 6356752;
        private double _oblateness = 298.257223563;
        private string _linearUnit = "Meter";
        private double _meterPerUnit = 1.0;
        private string _projection = "Mercator";

        /// <summary>
        /// The window has to exist and be bound before InitCSInformation, because the titles it sets
        /// are shown through bindings.
        /// </summary>
        public VM_NewCoordinate(bool isProjection)
        {
            var theWindow = new View.NewCoordinateSystemWindow();
            UI = theWindow;
            IsProjection = isProjection;
            theWindow.DataContext = this;
            InitCSInformation();
        }
        public void InitCSInformation()
        {
            if (IsProjection)
            {
                Title = "新建投影坐标系";
                Name = "New Projection Coodinate System";
            }
            else
            {
                Title = "新建地理坐标系";
                Name = "New Geogrphic Coodinate System";
            }
            Projection = "Mercator";
        }
        public string GetCurrentCSWKT()
        {
            // With the default fields this gives GEOGCS["<Name>",DATUM["D_WGS_1984",SPHEROID["WGS
            // 1984",6378137,298.257223563]],PRIMEM["Greenwich",0],UNIT["Degree",0.0174532925199433]].
            string geoCSResult = string.Format(CultureInfo.InvariantCulture, GeoCSTemplate, Name, Datum, SpheroId, LongHalfAxis, Oblateness, Primem, PositiveLongitude, AngleUnit, RadianPerUnit);
            if (!IsProjection)
            {
                return geoCSResult;
            }
            else
            {
                string paramJoinResult = "";
                foreach (var item in ProjectionParas)
                {
                    // Each parameter carries its own trailing comma, which ProjCSTemplate needs to
                    // separate the list from UNIT; with no parameters, {3} is empty. Example: one
                    // parameter False_Easting = 500000 gives
                    // PARAMETER["False_Easting",500000],UNIT["Meter",1].
                    paramJoinResult += string.Format(CultureInfo.InvariantCulture, ParamTemplate, item.ParaName, item.ParaValue) + ",";
                }
                // The projected form nests the full GEOGCS text and uses LinearUnit and
                // MeterPerUnit for its own unit.
                return string.Format(CultureInfo.InvariantCulture, ProjCSTemplate, Name, geoCSResult, Projection, paramJoinResult, LinearUnit, MeterPerUnit);
            }
        }
    }
}
