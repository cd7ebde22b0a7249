using System;

namespace Analist
{
    /// <summary>
    /// Coordinate conversions on the WGS84 ellipsoid.
    /// </summary>
    static class AnConvertAngle
    {
        const double m_dSemiasseMaggiore = 6378137.0;
        const double m_dSchiacciamento = 1 / 298.257223563;

        /// <summary>
        /// Longitude and latitude in radians and height in metres to earth-centred X, Y, Z in metres.
        /// </summary>
        public static void ConvertWGS84ToCartesiane(double dLongitude, double dLatitude, double dHeight,
                                                    out double dX, out double dY, out double dZ)
        {
            double dE2 = m_dSchiacciamento * (2 - m_dSchiacciamento);
            double dN = m_dSemiasseMaggiore / Math.Sqrt(1 - dE2 * Math.Pow(Math.Sin(dLatitude), 2));
            dX = (dN + dHeight) * Math.Cos(dLatitude) * Math.Cos(dLongitude);
            dY = (dN + dHeight) * Math.Cos(dLatitude) * Math.Sin(dLongitude);
            dZ = (dN * (1 - dE2) + dHeight) * Math.Sin(dLatitude);
        }
    }
}
