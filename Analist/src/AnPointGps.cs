/*
 * Extends AnPoint with a second coordinate triple, GpsX, GpsY and GpsZ. The copying constructor
 * fills this triple from the source point's Longitude and Latitude via
 * AnConvertAngle.ConvertWGS84ToCartesiane.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.LayerManager;

namespace Analist
{
    class AnPointGps:AnPoint
    {
        double m_dCartX;
        double m_dCartY;
        double m_dCartZ;

        public double GpsX
        {
            get { return m_dCartX; }
            set { m_dCartX = value; }
        }
        public double GpsY
        {
            get { return m_dCartY; }
            set { m_dCartY = value; }
        }
        public double GpsZ
        {
            get { return m_dCartZ; }
            set { m_dCartZ = value; }
        }

        /// <summary>
        /// Leaves the triple at 0 until set.
        /// </summary>
        public AnPointGps() { }
        public AnPointGps(AnPoint cPoint)
        {
            X = cPoint.X;
            Y = cPoint.Y;
            Z = cPoint.Z;
            Name = cPoint.Name;
            Commento = cPoint.Commento;
            // Degrees become radians first, longitude goes before latitude, and the height is
            // fixed at 0 whatever the source Z is.
            AnConvertAngle.ConvertWGS84ToCartesiane(AnUtil.GetRadianti(cPoint.Longitude), AnUtil.GetRadianti(cPoint.Latitude), 0,
                                        out m_dCartX, out m_dCartY, out m_dCartZ);
        }
    }
}
