// Stands in for the CAD host's .NET API: colours and transparency (ZwSoft.ZwCAD.Colors).
namespace ZwSoft.ZwCAD.Colors
{
    public class Color { }

    public struct Transparency { }
}
