using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelbeRio.ViewModel;
using BelbeRio.ViewModel.GISContentManagePalette;
using Xunit;
using ZwGeoManaged;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace BelbeRio.Tests
{
    public class MapContentsTests : IDisposable
    {
        private readonly CapabilitiesServer _server;
        private readonly TextWriter _console = Console.Out;
        private readonly GISContentManagePaletteVM _palette = GISContentManagePaletteVM.Instance;

        public MapContentsTests()
        {
            _server = new CapabilitiesServer(new Dictionary<string, string> { { "/wms", CapabilitiesServer.Wms130 } });
            // Each test works on a drawing of its own, which starts without imported layers.
            Application.DocumentManager.Add("MapContentsTests.dwg");
            Application.SetSystemVariable("TILEMODE", 1);
            SetViewDirection(new Vector3d(0, 0, 1));
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Application.SetSystemVariable("TILEMODE", 1);
            _server.Dispose();
        }

        /// <summary>The layers Rivers and Highways as the served WMS document gives them.</summary>
        private List<ZwOWSManagedLayerData> ServiceLayers()
        {
            var serviceData = new ZwOWSManagedMapServiceData();
            serviceData.Initial(_server.BaseUrl + "wms", "WMS", "1.3.0", "", "");
            var obtain = new ZwOWSManagedServiceMetadataObtain();
            Assert.True(obtain.GetMetadataIsSuccess(serviceData));
            List<ZwOWSManagedLayer> top = obtain.GetRootLayer().GetChild();
            return new List<ZwOWSManagedLayerData> { obtain.GetLayerData(top[0]), obtain.GetLayerData(top[1].GetChild()[0]) };
        }

        /// <summary>Both service layers, imported into the active drawing.</summary>
        private List<ZwOWSManagedLayerData> ImportServiceLayers()
        {
            List<ZwOWSManagedLayerData> layers = ServiceLayers();
            layers.ForEach(ZwOWSManagedMapData.AddLayer);
            return layers;
        }

        private static ImportedLayerInfo Info(ZwOWSManagedLayerData layer)
        {
            return new ImportedLayerInfo(layer.GetLayerTitle(), layer);
        }

        private static Editor ActiveEditor => Application.DocumentManager.MdiActiveDocument.Editor;

        private static void SetViewDirection(Vector3d direction)
        {
            ViewTableRecord view = ActiveEditor.GetCurrentView();
            view.ViewDirection = direction;
            ActiveEditor.SetCurrentView(view);
        }

        private StringWriter CaptureConsole()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            return output;
        }

        /// <summary>
        /// Runs a path that ends in the host's WPF message box, which throws under Mono: the state
        /// around it is what the test checks.
        /// </summary>
        private static void EndsInMessageBox(Action action)
        {
            Assert.ThrowsAny<Exception>(action);
        }

        [Fact]
        public void TheImportedLayerListFollowsTheActiveDrawing()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();
            ZwOWSManagedMapData.SetLayerShowStatus(layers[1], false);
            ZwOWSManagedMapData.SetLayerDynamicStatus(layers[1], true);
            Document mapped = Application.DocumentManager.MdiActiveDocument;
            var expected = new[] { ("Rivers", true, false), ("Highways", false, true) };

            Commands.InitPaletteRector();
            Assert.Equal(expected, ImportedLayers.CurrDocLayerInfoList.Select(i => (i.LayerName, i.Visibility, i.IsDynamic)));

            Application.DocumentManager.Add("Other.dwg");
            Assert.Empty(ImportedLayers.CurrDocLayerInfoList);

            Application.DocumentManager.MdiActiveDocument = mapped;
            Assert.Equal(expected, ImportedLayers.CurrDocLayerInfoList.Select(i => (i.LayerName, i.Visibility, i.IsDynamic)));
        }

        [Fact]
        public void RemoveTakesTheLayerOutOfTheDrawing()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();

            _palette.RemoveCommand.Execute(Info(layers[0]));

            Assert.Equal(new[] { layers[1] }, ZwOWSManagedMapData.GetLayerList());
        }

        [Fact]
        public void ZoomToSetsTheViewToTheLayersExtents()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();

            _palette.ZoomToCommand.Execute(Info(layers[0]));

            // Rivers spans 1000.5,2000.25 to 3000.5,4000.75.
            ViewTableRecord view = ActiveEditor.GetCurrentView();
            Assert.Equal(2000.5, view.CenterPoint.X);
            Assert.Equal(3000.5, view.CenterPoint.Y);
            Assert.Equal(2000, view.Width);
            Assert.Equal(2000.5, view.Height);
        }

        [Fact]
        public void AreaCaptureSendsTheImageCommandForTheLayer()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();
            StringWriter output = CaptureConsole();

            _palette.AreaCaptureCommand.Execute(Info(layers[0]));

            Assert.Contains("GEOMAPIMAGE\nRivers\n", output.ToString());
        }

        [Fact]
        public void AreaCaptureNeedsATopViewAndAVisibleLayer()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();
            ZwOWSManagedMapData.SetLayerShowStatus(layers[1], false);
            StringWriter output = CaptureConsole();

            EndsInMessageBox(() => _palette.AreaCaptureCommand.Execute(Info(layers[1])));
            SetViewDirection(new Vector3d(1, 1, 1));
            EndsInMessageBox(() => _palette.AreaCaptureCommand.Execute(Info(layers[0])));

            Assert.DoesNotContain("GEOMAPIMAGE", output.ToString());
        }

        [Fact]
        public void TheSwitchesReachTheLayer()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();
            ImportedLayerInfo info = Info(layers[0]);

            info.Visibility = false;
            info.IsDynamic = true;

            Assert.False(layers[0].GetLayerShowStatus());
            Assert.True(layers[0].GetLayerDynamicStatus());
        }

        [Fact]
        public void OutsideModelSpaceNothingChanges()
        {
            List<ZwOWSManagedLayerData> layers = ImportServiceLayers();
            ImportedLayerInfo info = Info(layers[0]);
            ViewTableRecord before = ActiveEditor.GetCurrentView();
            Point2d center = before.CenterPoint;
            double width = before.Width;
            StringWriter output = CaptureConsole();
            Application.SetSystemVariable("TILEMODE", 0);

            EndsInMessageBox(() => _palette.RemoveCommand.Execute(info));
            EndsInMessageBox(() => _palette.ZoomToCommand.Execute(info));
            EndsInMessageBox(() => _palette.AreaCaptureCommand.Execute(info));
            EndsInMessageBox(() => info.Visibility = false);
            EndsInMessageBox(() => info.IsDynamic = true);

            Assert.Equal(layers, ZwOWSManagedMapData.GetLayerList());
            Assert.Equal(center, ActiveEditor.GetCurrentView().CenterPoint);
            Assert.Equal(width, ActiveEditor.GetCurrentView().Width);
            Assert.DoesNotContain("GEOMAPIMAGE", output.ToString());
            Assert.True(info.Visibility && layers[0].GetLayerShowStatus());
            Assert.False(info.IsDynamic || layers[0].GetLayerDynamicStatus());
        }
    }
}
