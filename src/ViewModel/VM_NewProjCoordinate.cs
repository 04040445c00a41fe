/*
 * Backs a dialog that defines a projected coordinate system. Its fields start at WGS 1984,
 * Greenwich, Meter and Mercator values. Choosing GeoCSName copies the geographic parameters of the
 * matching system in GeoCSList into the bound properties. Choosing LinearUnit parses meters per
 * unit from the matching list entry's WKT. OK copies the unit, prime meridian, ellipsoid and datum
 * into ProjectionCS and closes with DialogResult true; Cancel closes with false.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using BelbeRio.Utility;
using BelbeRio.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using GalaSoft.MvvmLight;

namespace BelbeRio.ViewModel
{
    class VM_NewProjCoordinate:BaseViewModel
    {
        public ObservableCollection<CSAttributeModel> LinearUnitList { get; set; }
        public ObservableCollection<ProjectionModel> ProjectionList { get; set; }
        public ObservableCollection<GeoCoordinateSystem> GeoCSList { get; set; }
        public ObservableCollection<ProjectionParaModel> ProjectionParas { get; set; }

        public GeoCoordinateSystem ProjectionCS { get; set; }

        string _name;
        string _geoCSName = "GCS_WGS_1984";//投影坐标系用到的geogcs
        string _angleUnit = "Degree";
        /// <summary>
        /// 0.0174532925199433 is pi/180, the number of radians in one degree, which matches the
        /// "Degree" angle unit.
        /// </summary>
        double _radianPerUnit = 0.0174532925199433;
        string _primem = "Greenwich";
        double _positiveLongitude = 0;
        string _datum = "D_WGS_1984";
        string _spheroId = "WGS 1984";
        double _longHalfAxis = 6378137;
        /// <summary>
        /// Close to the value derived from the inverse flattening below:
        /// 6378137*(1-1/298.257223563) is about 6356752.31.
        /// </summary>
        double _shortHalfAxis = 6356752;
        double _oblateness = 298.257223563;
        string _linearUnit = "Meter";
        double _meterPerUnit = 1;
        string _projection = "Mercator";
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

        public string GeoCSName
        {
            get { return _geoCSName; }
            set
            {
                _geoCSName = value;
                // Matched by Id, ignoring case. An unmatched name only stores the name, and all
                // other fields keep their current values. A match copies the datum description as
                // it stands, and it leaves AngleUnit unchanged. GeoCSName is announced only after
                // all dependent fields are set.
                var geoCS = GeoCSList?.FirstOrDefault(item => string.Compare(value, item.Id, true) == 0);
                if (geoCS != null)
                {
                    RadianPerUnit = geoCS.UnitScale;
                    Primem = geoCS.Primem;
                    PositiveLongitude = geoCS.PositiveLongitude;
                    Datum = geoCS.Datum.desc;
                    SpheroId = geoCS.Ellipsoid.desc;
                    LongHalfAxis = geoCS.Ellipsoid.equatorialRadius;
                    ShortHalfAxis = geoCS.Ellipsoid.polarRadius;
                    Oblateness = geoCS.Ellipsoid.flatteningRatio;
                }

                RaisePropertyChanged("GeoCSName");
            }
        }

        /// <summary>
        /// Raises no PropertyChanged, so a bound view does not see changes made from code.
        /// </summary>
        public string AngleUnit
        {
            get { return _angleUnit; }
            set
            {
                _angleUnit = value;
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
            get { return _primem; }
            set
            {
                _primem = value;
                RaisePropertyChanged("Primem");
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
            }
        }

        public string SpheroId
        {
            get { return _spheroId; }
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
            get { return _shortHalfAxis; }
            set
            {
                _shortHalfAxis = value;
                RaisePropertyChanged("ShortHalfAxis");
            }
        }

        public double Oblateness
        {
            get { return _oblateness; }
            set
            {
                _oblateness = value;
                RaisePropertyChanged("Oblateness");
            }
        }


        public string LinearUnit
        {
            get { return _linearUnit; }
            set
            {
                _linearUnit = value;
                // LinearUnitList must not be null here. The constructor gives it an empty list, so
                // no entry matches and MeterPerUnit stays 1 until entries are added. An entry such
                // as UNIT["Foot",0.3048] yields 0.3048, provided value has the same casing as the
                // WKT.
                var linearUnit = LinearUnitList.FirstOrDefault(item => string.Compare(value, item.name, true) == 0);
                if (null != linearUnit)
                {
                    double meterPerUnit;
                    double.TryParse(linearUnit.wkt.Replace("UNIT[\"" + value + "\",", "").Replace("]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out meterPerUnit);
                    this.MeterPerUnit = meterPerUnit;
                }
                RaisePropertyChanged("LinearUnit");
            }
        }

        public double MeterPerUnit
        {
            get { return _meterPerUnit; }
            set
            {
                _meterPerUnit = value;
                RaisePropertyChanged("MeterPerUnit");
            }
        }




        public string Projection
        {
            get { return _projection; }
            set
            {
            }
        }



        public BaseCommand CommandOK => new BaseCommand(CommandOK_Execute);

        public BaseCommand CommandCancel => new BaseCommand(CommandCancel_Execute);
        #endregion

        /// <summary>
        /// OK writes the edited values into ProjectionCS; the geographic systems offered for
        /// GeoCSName come from listGeographicCS.
        /// </summary>
        public VM_NewProjCoordinate(GeoCoordinateSystem geoCoordinateSystem, List<GeoCoordinateSystem> listGeographicCS)
        {
            ProjectionCS = geoCoordinateSystem;
            // Copies the references from listGeographicCS into a new collection, so later changes
            // to the caller's list are not seen here.
            GeoCSList = new ObservableCollection<GeoCoordinateSystem>(listGeographicCS);
            LinearUnitList = new ObservableCollection<CSAttributeModel>();
            ProjectionParas = new ObservableCollection<ProjectionParaModel>();
            Name = "NewProjectedCoordinate";
            // No geographic system has the Id "WGS_1984", so this only stores the name and leaves
            // the WGS 1984 field defaults in place.
            GeoCSName = "WGS_1984";

            this.UI = new View.Windows.NewProjectedCoordinateSystem();
            ((View.Windows.NewProjectedCoordinateSystem)UI).DataContext = this;
        }

        public void CommandOK_Execute(object sender)
        {
            var window = this.UI as System.Windows.Window;
            window.DialogResult = true;


            // An AngleUnit missing from the dictionary gives the default value of the pair.
            var u = CoordinateSystemUtility.g_Dic_CSUnit.FirstOrDefault(item => (item.Key == AngleUnit));

            //和坐标相关的参数直接修改BaseCS
            ProjectionCS.Id = Name;
            // AngleUnit keeps its "Degree" default unless set from code, so this lookup always
            // uses that key unless it is changed.
            ProjectionCS.Unit = u.Value;
            ProjectionCS.UnitScale = RadianPerUnit;
            ProjectionCS.Primem = Primem;
            ProjectionCS.PositiveLongitude = PositiveLongitude;


            GeoEllipsoid geoEllipsoid = new GeoEllipsoid(SpheroId, SpheroId, LongHalfAxis, ShortHalfAxis, Oblateness, 0);

            ProjectionCS.Ellipsoid = geoEllipsoid;
            // Built from the stored datum name, which is either the "D_WGS_1984" default or the
            // description copied from the chosen geographic system.
            ProjectionCS.Datum = new GeoDatum(_datum, _datum);

            Close();
        }

        public void CommandCancel_Execute(object sender)
        {
            var window = this.UI as System.Windows.Window;
            // ProjectionCS is left untouched, because edits live only in this view model until OK
            // copies them.
            window.DialogResult = false;
            Close();
        }
    }
}
