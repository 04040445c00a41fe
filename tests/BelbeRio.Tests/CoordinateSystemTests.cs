using System;
using System.Collections.Generic;
using System.Globalization;
using BelbeRio.Model;
using BelbeRio.Utility;
using BelbeRio.ViewModel.GeoLocationWindow;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace BelbeRio.Tests
{
    public class CoordinateSystemTests
    {
        private static Database OpenDrawing(string name)
        {
            return Application.DocumentManager.Add(name).Database;
        }

        [Fact]
        public void GeoLocationDialogTakesTheDrawingsGeolocation()
        {
            Database db = OpenDrawing("Located.dwg");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                GeoLocationData geo = new GeoLocationData();
                geo.BlockId = bt[BlockTableRecord.ModelSpace];
                geo.CoordinateSystem = "3857";
                geo.DesignPoint = new Point3d(10, 20, 30);
                geo.NorthDirection = new Vector2d(1, 1);
                geo.postToDb();
                tr.AddNewlyCreatedDBObject(geo, true);
                tr.Commit();
            }
            db.Longitude = 200;
            db.Latitude = -95;

            GeoLocationWindowVM vm = new GeoLocationWindowVM("3857");

            Assert.Equal(180, vm.InputLatitudeAndLongitude.Longitude);
            Assert.Equal(-90, vm.InputLatitudeAndLongitude.Latitude);
            Assert.Equal(new double?[] { 10, 20, 30 }, new[] { vm.InputInsertPoint.X, vm.InputInsertPoint.Y, vm.InputInsertPoint.Z });
            Assert.Equal(45, vm.InputNorthAngle.Angle.Value, 6);
            Assert.Equal("3857", vm.InputCoordinate.Code);
        }

        [Fact]
        public void GeoLocationDialogWithoutGeolocationKeepsTheDefaults()
        {
            OpenDrawing("Unlocated.dwg");

            GeoLocationWindowVM vm = new GeoLocationWindowVM("no such system");

            Assert.Null(vm.InputLatitudeAndLongitude.Latitude);
            Assert.Null(vm.InputLatitudeAndLongitude.Longitude);
            Assert.Equal(new double?[] { 0, 0, 0 }, new[] { vm.InputInsertPoint.X, vm.InputInsertPoint.Y, vm.InputInsertPoint.Z });
            Assert.Equal(90, vm.InputNorthAngle.Angle);
            Assert.Equal("3857", vm.InputCoordinate.Code);
        }

        [Fact]
        public void GeoLocationDialogIsOkFollowsTheLatitudeRange()
        {
            OpenDrawing("Range.dwg");
            GeoLocationWindowVM vm = new GeoLocationWindowVM("4326");
            LatitudeAndLongitude input = vm.InputLatitudeAndLongitude;

            input.Longitude = 10;
            Assert.Null(input["Longitude"]);
            input.Latitude = 45;
            Assert.Null(input["Latitude"]);
            Assert.True(vm.IsOk);

            input.Latitude = 91;
            Assert.NotNull(input["Latitude"]);
            Assert.False(vm.IsOk);

            input.Latitude = -90;
            Assert.Null(input["Latitude"]);
            Assert.True(vm.IsOk);

            // Picking the insert point on screen needs no typed coordinates.
            vm.InputInsertPoint.X = null;
            Assert.Null(vm.InputInsertPoint["X"]);
            Assert.True(vm.IsOk);
        }

        [Fact]
        public void CoordinateSystemStoreKeepsTheLastNameAndWkt()
        {
            OpenDrawing("Store.dwg");
            string wkt = "GEOGCS[\"First\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]],PRIMEM[\"Greenwich\",0],UNIT[\"Degree\",0.0174532925199433]]";

            ZwDatabaseHelper.SetCoordinateSystem(wkt, "First", "ZWGIS_CRS");
            Assert.Equal(new List<string> { "First", wkt }, ZwDatabaseHelper.GetCoordinateSystem("ZWGIS_CRS"));

            ZwDatabaseHelper.SetCoordinateSystem("PROJCS[\"Second\"]", "Second", "ZWGIS_CRS");
            Assert.Equal(new List<string> { "Second", "PROJCS[\"Second\"]" }, ZwDatabaseHelper.GetCoordinateSystem("ZWGIS_CRS"));
        }

        [Fact]
        public void GeoCSModelReadsWhatItsPatternsFind()
        {
            GeoCSModel model = new GeoCSModel("GEOGCS[\"GCS_Test\",DATUM[\"D_Test\",SPHEROID[\"Test_Spheroid\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",10.5],UNIT[\"Degree\",0.0174532925199433]]");

            Assert.Equal("GCS_Test", model.Name);
            Assert.Equal("GCS_Test", model.GeoCSName);
            Assert.Equal("D_Test", model.Datum);
            Assert.Equal("Test_Spheroid", model.SpheroId);
            Assert.Equal(6378137.0, model.LongHalfAxis);
            Assert.Equal(6356752.314, model.ShortHalfAxis, 3);
            Assert.Equal("Greenwich", model.Primem);
            Assert.Equal(10.5, model.PositiveLongitude);

            // The WKT's numbers keep their dot where the machine's culture writes a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                GeoCSModel german = new GeoCSModel("GEOGCS[\"GCS_Test\",DATUM[\"D_Test\",SPHEROID[\"Test_Spheroid\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",10.5]]");
                Assert.Equal(new[] { 6378137.0, 298.257223563, 10.5 }, new[] { german.LongHalfAxis, german.Oblateness, german.PositiveLongitude });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            GeoCSModel spaced = new GeoCSModel("GEOGCS[\"GCS WGS 1984\",DATUM[\"D WGS\",SPHEROID[\"WGS 84\",6378137.0,298.257223563]]]");
            Assert.Null(spaced.Name);
            Assert.Null(spaced.Datum);
            Assert.Null(spaced.SpheroId);
            Assert.Equal(0, spaced.LongHalfAxis);
        }
    }
}
