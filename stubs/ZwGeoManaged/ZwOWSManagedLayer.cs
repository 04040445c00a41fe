// Stands in for the CAD host's GIS module (ZwGeoManaged): one layer of a capabilities document, read from the XML.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZwGeoManaged
{
    /// <summary>
    /// Elements are matched by local name, so WMS 1.1.x (no namespace), WMS 1.3.0 and WMTS 1.0.0
    /// (wmts and ows namespaces) read alike.
    /// </summary>
    public class ZwOWSManagedLayer
    {
        private readonly XmlElement _element;
        private readonly bool _isWmts;

        private ZwOWSManagedLayer(XmlElement element, bool isWmts)
        {
            _element = element;
            _isWmts = isWmts;
        }

        /// <summary>The top Layer of the Capability, or null when there is none.</summary>
        internal static ZwOWSManagedLayer WmsRoot(XmlDocument document)
        {
            XmlElement top = Child(Child(document.DocumentElement, "Capability"), "Layer");
            return top == null ? null : new ZwOWSManagedLayer(top, false);
        }

        /// <summary>A root standing for Contents, whose children are its layers; null when it has none.</summary>
        internal static ZwOWSManagedLayer WmtsRoot(XmlDocument document)
        {
            XmlElement contents = Child(document.DocumentElement, "Contents");
            return Children(contents, "Layer").Any() ? new ZwOWSManagedLayer(contents, true) : null;
        }

        public List<ZwOWSManagedLayer> GetChild()
        {
            return Children(_element, "Layer").Select(e => new ZwOWSManagedLayer(e, _isWmts)).ToList();
        }

        public string GetTitle()
        {
            return Child(_element, "Title")?.InnerText;
        }

        /// <summary>The name (WMS) or identifier (WMTS) of the layer's first style; WMS layers inherit styles.</summary>
        public string GetStyleName()
        {
            XmlElement style = Inherited("Style").FirstOrDefault();
            return (Child(style, "Name") ?? Child(style, "Identifier"))?.InnerText;
        }

        /// <summary>
        /// WMS: the layer's first CRS (or SRS) and its bounding box in that CRS (else the first bounding
        /// box, else the geographic one), inherited from parent layers where the layer has none.
        /// WMTS: the WGS84 bounding box and the CRS of the layer's tile matrix set.
        /// </summary>
        public Extents3d GetMapExtents(out string crs)
        {
            if (_isWmts)
            {
                string matrixSetId = Child(Child(_element, "TileMatrixSetLink"), "TileMatrixSet")?.InnerText.Trim();
                XmlElement matrixSet = Children(_element.ParentNode as XmlElement, "TileMatrixSet")
                    .FirstOrDefault(s => Child(s, "Identifier")?.InnerText.Trim() == matrixSetId);
                crs = Child(matrixSet, "SupportedCRS")?.InnerText.Trim();
                XmlElement wgs84 = Child(_element, "WGS84BoundingBox");
                if (wgs84 == null)
                {
                    return new Extents3d();
                }
                double[] lower = Numbers(Child(wgs84, "LowerCorner").InnerText);
                double[] upper = Numbers(Child(wgs84, "UpperCorner").InnerText);
                return Extents(lower[0], lower[1], upper[0], upper[1]);
            }

            XmlElement crsElement = Inherited("CRS").FirstOrDefault() ?? Inherited("SRS").FirstOrDefault();
            crs = crsElement?.InnerText.Trim();
            string crsName = crs;
            List<XmlElement> boxes = Inherited("BoundingBox");
            XmlElement box = boxes.FirstOrDefault(b => (b.GetAttribute("CRS") + b.GetAttribute("SRS")) == crsName) ?? boxes.FirstOrDefault();
            if (box != null)
            {
                return Extents(Number(box.GetAttribute("minx")), Number(box.GetAttribute("miny")),
                               Number(box.GetAttribute("maxx")), Number(box.GetAttribute("maxy")));
            }
            XmlElement geographic = Inherited("EX_GeographicBoundingBox").FirstOrDefault();
            if (geographic != null)
            {
                return Extents(Number(Child(geographic, "westBoundLongitude").InnerText), Number(Child(geographic, "southBoundLatitude").InnerText),
                               Number(Child(geographic, "eastBoundLongitude").InnerText), Number(Child(geographic, "northBoundLatitude").InnerText));
            }
            XmlElement latLon = Inherited("LatLonBoundingBox").FirstOrDefault();
            if (latLon != null)
            {
                return Extents(Number(latLon.GetAttribute("minx")), Number(latLon.GetAttribute("miny")),
                               Number(latLon.GetAttribute("maxx")), Number(latLon.GetAttribute("maxy")));
            }
            return new Extents3d();
        }

        /// <summary>The named children of this layer, or of the nearest parent layer that has any (WMS inheritance).</summary>
        private List<XmlElement> Inherited(string name)
        {
            for (XmlElement layer = _element; layer != null && layer.LocalName == "Layer"; layer = layer.ParentNode as XmlElement)
            {
                List<XmlElement> found = Children(layer, name).ToList();
                if (found.Count > 0)
                {
                    return found;
                }
            }
            return new List<XmlElement>();
        }

        private static IEnumerable<XmlElement> Children(XmlElement parent, string localName)
        {
            if (parent == null)
            {
                return Enumerable.Empty<XmlElement>();
            }
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == localName);
        }

        private static XmlElement Child(XmlElement parent, string localName)
        {
            return Children(parent, localName).FirstOrDefault();
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ' ', '\t', '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
        }

        private static Extents3d Extents(double minX, double minY, double maxX, double maxY)
        {
            return new Extents3d(new Point3d(minX, minY, 0), new Point3d(maxX, maxY, 0));
        }
    }
}
