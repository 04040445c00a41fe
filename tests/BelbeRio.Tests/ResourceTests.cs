/*
 * Checks the plug-in's resources and its platform map list after Initialize: every declared
 * resource exists with its type, unit names are distinct and map back to their codes, and the
 * shipped map list reads into platforms and maps whose covers are exactly the bitmap resources.
 * ConfigFolder points the GIS config folder at a temporary folder through an environment variable,
 * optionally seeded with the shipped map list, so ReadConfig and SaveConfig work on a private
 * copy; disposing it restores the variable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;
using BelbeRio.Properties;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.Tests
{
    /// <summary>
    /// Points the GIS module's config folder (ZWGEO_CONFIG_DIR) at a fresh temporary folder,
    /// optionally holding a copy of the shipped map list, and puts everything back on Dispose.
    /// </summary>
    internal sealed class ConfigFolder : IDisposable
    {
        private const string Variable = "ZWGEO_CONFIG_DIR";
        /// <summary>
        /// Read when the instance is created, before the constructor changes the variable. Dispose
        /// puts this value back, and a null value removes the variable.
        /// </summary>
        private readonly string _previous = Environment.GetEnvironmentVariable(Variable);

        public ConfigFolder(bool withShippedMapList)
        {
            // A GUID in "N" form, 32 hex digits, makes the folder unique to this instance.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "BelbeRioConfig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            if (withShippedMapList)
            {
                // The map list is copied in before the variable points at the folder.
                File.Copy(ResourceTests.ShippedMapList, MapList);
            }
            Environment.SetEnvironmentVariable(Variable, Path);
        }

        public string Path { get; }

        public string MapList => System.IO.Path.Combine(Path, ResourceTests.MapListFile);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(Variable, _previous);
            // The recursive delete also removes files written by SaveConfig or by the tests.
            Directory.Delete(Path, true);
        }
    }

    public class ResourceTests
    {
        internal const string MapListFile = "PlatformMap.txt";

        /// <summary>The map list the build copies beside the plug-in, so into the test's output folder.</summary>
        internal static string ShippedMapList
        {
            get
            {
                string besidePlugIn = Path.Combine(Path.GetDirectoryName(typeof(PlugInApplication).Assembly.Location), MapListFile);
                string inOutputFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MapListFile);
                // The copy beside the plug-in wins. The output folder is used only when that copy
                // is missing and the output one exists. With neither present, the path beside the
                // plug-in is returned, and the map list test's existence check fails on that path.
                return File.Exists(besidePlugIn) || !File.Exists(inOutputFolder) ? besidePlugIn : inOutputFolder;
            }
        }

        [Fact]
        public void AResourceStringResolvesToItsTextAfterLoading()
        {
            new PlugInApplication().Initialize();

            Assert.Equal("Map Catalogue", BelbeRioRes.IDS_MAPCATALOGUE_TITLE_LOCALNAME);
            Assert.Equal("Drawing files (*.dwg)|*.dwg", BelbeRioRes.IDS_GEO_SWITCH_CS_SAVE_FILE_FILTER);
            // 7 fills the found count, the line entity text fills the label, and 5 fills the
            // converted count.
            Assert.Equal("Line: 7 found, 1 skipped on locked layers, 5 converted, 1 failed.\n",
                string.Format(BelbeRioRes.IDS_GEO_SWITCH_CS_LOG_FORMAT, 7, BelbeRioRes.IDS_GEO_SWITCH_CS_ENTITY_LINE, 1, 5, 1));
        }

        [Fact]
        public void EveryDeclaredResourceIsThereWithItsType()
        {
            new PlugInApplication().Initialize();

            foreach (PropertyInfo property in typeof(BelbeRioRes).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // These two are the resource class's own plumbing, not resources.
                if (property.Name == nameof(BelbeRioRes.ResourceManager) || property.Name == nameof(BelbeRioRes.Culture))
                    continue;
                object value = property.GetValue(null);
                Assert.True(value != null, property.Name + " is missing");
                // The value must be of the property's declared type, not merely non-null.
                Assert.IsType(property.PropertyType, value);
                if (value is string text)
                    Assert.False(string.IsNullOrWhiteSpace(text), property.Name + " is blank");
            }
        }

        [Fact]
        public void EveryUnitHasItsOwnName()
        {
            new PlugInApplication().Initialize();

            List<string> names = UnitsModel.g_ListUnits.Select(unit => unit.Name).ToList();
            // The unit list holds exactly 21 units.
            Assert.Equal(21, names.Count);
            Assert.All(names, name => Assert.False(string.IsNullOrEmpty(name)));
            // A distinct count equal to the full count means no name repeats.
            Assert.Equal(names.Count, names.Distinct().Count());

            // The Set Coordinate dialog shows the drawing's unit by its g_dicUnits name and finds it
            // again in g_ListUnits by that name.
            foreach (KeyValuePair<UnitsValue, UnitsModel> unit in UnitsModel.g_dicUnits)
            {
                // Single fails when a name is missing and also when it is repeated.
                Assert.Equal(unit.Key, UnitsModel.g_ListUnits.Single(model => model.Name == unit.Value.Name).UnitCode);
            }
        }

        [Fact]
        public void TheShippedMapListGivesThePlatformsAndTheirMaps()
        {
            Assert.True(File.Exists(ShippedMapList), "the build copies " + MapListFile + " beside the plug-in");
            using (new ConfigFolder(withShippedMapList: true))
            {
                PlatformMapConfigContent content = PlatformMapConfig.ReadConfig();

                Assert.NotNull(content);
                // Ordinal sorting keeps the expected order independent of culture.
                Assert.Equal(new[] { "ArcGIS", "Bing", "Google", "OpenStreetMap", "Tianditu" },
                    content.PlatformMapTypeDictionary.Keys.OrderBy(key => key, StringComparer.Ordinal));
                Assert.All(content.PlatformMapTypeDictionary.Values, platform => Assert.False(string.IsNullOrEmpty(platform.Name)));

                List<string> bitmaps = typeof(BelbeRioRes).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Where(property => property.PropertyType == typeof(Bitmap)).Select(property => property.Name).ToList();
                // The two lists are compared sorted, so every Bitmap resource is some map's cover
                // and every cover is a Bitmap resource, with equal counts.
                Assert.Equal(bitmaps.OrderBy(name => name), content.PlatformMapInfoList.Select(map => map.CoverName).OrderBy(name => name));

                foreach (PlatformMapInfo map in content.PlatformMapInfoList)
                {
                    Assert.Contains(map.SourceLabel, content.PlatformMapTypeDictionary.Keys);
                    Assert.IsType<Bitmap>(BelbeRioRes.ResourceManager.GetObject(map.CoverName));
                    Assert.False(string.IsNullOrEmpty(map.Name));
                    Assert.Contains(map.StyleLabel, new[] { "WMS", "WMTS" });
                    // Each map URL must be absolute and use https.
                    Assert.True(Uri.TryCreate(map.Url, UriKind.Absolute, out Uri url) && url.Scheme == Uri.UriSchemeHttps, map.Url);

                    PlatformMapType platform = content.PlatformMapTypeDictionary[map.SourceLabel];
                    // A key is asked for only where one is needed, and the key starts empty, not null.
                    Assert.NotNull(platform.Key);
                    // KeyUrl is checked only for maps that need a key.
                    if (map.NeedKey)
                        Assert.False(string.IsNullOrEmpty(platform.KeyUrl), map.SourceLabel + " needs a KeyUrl");
                }
            }
        }

        [Fact]
        public void AKeySavedWithSaveConfigReadsBack()
        {
            using (ConfigFolder folder = new ConfigFolder(withShippedMapList: true))
            {
                PlatformMapConfigContent content = PlatformMapConfig.ReadConfig();
                content.PlatformMapTypeDictionary["Tianditu"].Key = "0123456789abcdef";

                Assert.True(PlatformMapConfig.SaveConfig(content));

                PlatformMapConfigContent saved = PlatformMapConfig.ReadConfig();
                Assert.Equal("0123456789abcdef", saved.PlatformMapTypeDictionary["Tianditu"].Key);
                Assert.Equal(content.PlatformMapInfoList.Count, saved.PlatformMapInfoList.Count);
                // The saved file differs byte for byte from the shipped copy, so SaveConfig
                // rewrote the file in the temporary folder.
                Assert.NotEqual(File.ReadAllBytes(ShippedMapList), File.ReadAllBytes(folder.MapList));
            }
        }

        [Fact]
        public void AMissingOrForeignMapListReadsAsNull()
        {
            using (ConfigFolder folder = new ConfigFolder(withShippedMapList: false))
            {
                // With no map list in the folder, ReadConfig gives null.
                Assert.Null(PlatformMapConfig.ReadConfig());

                // Plain JSON of the right shape, but not encrypted as SaveConfig writes it.
                File.WriteAllText(folder.MapList, "{\"Version\":\"1.0.0\",\"PlatformMapTypeDictionary\":{},\"PlatformMapInfoList\":[]}");
                // Text not in SaveConfig's written form also gives null rather than an exception.
                Assert.Null(PlatformMapConfig.ReadConfig());
            }
        }
    }
}
