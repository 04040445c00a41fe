/*
 * Holds the descriptive fields of one coordinate system for data binding: identity (name, code,
 * authority), unit and scale, whether it is projected with its projection name and parameters, and
 * its geographic part (prime meridian, datum, spheroid axes, flattening). Every property stores
 * its value through MvvmLight's Set, which raises PropertyChanged only when the new value differs
 * from the current one. No property is derived from another and no value is checked.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.ViewModel
{
    public class VM_CSDetail: ViewModelBase
    {
        string _name;
        string _code;
        string _authName;
        string _unit;
        double _unitScale;
        bool _isProjection;
        string _projection;
        /// <summary>
        /// Set compares the collection object itself, so editing the items of the current
        /// collection and assigning that same instance again raises no PropertyChanged; only a
        /// different collection object does.
        /// </summary>
        ICollection<GeoProjectionParameter> _projectionParas;
        string _geoCSName;
        string _primem;
        double _positiveLongitude;
        string _datum;
        string _spheroId;
        /// <summary>
        /// The two half axes and the flattening are stored exactly as given; setting one never
        /// recomputes the others.
        /// </summary>
        double _longHalfAxis;
        double _shortHalfAxis;
        double _oblateness;

        #region properties
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Code
        {
            get => _code;
            set => Set(ref _code, value);
        }

        public string AuthName
        {
            get => _authName;
            set => Set(ref _authName, value);
        }

        public string Unit
        {
            get => _unit;
            set => Set(ref _unit, value);
        }

        public double UnitScale
        {
            get => _unitScale;
            set => Set(ref _unitScale, value);
        }

        public bool IsProjection
        {
            get => _isProjection;
            set => Set(ref _isProjection, value);
        }

        public string Projection
        {
            get => _projection;
            set => Set(ref _projection, value);
        }

        public ICollection<GeoProjectionParameter> ProjectionParas
        {
            get => _projectionParas;
            set => Set(ref _projectionParas, value);
        }

        public string GeoCSName
        {
            get => _geoCSName;
            set => Set(ref _geoCSName, value);
        }

        public string Primem
        {
            get => _primem;
            set => Set(ref _primem, value);
        }

        public double PositiveLongitude
        {
            get => _positiveLongitude;
            set => Set(ref _positiveLongitude, value);
        }

        public string Datum
        {
            get => _datum;
            set => Set(ref _datum, value);
        }

        public string SpheroId
        {
            get => _spheroId;
            set => Set(ref _spheroId, value);
        }

        public double LongHalfAxis
        {
            get => _longHalfAxis;
            set => Set(ref _longHalfAxis, value);
        }

        public double ShortHalfAxis
        {
            get => _shortHalfAxis;
            set => Set(ref _shortHalfAxis, value);
        }

        public double Oblateness
        {
            get => _oblateness;
            set => Set(ref _oblateness, value);
        }
        #endregion
    }
}
