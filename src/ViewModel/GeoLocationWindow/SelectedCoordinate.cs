/*
 * Holds the bindable details of one coordinate system for the coordinate-system selection dialog,
 * along with filter texts, the current system's name and a popup flag. InitCSDetail copies a
 * GeoCoordinateSystem's identity, unit, datum, prime meridian and ellipsoid values into the
 * properties, and for projected systems also its projection code and parameters. Properties built
 * on Set announce a change only when the value differs. Those that assign the field and call
 * RaisePropertyChanged announce a change on every assignment.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Newtonsoft.Json;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using BelbeRio.Utility;
using BelbeRio.Properties;

namespace BelbeRio.ViewModel.GeoLocationWindow
{
    /// <summary>
    /// 切换坐标系对话框界面逻辑控制
    /// </summary>
    public class SelectedCoordinate : ViewModelBase
    {
        /// <summary>
        /// Copied from the coordinate system by InitCSDetail; it notifies only when a different id
        /// is assigned.
        /// </summary>
        private string _id;                         // 坐标系统id
        /// <summary>
        /// 坐标系id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { Set(ref _id, value, false, "Id"); }
        }

        private string _name;                       // 坐标系统名
        /// <summary>
        /// 坐标系统名
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value, false, "Name"); }
        }

        private string _code;                       // 坐标系统code
        /// <summary>
        /// 坐标系统代码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { Set(ref _code, value, false, "Code"); }
        }

        private string _authName;                   // 坐标系统命名机构名称
        /// <summary>
        /// 坐标系统命名机构名称
        /// </summary>
        public string AuthName
        {
            get { return _authName; }
            set { Set(ref _authName, value, false, "AuthName"); }
        }

        /// <summary>
        /// Copied from the coordinate system's UnitScale together with the unit text. It stays at
        /// zero until InitCSDetail runs.
        /// </summary>
        private double _unitScale;         // 单位转换因子
        /// <summary>
        /// 单位转换因子
        /// </summary>
        public double UnitScale
        {
            get { return _unitScale; }
            set { Set(ref _unitScale, value, false, "UnitScale"); }
        }

        private string _unit;                        // 坐标系单位
        /// <summary>
        /// 坐标系单位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set { Set(ref _unit, value, false, "Unit"); }
        }

        private bool _isProjection;                 // 当前坐标系是否为投影坐标系
        /// <summary>
        /// 是否为投影坐标系
        /// </summary>
        public bool IsProjection
        {
            get { return _isProjection; }
            set { Set(ref _isProjection, value, false, "IsProjection"); }
        }

        /// <summary>
        /// Holds the projection code as text, taken from ProjectionCode.ToString() for projected
        /// systems.
        /// </summary>
        private string _projection;                 // 坐标系投影代码
        /// <summary>
        /// 坐标系投影代码
        /// </summary>
        public string Projection
        {
            get { return _projection; }
            set
            {
                _projection = value;
                RaisePropertyChanged("Projection");
            }
        }


        /// <summary>
        /// All three filter texts start with the IDS_GEO_TYPE_ALL resource string. TextCategory
        /// notifies only on a change, while TextType and TextUnit notify on every assignment.
        /// </summary>
        private string _textType = Properties.BelbeRioRes.IDS_GEO_TYPE_ALL;              // 类型
        /// <summary>
        /// 类型
        /// </summary>
        public string TextType
        {
            get { return _textType; }
            set
            {
                _textType = value;
                RaisePropertyChanged("TextType");
            }
        }

        private string _textCategory = Properties.BelbeRioRes.IDS_GEO_TYPE_ALL;         // 类别
        /// <summary>
        /// 类别
        /// </summary>
        public string TextCategory
        {
            get { return _textCategory; }
            set { Set(ref _textCategory, value, false, "TextCategory"); }
        }

        private string _textUnit = Properties.BelbeRioRes.IDS_GEO_TYPE_ALL;              // 单位
        /// <summary>
        /// 单位
        /// </summary>
        public string TextUnit
        {
            get { return _textUnit; }
            set
            {
                _textUnit = value;
                RaisePropertyChanged("TextUnit");
            }
        }

        /// <summary>
        /// 投影坐标系变量列表
        /// </summary>
        public ObservableCollection<ZwSoft.ZwCAD.DatabaseServices.GeoProjectionParameter> ProjectionParas { get; set; } = new ObservableCollection<ZwSoft.ZwCAD.DatabaseServices.GeoProjectionParameter>();

        /// <summary>
        /// Shows the IDS_GEO_CURRENT_CS_NOT_DEFINED resource text until a name is assigned.
        /// </summary>
        private string _currentCSName = Properties.BelbeRioRes.IDS_GEO_CURRENT_CS_NOT_DEFINED;           // 当前坐标系
        /// <summary>
        /// 当前坐标系名称
        /// </summary>
        public string CurrentCSName
        {
            get { return _currentCSName; }
            set
            {
                _currentCSName = value;
                RaisePropertyChanged("CurrentCSName");
            }
        }

        /// <summary>
        /// Notifies on every assignment, so setting true again raises the change again even when
        /// the flag is already true.
        /// </summary>
        private bool _showPopup;
        public bool ShowPopup
        {
            get { return _showPopup; }
            set
            {
                _showPopup = value;
                RaisePropertyChanged("ShowPopup");
            }
        }

        /// <summary>
        /// 设置坐标系详细信息
        /// </summary>
        /// <param name="csinfo">坐标系表中目标坐标系</param>
        public void InitCSDetail(GeoCoordinateSystem csinfo)
        {
            // 基本描述信息
            Id = csinfo.Id;
            // These are identity and unit fields. Each Set call notifies only when the value
            // differs from the one already held.
            Name = csinfo.Name;
            Code = csinfo.Code;
            AuthName = csinfo.AuthName;
            Unit = csinfo.StringUnit;
            UnitScale = csinfo.UnitScale;
            // 对话框填充
            GeoCSName = csinfo.GeoCSName;
            // The datum and ellipsoid descriptions come from the desc members of the nested Datum
            // and Ellipsoid values. The three ellipsoid numbers are copied as they are: equatorial
            // radius to LongHalfAxis, polar radius to ShortHalfAxis, and flattening ratio to
            // Oblateness.
            Datum = csinfo.Datum.desc;
            Primem = csinfo.Primem;
            SpheroId = csinfo.Ellipsoid.desc;
            LongHalfAxis = csinfo.Ellipsoid.equatorialRadius;
            ShortHalfAxis = csinfo.Ellipsoid.polarRadius;
            Oblateness = csinfo.Ellipsoid.flatteningRatio;
            // Only projected systems get projection data. For any other type, the only change is
            // that IsProjection is cleared.
            if (csinfo.Type == GeoCSType.kGeoProjectedCS)
            {
                IsProjection = true;
                Projection = csinfo.ProjectionCode.ToString();
                // A new collection replaces the auto-property, which does not notify on its own,
                // so the change is announced explicitly on the next line and bindings pick up the
                // new instance.
                ProjectionParas = new ObservableCollection<GeoProjectionParameter>(csinfo.GetProjectionParameters(true));
                RaisePropertyChanged("ProjectionParas");
            }
            else
            {
                // Projection and ProjectionParas are left as they were, so after a projected
                // system was shown they still hold that system's values.
                IsProjection = false;
            }


        }

        /// <summary>
        /// Filled from the system's GeoCSName. This is separate from Name, which InitCSDetail takes
        /// from the system's Name.
        /// </summary>
        private string _geoCSName;                  // 坐标系统名
        /// <summary>
        /// 坐标系统名
        /// </summary>
        public string GeoCSName
        {
            get { return _geoCSName; }
            set
            {
                _geoCSName = value;
                RaisePropertyChanged("GeoCSName");
            }
        }

        private string _primem;                     // 本初子午线信息
        /// <summary>
        /// 本初子午线
        /// </summary>
        public string Primem
        {
            get { return _primem; }
            set
            {
                _primem = value;
                RaisePropertyChanged("Primem");
            }
        }

        private double _positiveLongitude;          // 正东经度
        /// <summary>
        /// 正东经度
        /// </summary>
        public double PositiveLongitude
        {
            get { return _positiveLongitude; }
            set
            {
                _positiveLongitude = value;
                RaisePropertyChanged("PositiveLongitude");
            }
        }

        private string _datum;                      // 参考基准
        /// <summary>
        /// 参考基准
        /// </summary>
        public string Datum
        {
            get { return _datum; }
            set
            {
                _datum = value;
                RaisePropertyChanged("Datum");
            }
        }

        private string _spheroId;                   // 椭球体信息
        /// <summary>
        /// 椭球体信息
        /// </summary>
        public string SpheroId
        {
            get { return _spheroId; }
            set
            {
                _spheroId = value;
                RaisePropertyChanged("SpheroId");
            }
        }

        /// <summary>
        /// Stored as given by the ellipsoid's equatorialRadius; no unit conversion with UnitScale
        /// is applied.
        /// </summary>
        private double _longHalfAxis;               // 长半轴
        /// <summary>
        /// 长半轴
        /// </summary>
        public double LongHalfAxis
        {
            get { return _longHalfAxis; }
            set
            {
                _longHalfAxis = value;
                RaisePropertyChanged("LongHalfAxis");
            }
        }

        private double _shortHalfAxis;              // 短半轴
        /// <summary>
        /// 短半轴
        /// </summary>
        public double ShortHalfAxis
        {
            get { return _shortHalfAxis; }
            set
            {
                _shortHalfAxis = value;
                RaisePropertyChanged("ShortHalfAxis");
            }
        }

        /// <summary>
        /// Holds flatteningRatio unchanged; it is not computed here from the two axes.
        /// </summary>
        private double _oblateness;                 // 扁率
        /// <summary>
        /// 扁率
        /// </summary>
        public double Oblateness
        {
            get { return _oblateness; }
            set
            {
                _oblateness = value;
                RaisePropertyChanged("Oblateness");
            }
        }

    }
}
