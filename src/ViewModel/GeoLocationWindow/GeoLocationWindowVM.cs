/*
 * Drives the window that sets a drawing's geographic location: latitude and longitude, the design
 * insert point, the north angle and a coordinate system. Each input is a small validating model
 * derived from ValidateModelBase and owned by the view model; the PropertyChanged events of three
 * of them recompute IsOk, which the OK command consults before sending the close message. On
 * construction the coordinate system named by the caller is loaded, with a fixed fallback code
 * when it cannot be created, and any geolocation already stored in the active drawing prefills the
 * inputs. The insert point and north angle can be picked on screen instead of typed, and while
 * that mode is on their typed values are not validated.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System.ComponentModel.DataAnnotations;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.EditorInput;
using BelbeRio.View;
using BelbeRio.Properties;

namespace BelbeRio.ViewModel.GeoLocationWindow
{
    public class GeoLocationWindowVM : ViewModelBase
    {
        private bool _isOk;
        /// <summary>
        /// The input models are created once and exposed through read-only properties, so the
        /// handlers attached in the constructor stay attached for the life of the window.
        /// </summary>
        private LatitudeAndLongitude _inputLongitudeAndLatitude = new LatitudeAndLongitude();
        private InsertPoint _inputInsertPoint = new InsertPoint();
        private NorthAngle _inputNorthAngle = new NorthAngle();
        private SelectedCoordinate _inputCoordinate = new SelectedCoordinate();

        public GeoLocationWindowVM(string csId)
        {
            SetCoordinateCommand = new RelayCommand(setCoordinateCommand);
            OkCommand = new RelayCommand(okClicked);
            HelpCommand = new RelayCommand(help);

            // When Create returns null for the given code, the fallback code is tried so that
            // InitCSDetail gets a created system.
            GeoCoordinateSystem geoCoordinateSystem = GeoCoordinateSystem.Create(csId);
            if (geoCoordinateSystem == null)
            {
                geoCoordinateSystem = GeoCoordinateSystem.Create("3857"); 
            }
            InputCoordinate.InitCSDetail(geoCoordinateSystem);

            // Prefilling runs before the handlers are attached, so the values it sets do not
            // recompute IsOk; IsOk stays false until the user changes an input.
            initCoordinate();

            _inputLongitudeAndLatitude.PropertyChanged += canNextChangedHandler;
            _inputInsertPoint.PropertyChanged += canNextChangedHandler;
            _inputNorthAngle.PropertyChanged += canNextChangedHandler;
        }

        /// <summary>
        /// Reads the drawing's GeoLocationData, if any, inside a transaction. Longitude and
        /// latitude come from the database's own properties and are clamped into range; the insert
        /// point is the design point; the north direction's angle, in radians, is converted to
        /// degrees, so pi/2 becomes 90.
        /// </summary>
        private void initCoordinate()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ObjectId geodataId = GeoLocationData.GetGeoLocationObjId(db);
                // With no stored location the inputs keep their defaults: empty latitude and
                // longitude, point 0,0,0 and angle 90.
                if (!geodataId.IsNull)
                {
                    GeoLocationData geoLocationData = (GeoLocationData)trans.GetObject(geodataId, OpenMode.ForRead);
                    Point3d pt = geoLocationData.ReferencePoint;
                    GeoCoordinateSystemTransformer g2d = GeoCoordinateSystemTransformer.Create(geoLocationData.CoordinateSystem, "4326");
                    InputLatitudeAndLongitude.Longitude = db.Longitude;
                    InputLatitudeAndLongitude.Latitude = db.Latitude;
                    InputLatitudeAndLongitude.ConvertToInRange();

                    InputInsertPoint.X = geoLocationData.DesignPoint.X;
                    InputInsertPoint.Y = geoLocationData.DesignPoint.Y;
                    InputInsertPoint.Z = geoLocationData.DesignPoint.Z;

                    InputNorthAngle.Angle = geoLocationData.NorthDirection.Angle * 180 / Math.PI;

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// IsOk is true only when all three input checks pass; the coordinate system input takes no
        /// part in it.
        /// </summary>
        private void canNextChangedHandler(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsOk = InputLatitudeAndLongitude.IsValidated && InputInsertPoint.IsValid() && InputNorthAngle.IsValid();
        }

        public LatitudeAndLongitude InputLatitudeAndLongitude { get { return _inputLongitudeAndLatitude; } }

        public InsertPoint InputInsertPoint { get { return _inputInsertPoint; } }

        public NorthAngle InputNorthAngle { get { return _inputNorthAngle; } }

        public SelectedCoordinate InputCoordinate { get { return _inputCoordinate; } }

        #region Property

        public bool IsOk
        {
            get { return _isOk; }
            set { Set(ref _isOk, value); }
        }

        public RelayCommand SetCoordinateCommand { get; }

        /// <summary>
        /// Does nothing unless latitude and longitude validate, since the picker dialog is
        /// constructed from those two values. InputCoordinate is replaced only when the dialog
        /// returns true; false or null leaves it unchanged.
        /// </summary>
        private void setCoordinateCommand()
        {
            if (InputLatitudeAndLongitude.IsValidated)
            {
                double longitude = (double)InputLatitudeAndLongitude.Longitude;
                double latitude = (double)InputLatitudeAndLongitude.Latitude;

                VM_SetCoordinate vm_setCoordinate = new VM_SetCoordinate(longitude, latitude);

                bool? bResult = vm_setCoordinate.ShowModalWindow();
                if (bResult == true)
                {
                    GeoCoordinateSystem geoCoordinateSystem = GeoCoordinateSystem.Create(vm_setCoordinate.CSDetail.Code);
                    InputCoordinate.InitCSDetail(geoCoordinateSystem);
                }
            }
        }
        #endregion

        #region Button

        public RelayCommand OkCommand { get; }

        private void okClicked()
        {
            // When IsOk is false the inputs are checked in order and only the first failure is
            // reported. A null longitude counts as out of range, so an empty field shows the
            // longitude message.
            if (!IsOk)
            {
                if (!InputLatitudeAndLongitude.IsValidated)
                {
                    //超出范围
                    if (!InputLatitudeAndLongitude.IsLongitudeInRange())
                    {
                        WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEOLOCATION_LONGITUDE_OUT_OF_RANGE_LOCALNAME);
                        return;
                    }
                    else if (!InputLatitudeAndLongitude.IsLatitudeInRange())
                    {
                        WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEOLOCATION_LATITUDE_OUT_OF_RANGE_LOCALNAME);
                        return;
                    }
                }
                if (!InputInsertPoint.IsValid())
                {
                    WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEOLOCATION_INPUT_INSERT_POINT_LOCALNAME);
                    return;
                }
                if (!InputNorthAngle.IsValid())
                {
                    WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEOLOCATION_INPUT_NORTH_ANGLE_LOCALNAME);
                    return;
                }
            }

            // The view model holds no window reference; closing is left to whatever listens for
            // this message under the GeoLocationWindow token type.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string, BelbeRio.View.GeoLocationWindow>("closeOk");
        }

        public RelayCommand HelpCommand { get; }

        private void help()
        {
            ZwSoft.ZwCAD.ApplicationServices.Application.InvokeHelp(null, null);
        }
        #endregion
    }

    /// <summary>
    /// Insert point input. While SelectInTheScreen is true, which is the default, validation is
    /// paused and IsValid passes whatever X, Y and Z hold; switching to typed entry starts
    /// validation of the Required values.
    /// </summary>
    public class InsertPoint : ValidateModelBase
    {
        private bool _selectInTheScreen = true;
        private Double? _x = 0;
        private Double? _y = 0;
        private Double? _z = 0;

        /// <summary>
        /// StopValidate runs first so the default zeros are not flagged; the following assignment
        /// equals the field's initial value, so Set reports no change and the setter body does not
        /// run.
        /// </summary>
        public InsertPoint()
        {
            StopValidate();
            SelectInTheScreen = true;
        }

        public bool SelectInTheScreen
        {
            get { return _selectInTheScreen; }
            set
            {
                if (Set(ref _selectInTheScreen, value))
                {
                    if (SelectInTheScreen)
                    {
                        StopValidate();
                    }
                    else
                    {
                        StartValidate();
                    }
                    // Re-raises the three coordinates so the view re-evaluates their validation
                    // state after the mode switch.
                    raiseChange();
                }
            }
        }

        [Required]
        public Double? X
        {
            get { return _x; }
            set { Set(ref _x, value); }
        }

        [Required]
        public Double? Y
        {
            get { return _y; }
            set { Set(ref _y, value); }
        }

        [Required]
        public Double? Z
        {
            get { return _z; }
            set { Set(ref _z, value); }
        }

        private void raiseChange()
        {
            RaisePropertyChanged("X");
            RaisePropertyChanged("Y");
            RaisePropertyChanged("Z");
        }

        /// <summary>
        /// IsValidated comes from the base class; picking on screen makes the point valid even with
        /// empty coordinates.
        /// </summary>
        public bool IsValid()
        {
            return IsValidated || SelectInTheScreen;
        }
    }

    /// <summary>
    /// Latitude and longitude input with Required and Range rules, whose attributes carry their own
    /// messages; IsLongitudeInRange and IsLatitudeInRange repeat the range tests so the OK command
    /// can pick its own message.
    /// </summary>
    public class LatitudeAndLongitude : ValidateModelBase
    {
        private Double? _latitude;
        private Double? _longitude;

        public LatitudeAndLongitude(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public LatitudeAndLongitude()
        {
            Latitude = null;
            Longitude = null;
        }

        [Required(ErrorMessage = "请输入纬度")]
        [Range(-90, 90, ErrorMessage = "纬度超出范围")]
        public Double? Latitude
        {
            get { return _latitude; }
            // Every assignment calls StartValidate, including the nulls from the parameterless
            // constructor, so unlike the insert point and north angle this input is never exempt
            // from validation.
            set { Set(ref _latitude, value); StartValidate(); }
        }

        [Required(ErrorMessage = "请输入经度")]
        [Range(-180, 180, ErrorMessage = "经度超出范围")]
        public Double? Longitude
        {
            get { return _longitude; }
            set { Set(ref _longitude, value); StartValidate(); }
        }

        /// <summary>
        /// Null counts as out of range; the bounds are inclusive, so -180 and 180 pass and 180.5
        /// fails.
        /// </summary>
        public bool IsLongitudeInRange()
        {
            if(Longitude == null)
            {
                return false;
            }
            double value = (double)Longitude;
            if(value < -180 || value > 180)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test as for longitude with inclusive bounds of -90 and 90; null fails.
        /// </summary>
        public bool IsLatitudeInRange()
        {
            if (Latitude == null)
            {
                return false;
            }
            double value = (double)Latitude;
            if (value < -90 || value > 90)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clamps rather than wraps: a longitude of 190 becomes 180, not -170, and a latitude of
        /// -95 becomes -90. Null values stay null, because lifted comparisons with null are false.
        /// </summary>
        public void ConvertToInRange()
        {
            if(Longitude>180)
            {
                Longitude = 180;
            }
            if(Longitude < -180)
            {
                Longitude = -180;
            }
            if(Latitude > 90)
            {
                Latitude = 90;
            }
            if(Latitude < -90)
            {
                Latitude = -90;
            }
        }
    }

    /// <summary>
    /// North angle input in degrees, defaulting to 90; it uses the same on-screen versus typed
    /// switch as InsertPoint, with validation paused while picking on screen.
    /// </summary>
    public class NorthAngle : ValidateModelBase
    {
        private bool _selectInTheScreen = true;
        private Double? _angle = 90;

        public NorthAngle()
        {
            StopValidate();
            SelectInTheScreen = true;
        }
        public bool SelectInTheScreen
        {
            get { return _selectInTheScreen; }
            set
            {
                if (Set(ref _selectInTheScreen, value))
                {
                    if (SelectInTheScreen)
                    {
                        StopValidate();
                    }
                    else
                    {
                        StartValidate();
                    }
                    raiseChange();
                }
            }
        }

        [Required]
        public Double? Angle
        {
            get { return _angle; }
            set { Set(ref _angle, value); }
        }

        private void raiseChange()
        {
            RaisePropertyChanged("Angle");
        }

        public bool IsValid()
        {
            return SelectInTheScreen || IsValidated;
        }
    }
}
