/*
 * Backs a dialog that edits a geographic coordinate system in place. The constructor copies a
 * GeoCoordinateSystem into bindable properties, creates the window and makes itself its
 * DataContext. The AngleUnit, Primem and Datum setters look their new name up case-insensitively
 * in the matching list and parse that entry's WKT text to fill the dependent fields. OK writes the
 * edited values back into the same GeoCs object and closes with DialogResult true. Cancel closes
 * with false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.ObjectModel;
using BelbeRio.Utility;
using BelbeRio.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using GalaSoft.MvvmLight;

namespace BelbeRio.ViewModel
{
    class VM_NewGeoCoordinate : BaseViewModel
    { 
        /// <summary>
        /// The three lists are read only by the AngleUnit, Primem and Datum setters; while a list
        /// is null, that setter just stores and announces the value. Nothing in this class assigns
        /// them, so all three lookups are skipped during the constructor.
        /// </summary>
        public ObservableCollection<CSAttributeModel> AngleUnitList { get; set; }

        public ObservableCollection<CSAttributeModel> PrimemList { get; set; }

        public ObservableCollection<CSAttributeModel> DatumList { get; set; }

        private string _name;

        private string _angleUnit;

        private double _radianPerUnit;

        private string _primem;

        private double _positiveLongitude;

        private string _datum;

        private string _spheroId;

        private double _longHalfAxis;

        private double _shortHalfAxis;

        private double _oblateness;

        private int _degree;

        private int _minute;

        private int _second;


        #region Properties
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string AngleUnit
        {
            get { return _angleUnit; }
            set
            {
                _angleUnit = value;
                RaisePropertyChanged("AngleUnit");
                if (null == AngleUnitList) return;
                var angleUnit = AngleUnitList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (null != angleUnit)
                {
                    double radianPerUnit;
                    // The prefix is rebuilt from value and every "]" is dropped, so
                    // UNIT["Degree",0.0174532925199433] leaves 0.0174532925199433. The prefix is
                    // removed only when value has the same casing as the WKT. If parsing fails,
                    // TryParse yields 0 and RadianPerUnit becomes 0.
                    double.TryParse(angleUnit.wkt.Replace("UNIT[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out radianPerUnit);
                    this.RadianPerUnit = radianPerUnit;
                }
            }
        }

        public double RadianPerUnit
        {
            get { return _radianPerUnit; }
            set
            {
                _radianPerUnit = value;
                RaisePropertyChanged("RadianPerUnit");
            }
        }

        public string Primem
        {
            get{ return _primem; }
            set
            {
                _primem = value;
                RaisePropertyChanged("Primem");
                if (null == PrimemList) return;
                var primem = PrimemList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (null != primem)
                {
                    double radian;
                    double.TryParse(primem.wkt.Replace("PRIMEM[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out radian);
                    // Splits the parsed number by truncation, and each step reads the property
                    // just set. For example, 2.3372083 gives Degree 2; then 0.3372083*60 = 20.23
                    // gives Minute 20; then 0.23*60 gives Second 13. A negative value carries its
                    // sign into all three parts.
                    this.Degree = (int)radian;
                    this.Minute = (int)(((radian - Degree) * 60));
                    this.Second = (int)(((((radian - Degree) * 60)) - Minute) * 60);
                }
            }
        }
        
        public double PositiveLongitude
        {
            get { return _positiveLongitude; }
            set
            {
                _positiveLongitude = value;
                RaisePropertyChanged("PositiveLongitude");
            }
        }
        
        public string Datum
        {
            get { return _datum; }
            set
            {
                _datum = value;
                RaisePropertyChanged("Datum");
                if (null == DatumList) return;
                var datum = DatumList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (null != datum)
                {
                    // Removing the DATUM prefix and every "]" from
                    // DATUM["x",SPHEROID["s",6378137,298.257223563]] leaves
                    // SPHEROID["s",6378137,298.257223563. Splitting on commas gives the spheroid
                    // name, then the long half axis, then the inverse flattening. With fewer than
                    // three parts only Datum changes.
                    var datalist = datum.wkt.Replace("DATUM[\"" + value + "\",", "").Replace("]", "").Split(',');
                    if (datalist.Length < 3) return;
                    this.SpheroId = datalist[0].Replace("SPHEROID[\"", "").Replace("\"", "");
                    double halfaxis;
                    double.TryParse(datalist[1], NumberStyles.Float, CultureInfo.InvariantCulture, out halfaxis);
                    this.LongHalfAxis = halfaxis;
                    double.TryParse(datalist[2], NumberStyles.Float, CultureInfo.InvariantCulture, out halfaxis);
                    this.Oblateness = halfaxis;
                    // Oblateness holds the inverse flattening, so the short axis is a*(1-1/rf):
                    // 6378137*(1-1/298.257223563) is about 6356752.31. A value within 1e-6 of zero
                    // is treated as a sphere, which also avoids dividing by zero.
                    if (Oblateness < 0.000001 && Oblateness > -0.000001)
                    {
                        this.ShortHalfAxis = this.LongHalfAxis;//短半轴
                    }
                    else
                    {
                        this.ShortHalfAxis = this.LongHalfAxis * (1 - 1 / Oblateness);//短半轴
                    }
                    
                }
            }
        }

        public string SpheroId
        {
            get{ return _spheroId; }
            set
            {
                _spheroId = value;
                RaisePropertyChanged("SpheroId");
            }
        }

        public double LongHalfAxis
        {
            get { return _longHalfAxis; }
            set
            {
                _longHalfAxis = value;
                RaisePropertyChanged("LongHalfAxis");
            }
        }

        public double ShortHalfAxis
        {
            get{ return _shortHalfAxis; }
            set
            {
                _shortHalfAxis = value;
                RaisePropertyChanged("ShortHalfAxis");
            }
        }

        public double Oblateness
        {
            get{ return _oblateness; }
            set
            {
                _oblateness = value;
                RaisePropertyChanged("Oblateness");
            }
        }

        public int Degree
        {
            get => _degree;
            set
            {
                _degree = value;
                RaisePropertyChanged("Degree");
            }
        }

        public int Minute
        {
            get => _minute;
            set
            {
                _minute = value;
                RaisePropertyChanged("Minute");
            }
        }

        public int Second
        {
            get => _second;
            set
            {
                _second = value;
                RaisePropertyChanged("Second");
            }
        }
        public BaseCommand CommandOK => new BaseCommand(CommandOK_Execute);

        public BaseCommand CommandCancel => new BaseCommand(CommandCancel_Execute);


        public GeoCoordinateSystem GeoCs { get; set; } = null;


        public VM_NewGeoCoordinate(GeoCoordinateSystem geoCoordinateSystem)
        {
            {
                GeoCs = geoCoordinateSystem;
                Name = geoCoordinateSystem.Id;
                AngleUnit = geoCoordinateSystem.StringUnit;
                // Overwrites the Id assigned above, so the dialog always opens with this fixed
                // name.
                Name = "NewGeographCoordinate";
                // Assigned after AngleUnit, so this replaces any scale that the unit lookup would
                // have parsed.
                RadianPerUnit = geoCoordinateSystem.UnitScale;
                Primem = geoCoordinateSystem.Primem;
                PositiveLongitude = geoCoordinateSystem.PositiveLongitude;

                string strDatum = geoCoordinateSystem.Datum.desc;
                // Prefers the "D_"-prefixed datum name when the list holds one. While DatumList is
                // null, the ?. yields null and the plain description is kept.
                var datum = DatumList?.FirstOrDefault(item => string.Compare("D_" + strDatum, item.name, true) == 0);
                if (null != datum)
                {
                    strDatum = "D_" + strDatum;
                }

                Datum = strDatum;
            }
            // These run after Datum is set, so the ellipsoid's own values replace anything the
            // Datum setter derived.
            SpheroId = geoCoordinateSystem.Ellipsoid.desc;
            LongHalfAxis = geoCoordinateSystem.Ellipsoid.equatorialRadius;
            ShortHalfAxis = geoCoordinateSystem.Ellipsoid.polarRadius;
            Oblateness = geoCoordinateSystem.Ellipsoid.flatteningRatio;

            this.UI = new View.Windows.NewGeoCoordinateSystemWindow();
            ((View.Windows.NewGeoCoordinateSystemWindow)UI).DataContext = this;
        }
        #endregion

        public void CommandOK_Execute(object sender)
        {
            // UI must be a WPF Window shown as a dialog. Setting DialogResult to true is what
            // ShowDialog later returns.
            var window = this.UI as System.Windows.Window;
            window.DialogResult = true;



            // When AngleUnit is not a key, FirstOrDefault returns a default pair and u.Value is
            // the default of the value type.
            var u = CoordinateSystemUtility.g_Dic_CSUnit.FirstOrDefault(item => (item.Key == AngleUnit));


            //和坐标相关的参数直接修改BaseCS
            GeoCs.Id = Name;
            GeoCs.Unit = u.Value;
            GeoCs.UnitScale = RadianPerUnit;
            GeoCs.Primem = Primem;
            GeoCs.PositiveLongitude = PositiveLongitude;
            GeoEllipsoid geoEllipsoid = new GeoEllipsoid(SpheroId, SpheroId, LongHalfAxis, ShortHalfAxis, Oblateness, 0);

            GeoCs.Ellipsoid = geoEllipsoid;
            // Built from the stored datum name, which may carry the "D_" prefix chosen in the
            // constructor.
            GeoCs.Datum = new GeoDatum(_datum, _datum);


            Close();
        }


        public void CommandCancel_Execute(object sender)
        {
            // GeoCs is left untouched, because edits live only in this view model until OK copies
            // them.
            var window = this.UI as System.Windows.Window;
            window.DialogResult = false;
            Close();
        }
    }
}
