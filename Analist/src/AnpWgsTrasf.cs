using System;

namespace Analist
{
    /// <summary>
    /// Takes WGS84 points to local coordinates: a plane similarity (rotation, scale, shift) in the
    /// east-north-up frame of control point 1, fixed by the two control points given to Create.
    /// </summary>
    class AnpWgsTrasf
    {
        double[] m_aOrigine;
        double[] m_aEst;
        double[] m_aNord;
        double[] m_aSu;
        double m_dX1;
        double m_dY1;
        double m_dCos;
        double m_dSin;

        /// <summary>
        /// Latitudes and longitudes in radians, x and y in local units, heights in metres. Control
        /// point 1 goes to (x1, y1) and control point 2 to (x2, y2). Returns 0, or 1 when the two
        /// points coincide on either side.
        /// </summary>
        public int Create(double lat1, double lon1, double lat2, double lon2,
                          double x1, double y1, double x2, double y2, double h1, double h2)
        {
            m_aOrigine = Cartesiane(lat1, lon1, h1);
            m_aEst = new double[] { -Math.Sin(lon1), Math.Cos(lon1), 0 };
            m_aNord = new double[] { -Math.Sin(lat1) * Math.Cos(lon1), -Math.Sin(lat1) * Math.Sin(lon1), Math.Cos(lat1) };
            m_aSu = new double[] { Math.Cos(lat1) * Math.Cos(lon1), Math.Cos(lat1) * Math.Sin(lon1), Math.Sin(lat1) };
            double[] aPunto2 = Cartesiane(lat2, lon2, h2);
            double dEst2 = Proietta(aPunto2, m_aEst);
            double dNord2 = Proietta(aPunto2, m_aNord);
            double dQuadrato = dEst2 * dEst2 + dNord2 * dNord2;
            if (dQuadrato == 0 || (x1 == x2 && y1 == y2))
                return 1;
            // (x2 - x1, y2 - y1) divided by (dEst2, dNord2) as complex numbers: scale and rotation.
            m_dCos = ((x2 - x1) * dEst2 + (y2 - y1) * dNord2) / dQuadrato;
            m_dSin = ((y2 - y1) * dEst2 - (x2 - x1) * dNord2) / dQuadrato;
            m_dX1 = x1;
            m_dY1 = y1;
            return 0;
        }

        /// <summary>
        /// A point in radians and metres to local x, y; z is its up component in the frame of
        /// control point 1.
        /// </summary>
        public void Wgs2Loc(double lat, double lon, double h, ref double x, ref double y, ref double z)
        {
            double[] aPunto = Cartesiane(lat, lon, h);
            double dEst = Proietta(aPunto, m_aEst);
            double dNord = Proietta(aPunto, m_aNord);
            x = m_dX1 + m_dCos * dEst - m_dSin * dNord;
            y = m_dY1 + m_dSin * dEst + m_dCos * dNord;
            z = Proietta(aPunto, m_aSu);
        }

        static double[] Cartesiane(double lat, double lon, double h)
        {
            double dX, dY, dZ;
            AnConvertAngle.ConvertWGS84ToCartesiane(lon, lat, h, out dX, out dY, out dZ);
            return new double[] { dX, dY, dZ };
        }

        /// <summary>
        /// The component along an axis of the frame of the offset from control point 1.
        /// </summary>
        double Proietta(double[] aPunto, double[] aAsse)
        {
            double dSomma = 0;
            for (int i = 0; i < 3; i++)
                dSomma += (aPunto[i] - m_aOrigine[i]) * aAsse[i];
            return dSomma;
        }
    }
}
