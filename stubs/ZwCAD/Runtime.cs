// Stands in for the CAD host's .NET API: plug-in loading and host errors (ZwSoft.ZwCAD.Runtime,
// ZwSoft.ZwCAD.Internal).
namespace ZwSoft.ZwCAD.Runtime
{
    /// <summary>A plug-in's entry point: the host calls Initialize on load and Terminate on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>An error the host reports.</summary>
    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}

namespace ZwSoft.ZwCAD.Internal
{
    public static class Utils
    {
        /// <summary>Thumbnails are not drawn here.</summary>
        public static void SaveThumbnailEx(DatabaseServices.Database db, bool updateThumbnail, bool zoomExtents) { }
    }
}
