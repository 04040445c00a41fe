/*
 * Tests how map-service capabilities load into the services layer tree, how services are saved,
 * and what the palette's commands do, against a local HTTP server that serves fixed capabilities
 * documents. xUnit makes a new instance for each test. The config folder field is set up first, so
 * every saved service lands in an empty temporary folder. The constructor then clears the shared
 * layer list, binds the dispatcher to the current thread and starts the server. A tree root
 * reaches its saved data through the persistent key that SavedRoot attaches, and LoadChild fetches
 * capabilities from that data's URL to fill ChildLayerList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;
using BelbeRio.ViewModel;
using BelbeRio.ViewModel.GISLinkManagePalette;
using GalaSoft.MvvmLight.Threading;
using Xunit;
using ZwGeoManaged;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BelbeRio.Tests
{
    /// <summary>
    /// Serves capabilities documents on 127.0.0.1 at a free port and notes each request's URL and
    /// Authorization header. A path it does not hold answers 404.
    /// </summary>
    internal sealed class CapabilitiesServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Maps a request path, without its query string, to the document sent back for it.
        /// </summary>
        private readonly IDictionary<string, string> _documents;
        private readonly Thread _thread;

        public CapabilitiesServer(IDictionary<string, string> documents)
        {
            _documents = documents;
            // HttpListener requires a prefix that ends in a slash, hence the trailing "/".
            BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(BaseUrl);
            // The listener starts before the serving thread, so a request made as soon as the
            // constructor returns waits for GetContext instead of being refused.
            _listener.Start();
            // As a background thread it cannot keep the test process alive.
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public string BaseUrl { get; }

        /// <summary>
        /// Raw URLs, query strings included, in order of arrival. Authorizations holds the matching
        /// header at the same index, or null when the request sent none.
        /// </summary>
        public List<string> RequestUrls { get; } = new List<string>();

        public List<string> Authorizations { get; } = new List<string>();

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port. The probe stops at once so
            // the caller can use that port, or rely on nothing listening there.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Blocks until a request arrives, and throws once Dispose stops the listener;
                    // that exception is the loop's only exit.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Both lists grow under one lock, so an entry in one always has its partner at the
                // same index.
                lock (RequestUrls)
                {
                    RequestUrls.Add(context.Request.RawUrl);
                    Authorizations.Add(context.Request.Headers["Authorization"]);
                }
                // Matching uses AbsolutePath, so "/wms?SERVICE=WMS&..." finds the "/wms" document.
                if (_documents.TryGetValue(context.Request.Url.AbsolutePath, out string document))
                {
                    byte[] body = Encoding.UTF8.GetBytes(document);
                    context.Response.ContentType = "text/xml";
                    // The length is set before the UTF-8 body is written.
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    // A path with no document answers 404 with an empty body.
                    context.Response.StatusCode = 404;
                }
                // Closing the response in both branches completes the client's read.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Stopping and closing the listener makes the blocked GetContext throw, which ends
            // Serve; Join then waits up to five seconds for the thread.
            _listener.Stop();
            _listener.Close();
            _thread.Join(5000);
        }

        /// <summary>
        /// The root layer World has a Title but no Name and carries the CRS list its descendants
        /// may inherit. Rivers names its own CRS and two styles, Roads is a folder of two named
        /// leaves, and Streets has neither CRS nor box.
        /// </summary>
        public const string Wms130 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<WMS_Capabilities version=""1.3.0"" xmlns=""http://www.opengis.net/wms"">
  <Service><Name>WMS</Name><Title>Test maps</Title></Service>
  <Capability>
    <Layer>
      <Title>World</Title>
      <CRS>EPSG:4326</CRS>
      <CRS>EPSG:3857</CRS>
      <BoundingBox CRS=""EPSG:4326"" minx=""-90"" miny=""-180"" maxx=""90"" maxy=""180""/>
      <Layer queryable=""1"">
        <Name>rivers</Name>
        <Title>Rivers</Title>
        <CRS>EPSG:3857</CRS>
        <BoundingBox CRS=""EPSG:4326"" minx=""1"" miny=""2"" maxx=""3"" maxy=""4""/>
        <BoundingBox CRS=""EPSG:3857"" minx=""1000.5"" miny=""2000.25"" maxx=""3000.5"" maxy=""4000.75""/>
        <Style><Name>blue</Name><Title>Blue</Title></Style>
        <Style><Name>grey</Name><Title>Grey</Title></Style>
      </Layer>
      <Layer>
        <Title>Roads</Title>
        <Layer>
          <Name>highways</Name>
          <Title>Highways</Title>
          <BoundingBox CRS=""EPSG:4326"" minx=""10"" miny=""20"" maxx=""30"" maxy=""40""/>
          <Style><Name>red</Name></Style>
        </Layer>
        <Layer>
          <Name>streets</Name>
          <Title>Streets</Title>
        </Layer>
      </Layer>
    </Layer>
  </Capability>
</WMS_Capabilities>";

        /// <summary>
        /// Two flat layers, each linked to a tile matrix set whose SupportedCRS becomes that
        /// layer's CRS.
        /// </summary>
        public const string Wmts100 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<Capabilities xmlns=""http://www.opengis.net/wmts/1.0"" xmlns:ows=""http://www.opengis.net/ows/1.1"" version=""1.0.0"">
  <ows:ServiceIdentification><ows:Title>Test tiles</ows:Title><ows:ServiceType>OGC WMTS</ows:ServiceType><ows:ServiceTypeVersion>1.0.0</ows:ServiceTypeVersion></ows:ServiceIdentification>
  <Contents>
    <Layer>
      <ows:Title>Satellite</ows:Title>
      <ows:WGS84BoundingBox><ows:LowerCorner>-180 -85.5</ows:LowerCorner><ows:UpperCorner>180 85.5</ows:UpperCorner></ows:WGS84BoundingBox>
      <ows:Identifier>satellite</ows:Identifier>
      <Style isDefault=""true""><ows:Identifier>default</ows:Identifier></Style>
      <Format>image/jpeg</Format>
      <TileMatrixSetLink><TileMatrixSet>GoogleMapsCompatible</TileMatrixSet></TileMatrixSetLink>
    </Layer>
    <Layer>
      <ows:Title>Terrain</ows:Title>
      <ows:WGS84BoundingBox><ows:LowerCorner>5.5 45.25</ows:LowerCorner><ows:UpperCorner>10.5 48.75</ows:UpperCorner></ows:WGS84BoundingBox>
      <ows:Identifier>terrain</ows:Identifier>
      <Style isDefault=""true""><ows:Identifier>shaded</ows:Identifier></Style>
      <Format>image/png</Format>
      <TileMatrixSetLink><TileMatrixSet>WorldCRS84</TileMatrixSet></TileMatrixSetLink>
    </Layer>
    <TileMatrixSet>
      <ows:Identifier>GoogleMapsCompatible</ows:Identifier>
      <ows:SupportedCRS>urn:ogc:def:crs:EPSG::3857</ows:SupportedCRS>
      <TileMatrix><ows:Identifier>0</ows:Identifier><ScaleDenominator>559082264.03</ScaleDenominator><TopLeftCorner>-20037508.34 20037508.34</TopLeftCorner><TileWidth>256</TileWidth><TileHeight>256</TileHeight><MatrixWidth>1</MatrixWidth><MatrixHeight>1</MatrixHeight></TileMatrix>
    </TileMatrixSet>
    <TileMatrixSet>
      <ows:Identifier>WorldCRS84</ows:Identifier>
      <ows:SupportedCRS>urn:ogc:def:crs:OGC:1.3:CRS84</ows:SupportedCRS>
      <TileMatrix><ows:Identifier>0</ows:Identifier><ScaleDenominator>279541132.01</ScaleDenominator><TopLeftCorner>-180 90</TopLeftCorner><TileWidth>256</TileWidth><TileHeight>256</TileHeight><MatrixWidth>2</MatrixWidth><MatrixHeight>1</MatrixHeight></TileMatrix>
    </TileMatrixSet>
  </Contents>
</Capabilities>";
    }

    public class MapServiceTests : IDisposable
    {
        private readonly ConfigFolder _configFolder = new ConfigFolder(withShippedMapList: false);
        private readonly CapabilitiesServer _server;

        public MapServiceTests()
        {
            // The node list is static, so entries left by an earlier test are removed first.
            MapLayerInfo.LayerTreeNodeList.Clear();
            // A load reports through DispatcherHelper: bound to this thread, it runs at once. Expanding
            // a service runs the same LoadChild on a worker, whose hand-over to the UI thread
            // (Dispatcher.BeginInvoke) Mono does not implement, so the tests call LoadChild here.
            DispatcherHelper.Reset();
            // Reset comes first because Initialize leaves an already set dispatcher in place,
            // which would keep an earlier test's thread.
            DispatcherHelper.Initialize();
            // Only these two paths are served; anything else the loader asks for answers 404.
            _server = new CapabilitiesServer(new Dictionary<string, string>
            {
                { "/wms", CapabilitiesServer.Wms130 },
                { "/wmts", CapabilitiesServer.Wmts100 },
            });
        }

        public void Dispose()
        {
            // The server stops first. The shared list and dispatcher binding are cleared next, and
            // the config folder is restored and deleted last.
            _server.Dispose();
            MapLayerInfo.LayerTreeNodeList.Clear();
            DispatcherHelper.Reset();
            _configFolder.Dispose();
        }

        /// <summary>
        /// Saves the data to the services file and gives the root the key it returns. The root gets
        /// only a name and type directly, so the URL, version and credentials reach LoadChild
        /// through that key.
        /// </summary>
        private static LayerTreeRoot SavedRoot(CustomServicesSaveData saveData)
        {
            var root = new LayerTreeRoot(saveData.Name, ServicesTypeEnum.Get(saveData.ServicesType));
            root.PersistentSaveKey = CustomServicesSaver.Save(saveData);
            return root;
        }

        /// <summary>
        /// A WMS 1.3.0 root on the server's /wms path. The load runs on the calling thread and is
        /// finished when LoadChild returns.
        /// </summary>
        private LayerTreeRoot LoadedWmsRoot()
        {
            LayerTreeRoot root = SavedRoot(new CustomServicesSaveData("Maps", _server.BaseUrl + "wms", "WMS", "1.3.0"));
            root.LoadChild();
            return root;
        }

        private static string[] Titles(IEnumerable<LayerTreeNode> nodes)
        {
            return nodes.Select(n => n.LayerName).ToArray();
        }

        /// <summary>
        /// Formats extents as "minX,minY,maxX,maxY" in the current culture, the form MapExtents is
        /// compared with; Box(10, 20, 30, 40) gives "10,20,30,40".
        /// </summary>
        private static string Box(double minX, double minY, double maxX, double maxY)
        {
            return string.Format("{0},{1},{2},{3}", minX, minY, maxX, maxY);
        }

        [Fact]
        public void WmsCapabilitiesLoadIntoTheServicesLayerTree()
        {
            LayerTreeRoot root = LoadedWmsRoot();

            Assert.True(root.IsLoadSucceed);
            Assert.True(root.CanImport);
            // Exactly one request was made, and its query names the service, the request and the
            // saved version.
            Assert.Equal("/wms?SERVICE=WMS&REQUEST=GetCapabilities&VERSION=1.3.0", _server.RequestUrls.Single());
            // The unnamed World layer is not a node itself: its children Rivers and Roads form the
            // top level.
            Assert.Equal(new[] { "Rivers", "Roads" }, Titles(root.ChildLayerList));
            LayerTreeNode rivers = root.ChildLayerList[0];
            Assert.Equal("EPSG:3857", rivers.CRS);
            // Rivers' CRS is EPSG:3857, so its extents come from the box with that CRS, not from
            // the EPSG:4326 box listed first.
            Assert.Equal(Box(1000.5, 2000.25, 3000.5, 4000.75), rivers.MapExtents);
            // Of the two styles, the first one, blue, is chosen.
            Assert.Equal("blue", rivers.StyleName);
            LayerTreeNode roads = root.ChildLayerList[1];
            // Roads has no Name, yet it still becomes a node that holds its sublayers.
            Assert.Equal(new[] { "Highways", "Streets" }, Titles(roads.ChildLayerList));
            // Highways names no CRS of its own: it has the first of its parent layer's.
            Assert.Equal("EPSG:4326", roads.ChildLayerList[0].CRS);
            // The extents are Highways' own box, whose CRS matches the inherited one.
            Assert.Equal(Box(10, 20, 30, 40), roads.ChildLayerList[0].MapExtents);
        }

        [Fact]
        public void WmtsCapabilitiesLoadIntoTheServicesLayerTree()
        {
            LayerTreeRoot root = SavedRoot(new CustomServicesSaveData("Tiles", _server.BaseUrl + "wmts", "WMTS", "1.0.0"));

            root.LoadChild();

            Assert.True(root.IsLoadSucceed);
            // A WMTS request carries no VERSION parameter.
            Assert.Equal("/wmts?SERVICE=WMTS&REQUEST=GetCapabilities", _server.RequestUrls.Single());
            Assert.Equal(new[] { "Satellite", "Terrain" }, Titles(root.ChildLayerList));
            // WMTS layers load as flat leaves with no sublayers.
            Assert.All(root.ChildLayerList, n => Assert.Empty(n.ChildLayerList));
            LayerTreeNode terrain = root.ChildLayerList[1];
            // The CRS comes from the tile matrix set that Terrain links to. The extents come from
            // its WGS84BoundingBox corners, lower then upper: "5.5 45.25" and "10.5 48.75" give
            // Box(5.5, 45.25, 10.5, 48.75).
            Assert.Equal("urn:ogc:def:crs:OGC:1.3:CRS84", terrain.CRS);
            Assert.Equal(Box(5.5, 45.25, 10.5, 48.75), terrain.MapExtents);
            // The style chosen is the one marked isDefault, not merely the first.
            Assert.Equal("shaded", terrain.StyleName);
            // Satellite takes the SupportedCRS of the matrix set it links to, a different one from
            // Terrain's.
            Assert.Equal("urn:ogc:def:crs:EPSG::3857", root.ChildLayerList[0].CRS);
        }

        [Fact]
        public void TheSavedUserNameAndPasswordGoAsBasicCredentials()
        {
            var saveData = new CustomServicesSaveData("Maps", _server.BaseUrl + "wms", "WMS", "1.3.0") { UserName = "ann", Password = "s3cret" };
            LayerTreeRoot root = SavedRoot(saveData);

            root.LoadChild();

            Assert.True(root.IsLoadSucceed);
            // The expected header is "Basic " followed by the Base64 of "user:password" in UTF-8.
            // The server never sends a challenge, so Single also proves the credentials went out
            // on the first and only request.
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:s3cret")), _server.Authorizations.Single());
        }

        [Fact]
        public void AServiceThatDoesNotAnswerFailsToLoad()
        {
            // FreePort hands back a port its probe has just released, so nothing listens there and
            // the connection is refused.
            LayerTreeRoot root = SavedRoot(new CustomServicesSaveData("Gone", "http://127.0.0.1:" + CapabilitiesServer.FreePort() + "/wms", "WMS", "1.3.0"));

            root.LoadChild();

            // A failed load leaves the root unimportable and without children.
            Assert.True(root.IsLoadFail);
            Assert.False(root.CanImport);
            Assert.Empty(root.ChildLayerList);
        }

        /// <summary>
        /// The palette after its start-up read of two saved services. The instance may have read the
        /// folder of an earlier test when it was made, so its list is emptied first.
        /// </summary>
        private GISLinkManagePaletteVM PaletteWithTwoServices()
        {
            GISLinkManagePaletteVM vm = GISLinkManagePaletteVM.Instance;
            MapLayerInfo.LayerTreeNodeList.Clear();
            CustomServicesSaver.Save(new CustomServicesSaveData("Maps", _server.BaseUrl + "wms", "WMS", "1.3.0"));
            CustomServicesSaver.Save(new CustomServicesSaveData("Tiles", _server.BaseUrl + "wmts", "WMTS", "1.0.0"));
            // InitialData reads both saved services into the list as roots that have not been
            // loaded yet.
            vm.InitialData();
            return vm;
        }

        [Fact]
        public void ThePaletteListsTheSavedServices()
        {
            GISLinkManagePaletteVM vm = PaletteWithTwoServices();

            // Roots appear in the order the services were saved.
            Assert.Equal(new[] { "Maps", "Tiles" }, vm.LayerTreeNodeList.Select(r => r.CustomName));
            Assert.Same(ServicesTypeEnum.WMS, vm.LayerTreeNodeList[0].ServicesType);
            // The persistent key's id is the service name.
            Assert.Equal("Tiles", vm.LayerTreeNodeList[1].PersistentSaveKey.KeyId);
            // Listing a service does not fetch its capabilities.
            Assert.False(vm.LayerTreeNodeList[0].IsLoadSucceed);
        }

        [Fact]
        public void RemoveTakesTheServiceOutOfTheFileAndTheList()
        {
            GISLinkManagePaletteVM vm = PaletteWithTwoServices();

            vm.RemoveCommand.Execute(vm.LayerTreeNodeList[0]);

            Assert.Equal(new[] { "Tiles" }, vm.LayerTreeNodeList.Select(r => r.CustomName));
            // Reading the file again shows the removal was saved, not only made in the list.
            Assert.True(CustomServicesSaver.ReadAllServicesSaveData(out IList<CustomServicesSaveData> saved));
            Assert.Equal(new[] { "Tiles" }, saved.Select(s => s.Name));
        }

        [Fact]
        public void ClearAllEmptiesTheFileAndTheList()
        {
            GISLinkManagePaletteVM vm = PaletteWithTwoServices();

            vm.ClearAllCommand.Execute(null);

            Assert.Empty(vm.LayerTreeNodeList);
            Assert.True(CustomServicesSaver.ReadAllServicesSaveData(out IList<CustomServicesSaveData> saved));
            Assert.Empty(saved);
        }

        private static void OpenNewModelSpaceDrawing()
        {
            Application.DocumentManager.Add("MapServiceTests.dwg");
            // A drawing is added for the import to go into, and TILEMODE 1 puts it in model space.
            Application.SetSystemVariable("TILEMODE", 1);
        }

        [Fact]
        public void ImportingALeafAddsItToTheDrawingsImportedLayers()
        {
            OpenNewModelSpaceDrawing();
            LayerTreeRoot root = LoadedWmsRoot();

            // The command takes the node to import as its parameter.
            GISLinkManagePaletteVM.Instance.ImportCommand.Execute(root.ChildLayerList[0]);

            ZwOWSManagedLayerData imported = ZwOWSManagedMapData.GetLayerList().Single();
            Assert.Equal("Rivers", imported.GetLayerTitle());
            Assert.True(imported.GetLayerShowStatus());
            // The layer comes in visible and not dynamic.
            Assert.False(imported.GetLayerDynamicStatus());
        }

        [Fact]
        public void ImportingAFolderAddsNothing()
        {
            OpenNewModelSpaceDrawing();
            LayerTreeRoot root = LoadedWmsRoot();

            // Roads is a node with sublayers, and importing it adds no layer at all.
            GISLinkManagePaletteVM.Instance.ImportCommand.Execute(root.ChildLayerList[1]);

            Assert.Empty(ZwOWSManagedMapData.GetLayerList());
        }

        [Fact]
        public void SelectingALayerShowsItsRows()
        {
            GISLinkManagePaletteVM vm = GISLinkManagePaletteVM.Instance;
            LayerTreeNode rivers = LoadedWmsRoot().ChildLayerList[0];

            // Setting the selection fills the metadata rows.
            vm.SelectedLayer = rivers;

            // The rows are title, CRS, style and extents, in that order.
            Assert.Equal(new[] { "Rivers", "EPSG:3857", "blue", Box(1000.5, 2000.25, 3000.5, 4000.75) },
                         vm.LayerMetadataInfoList.Select(row => row.Value));
            Assert.True(vm.EnableImported);

            vm.SelectedLayer = null;

            // Clearing the selection sets the row list to null, not to an empty list.
            Assert.Null(vm.LayerMetadataInfoList);
        }

        [Fact]
        public void SavedServicesRoundTripThroughTheEncryptedFile()
        {
            var maps = new CustomServicesSaveData("Maps", "http://127.0.0.1/wms", "WMS", "1.3.0") { UserName = "ann", Password = "s3cret" };
            PersistentKey mapsKey = CustomServicesSaver.Save(maps);
            PersistentKey tilesKey = CustomServicesSaver.Save(new CustomServicesSaveData("Tiles", "http://127.0.0.1/wmts", "WMTS", "1.0.0"));

            Assert.True(CustomServicesSaver.Get(mapsKey, out CustomServicesSaveData read));
            Assert.Equal(new[] { "Maps", "http://127.0.0.1/wms", "WMS", "1.3.0", "ann", "s3cret" },
                         new[] { read.Name, read.Url, read.ServicesType, read.Version, read.UserName, read.Password });
            // The password reads back equal, yet the file's text never holds it as written.
            Assert.DoesNotContain("s3cret", File.ReadAllText(Path.Combine(_configFolder.Path, "CustomServices.txt")));

            PersistentKey key = mapsKey;
            // Modify takes the key by ref and replaces it with one for the new name, so the old
            // key finds nothing.
            Assert.True(CustomServicesSaver.Modify(ref key, new CustomServicesSaveData("Rivers", "http://127.0.0.1/wms", "WMS", "1.1.1")));
            Assert.Equal("Rivers", key.KeyId);
            Assert.False(CustomServicesSaver.Get(mapsKey, out _));
            Assert.True(CustomServicesSaver.Get(key, out read));
            Assert.Equal("1.1.1", read.Version);

            Assert.True(CustomServicesSaver.Remove(key));
            Assert.False(CustomServicesSaver.Get(key, out _));
            // Removing one service leaves the other in the file.
            Assert.True(CustomServicesSaver.Get(tilesKey, out _));

            Assert.True(CustomServicesSaver.RemoveAll());
            Assert.False(CustomServicesSaver.Get(tilesKey, out _));
        }

        [Fact]
        public void ToSaveDataRefusesARelativeUrlAndNormalisesAnAbsoluteOne()
        {
            var info = new CustomServicesInfo { CustomName = "Maps", ServicesUrl = "maps/wms" };

            Assert.False(info.ToSaveData(out CustomServicesSaveData refused));
            // A relative URL is refused, and the out value is null.
            Assert.Null(refused);

            info.ServicesUrl = "HTTP://Maps.Example.COM";
            Assert.True(info.ToSaveData(out CustomServicesSaveData saved));
            // Uri normalisation lower-cases the scheme and host and adds the root path's slash.
            Assert.Equal("http://maps.example.com/", saved.Url);
            // A ServiceType left unset saves as WMTS.
            Assert.Equal("WMTS", saved.ServicesType);
        }

        [Fact]
        public void ValidationNeedsANameAndAnHttpUrl()
        {
            var info = new CustomServicesInfo();

            // The indexer gives an error text for a property, or null when that property is valid.
            // A new info has no name, so CustomName reports an error.
            Assert.NotNull(info["CustomName"]);
            Assert.False(info.IsValidated);

            info.CustomName = "Maps";
            info.ServicesUrl = "ftp://maps.example.com/";
            Assert.Null(info["CustomName"]);
            // An ftp URL fails validation, while the https one below passes.
            Assert.NotNull(info["ServicesUrl"]);
            Assert.False(info.IsValidated);

            info.ServicesUrl = "https://maps.example.com/wms";
            Assert.Null(info["ServicesUrl"]);
            Assert.True(info.IsValidated);
        }

        [Fact]
        public void ChoosingWmsSetsItsDefaultVersion()
        {
            var info = new CustomServicesInfo();
            // The default version, before any type is chosen.
            Assert.Equal("1.0.0", info.ServicesVersion);

            info.ServiceType = ServicesTypeEnum.WMS;
            Assert.Equal("1.3.0", info.ServicesVersion);

            info.ServicesVersion = "1.1.1";
            // Choosing WMS again after the version was edited by hand keeps the edited version.
            info.ServiceType = ServicesTypeEnum.WMS;
            Assert.Equal("1.1.1", info.ServicesVersion);
        }
    }
}
