// Stands in for the CAD host's GIS module (ZwGeoManaged): its reaction to a change of the drawing's coordinate system.
namespace ZwGeoManaged
{
    public static class ZwGeoCRSManaged
    {
        /// <summary>
        /// The host redraws the drawing's maps in the new coordinate system; the stand-in draws no maps,
        /// so there is nothing to update.
        /// </summary>
        public static void UpdateCRSandMap(bool update)
        {
        }
    }
}
