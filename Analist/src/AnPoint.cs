/*
 * A point record that pairs local X, Y and Z with geographic Latitude and Longitude, plus a Name
 * and a free-text Commento. Nothing keeps the two coordinate sets consistent, so whoever fills one
 * must fill the other.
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
    /// <summary>
    /// Local X, Y, Z plus Latitude and Longitude in degrees; callers convert them with
    /// GetRadianti. Commento carries the corner label TL, TR, BL or BR.
    /// </summary>
    public class AnPoint
    {
        string m_csName;
        double m_dX;
        double m_dY;
        double m_dZ;
        string m_csCommento;

        double m_dLatitude;
        double m_dLongitude;

        public string Name
        {
            get { return m_csName; }
            set { m_csName = value; }
        }
        public double X
        {
            get { return m_dX; }
            set { m_dX = value; }
        }
        public double Y
        {
            get { return m_dY; }
            set { m_dY = value; }
        }
        public double Z
        {
            get { return m_dZ; }
            set { m_dZ = value; }
        }
        public string Commento
        {
            get { return m_csCommento; }
            set { m_csCommento = value; }
        }
        public double Latitude
        {
            get { return m_dLatitude; }
            set { m_dLatitude = value; }
        }
        public double Longitude
        {
            get { return m_dLongitude; }
            set { m_dLongitude = value; }
        }
        /// <summary>
        /// Leaves every coordinate 0 and both strings null; the Google import fills such points
        /// property by property.
        /// </summary>
        public AnPoint() { }

        /// <summary>
        /// Sets only the local coordinates; Latitude and Longitude remain 0, and Name and Commento
        /// remain null.
        /// </summary>
        public AnPoint(double dX, double dY, double dZ)
        {
            X = dX;
            Y = dY;
            Z = dZ;
        }

        /// <summary>
        /// Builds a fresh instance and copies Latitude, Longitude, X, Y, Z and Commento field by
        /// field, so later changes to either point leave the other untouched.
        /// </summary>
        public AnPoint Clone()
        {
            AnPoint cCopia = new AnPoint();
            cCopia.Latitude = this.Latitude;
            cCopia.Longitude = this.Longitude;
            cCopia.X = this.X;
            cCopia.Y = this.Y;
            cCopia.Z = this.Z;
            cCopia.Commento = this.Commento;
            return cCopia;
        }
    }
}
