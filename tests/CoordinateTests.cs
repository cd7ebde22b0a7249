/*
 * Checks the geodetic conversions against values worked out from the WGS84 ellipsoid. The cases
 * are: latitude, longitude and height in radians to earth-centred Cartesian metres; the same
 * through AnPointGps from degrees; and the two-control-point transform from WGS84 to a local
 * plane.
 */
using System;
using Xunit;

namespace Analist.Tests
{
    public class CoordinateTests
    {
        [Fact]
        public void ConvertWGS84ToCartesiane_GivesEarthCentredMetres()
        {
            double dX, dY, dZ;
            // At zero angles and height the point sits on the equator at the prime meridian, so X
            // is the equatorial radius 6378137 m and Y is 0.
            AnConvertAngle.ConvertWGS84ToCartesiane(0, 0, 0, out dX, out dY, out dZ);
            Assert.Equal(6378137.0, dX, 6);
            Assert.Equal(0, dY, 6);
            // A latitude of π/2 in the second argument is the pole, where Z equals the polar
            // radius 6356752.314245 m, compared to four decimals.
            AnConvertAngle.ConvertWGS84ToCartesiane(0, Math.PI / 2, 0, out dX, out dY, out dZ);
            Assert.Equal(6356752.314245, dZ, 4);

            // AnPointGps takes degrees: longitude 90 on the equator puts the whole equatorial
            // radius on Y.
            AnPointGps cGps = new AnPointGps(new AnPoint { Latitude = 0, Longitude = 90 });
            Assert.Equal(0, cGps.GpsX, 6);
            Assert.Equal(6378137.0, cGps.GpsY, 6);
        }

        [Fact]
        public void Create_RefusesCoincidentPoints()
        {
            double dLat = AnUtil.GetRadianti(45);
            double dLon = AnUtil.GetRadianti(9);
            // The same geographic point given twice leaves no baseline, so Create must answer
            // nonzero.
            Assert.NotEqual(0, new AnpWgsTrasf().Create(dLat, dLon, dLat, dLon, 0, 0, 100, 0, 0, 0));
            // Here the geographic points differ but both local points are (5, 5), which is refused
            // as well.
            Assert.NotEqual(0, new AnpWgsTrasf().Create(dLat, dLon, dLat, dLon + 0.0001, 5, 5, 5, 5, 0, 0));
        }

        [Fact]
        public void Wgs2Loc_TakesTheControlPointsToTheirLocalPlaces()
        {
            double dLat = AnUtil.GetRadianti(45);
            double dLon1 = AnUtil.GetRadianti(9);
            double dLon2 = AnUtil.GetRadianti(9.01);
            AnpWgsTrasf cTrasf = new AnpWgsTrasf();
            // Create answers 0 on success: point 1 maps to local (10, 20) and point 2 to (10,
            // 2020), a 2000-unit baseline along local +y.
            Assert.Equal(0, cTrasf.Create(dLat, dLon1, dLat, dLon2, 10, 20, 10, 2020, 0, 0));
            double x = 0, y = 0, z = 0;

            cTrasf.Wgs2Loc(dLat, dLon1, 0, ref x, ref y, ref z);
            Assert.Equal(10, x, 6);
            Assert.Equal(20, y, 6);
            cTrasf.Wgs2Loc(dLat, dLon2, 0, ref x, ref y, ref z);
            Assert.Equal(10, x, 6);
            Assert.Equal(2020, y, 6);

            // Point 2 is 788.47 m east (0.01 degrees on the parallel of radius 4517590.9 m), here
            // 2000 units to the north. 1e-4 radians north is 636.74 m on the meridian (radius
            // 6367381.8 m at 45 degrees), so 1615.13 units to the west.
            cTrasf.Wgs2Loc(dLat + 1e-4, dLon1, 0, ref x, ref y, ref z);
            Assert.InRange(x, 10 - 1615.13 - 0.5, 10 - 1615.13 + 0.5);
            // The northward step is perpendicular to the east–west baseline, so local y stays at
            // 20 within half a unit.
            Assert.InRange(y, 19.5, 20.5);
        }
    }
}
