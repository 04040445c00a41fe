/*
 * Checks that plug-in start-up takes its resource culture from the VERLAN system variable. Also
 * checks that MapCSRWindow on a drawing without geolocation prints the not-found message and
 * returns false.
 */
using System;
using System.IO;
using BelbeRio.Properties;
using Xunit;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace BelbeRio.Tests
{
    public class PlugInTests
    {
        [Fact]
        public void LoadingWithVerlanSetsTheResourceCulture()
        {
            object verlan = Application.GetSystemVariable("VERLAN");
            try
            {
                Application.SetSystemVariable("VERLAN", "zh-CN");
                new PlugInApplication().Initialize();
                Assert.Equal("zh-CN", BelbeRioRes.Culture.Name);
            }
            finally
            {
                // Restoring VERLAN and initializing again puts the culture back for later tests.
                Application.SetSystemVariable("VERLAN", verlan);
                new PlugInApplication().Initialize();
            }
        }

        [Fact]
        public void MapCSRWindowWithoutGeolocationWritesTheMessageAndReturnsFalse()
        {
            // A new drawing, which has no geolocation.
            Application.DocumentManager.Add("NoGeolocation.dwg");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Output is captured because the command writes its message to the console.
            Console.SetOut(output);
            try
            {
                Assert.False(Commands.MapCSRWindow());
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains(BelbeRioRes.IDS_GEO_REMOVE_CS_NOT_FOUND, output.ToString());
        }
    }
}
