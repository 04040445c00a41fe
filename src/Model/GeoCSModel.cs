/*
 * Describes a geographic coordinate system by name, datum, spheroid, prime meridian and units. The
 * parameterless constructor fills in WGS 1984 values; the other pulls a few fields out of WKT text
 * with regular expressions and leaves anything it cannot match at its default, null or zero.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace BelbeRio.Model
{
    public class GeoCSModel
    {
        public GeoCSModel()
        {
            Name = "GCS WGS 1984";
            GeoCSName = "GCS WGS 1984";
            AngleUnit = "Degree";
            // Radians in one degree, that is pi divided by 180.
            RadianPerUnit = 0.0174532925199433;
            Primem = "GreenWich";
            PositiveLongitude = 0.0;
            Datum = "WGS 1984";
            SpheroId = "WGS 1984";
            LongHalfAxis = 6378137.0;
            ShortHalfAxis = 6356752.0;
            // Used as the inverse flattening: the WKT constructor derives ShortHalfAxis as
            // LongHalfAxis times one minus its reciprocal.
            Oblateness = 298.257223563;
            LinearUnit = "Meter";
        }

        /// <summary>
        /// Does not call the parameterless constructor, so AngleUnit, RadianPerUnit and LinearUnit
        /// always stay unset here.
        /// </summary>
        public GeoCSModel(string wkt)
        {
            // \w+ takes only letters, digits and underscores, so a quoted name with a space or
            // hyphen does not match and Name stays null; GEOGCS["GCS_WGS_1984", gives
            // GCS_WGS_1984.
            string reg = @"GEOGCS\[""\w+"",";
            Match match = Regex.Match(wkt, reg);
            if (match.Success)
            {
                string name = match.Value.Replace("GEOGCS[","").Replace("\"", "").Trim(',');
                GeoCSName = Name = name;
            }

            reg = @"DATUM\[""\w+"",";
            match = Regex.Match(wkt, reg);
            if (match.Success)
            {
                Datum = match.Value.Replace("DATUM[", "").Replace("\"", "").Trim(',');
            }

            // The bracket is a character class of commas, digits, plus signs and dots, so the
            // match runs up to the closing bracket or any other character.
            // SPHEROID["WGS_1984",6378137.0,298.257223563] splits into three parts and gives a
            // ShortHalfAxis of about 6356752.314.
            reg = @"SPHEROID\[""\w+""[,\d+\.\d+]+";
            match = Regex.Match(wkt, reg);
            if (match.Success)
            {
                string spheroid = match.Value.Replace("SPHEROID[", "").Replace("\"", "").Trim(',');
                string[] tmp = spheroid.Split(',');
                if (tmp.Length == 3)
                {
                    SpheroId       = tmp[0];
                    // Invariant culture keeps the dot as decimal separator whatever the user's
                    // locale.
                    LongHalfAxis   = double.Parse(tmp[1], CultureInfo.InvariantCulture);
                    Oblateness     = double.Parse(tmp[2], CultureInfo.InvariantCulture);
                    ShortHalfAxis  = LongHalfAxis * (1.0 - (1.0 / Oblateness));
                }
            }

            // A minus sign is outside the class, so a negative meridian offset leaves only the
            // name, one part, and Primem stays unset.
            reg = @"PRIMEM\[""\w+""[,\d+\.\d+]+";
            match = Regex.Match(wkt, reg);
            if (match.Success)
            {
                string primem = match.Value.Replace("PRIMEM[", "").Replace("\"", "").Trim(',');
                string[] tmp = primem.Split(',');
                if (tmp.Length == 2)
                {
                    this.Primem            = tmp[0];
                    this.PositiveLongitude = double.Parse(tmp[1], CultureInfo.InvariantCulture);
                }
            }
        }

        public string Name { get; set; }
        public string GeoCSName { get; set; }
        public string AngleUnit { get; set; }
        public double RadianPerUnit { get; set; }
        public string Primem { get; set; }
        public double PositiveLongitude { get; set; }
        public string Datum { get; set; }
        public string SpheroId { get; set; }
        public double LongHalfAxis { get; set; }
        public double ShortHalfAxis { get; set; }
        public double Oblateness { get; set; }
        public string LinearUnit { get; set; }
    }
}
