// Stand-in for EARTHLib, the COM interop of the globe viewer, a host program that isn't rebuilt
// here: a plain render window and a camera over a terrain given by a formula.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EARTHLib
{
    public interface IApplicationGE
    {
        double ElevationExaggeration { get; set; }
        int StreamingProgressPercentage { get; }
        int GetRenderHwnd();
        PointOnTerrainGE GetPointOnTerrainFromScreenCoords(double screen_x, double screen_y);
        void SaveScreenShot(string fileName, int quality);
    }

    public class PointOnTerrainGE
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
    }

    /// <summary>
    /// Shows the render window when created. Screen coordinates run from -1 to 1 across the view,
    /// x to the east and y to the north, around the camera's centre.
    /// </summary>
    public class ApplicationGEClass : IApplicationGE
    {
        readonly Panel m_cRender = new Panel { Dock = DockStyle.Fill, BackColor = Color.OliveDrab };
        double m_dCentreLat = 46.0;
        double m_dCentreLon = 11.0;
        double m_dSpanLat = 0.02;
        double m_dSpanLon = 0.03;

        public ApplicationGEClass()
        {
            Form cWindow = new Form { Text = "Globe viewer", ClientSize = new Size(640, 480) };
            cWindow.Controls.Add(m_cRender);
            cWindow.Show();
            Application.DoEvents();
            ElevationExaggeration = 1;
        }

        public double ElevationExaggeration { get; set; }

        public int StreamingProgressPercentage { get { return 100; } }

        public int GetRenderHwnd()
        {
            return m_cRender.Handle.ToInt32();
        }

        public PointOnTerrainGE GetPointOnTerrainFromScreenCoords(double screen_x, double screen_y)
        {
            double dLat = m_dCentreLat + screen_y * m_dSpanLat / 2;
            double dLon = m_dCentreLon + screen_x * m_dSpanLon / 2;
            return new PointOnTerrainGE { Latitude = dLat, Longitude = dLon, Altitude = 1000 + 300 * Math.Sin(dLat * 100) * Math.Cos(dLon * 100) };
        }

        /// <summary>
        /// A JPEG of the render window, written with managed file I/O.
        /// </summary>
        public void SaveScreenShot(string fileName, int quality)
        {
            using (Bitmap cBitmap = new Bitmap(m_cRender.Width, m_cRender.Height))
            using (MemoryStream cJpeg = new MemoryStream())
            {
                using (Graphics cGraphics = Graphics.FromImage(cBitmap))
                    cGraphics.CopyFromScreen(m_cRender.PointToScreen(Point.Empty), Point.Empty, cBitmap.Size);
                EncoderParameters cParams = new EncoderParameters(1);
                cParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                cBitmap.Save(cJpeg, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), cParams);
                File.WriteAllBytes(fileName, cJpeg.ToArray());
            }
        }
    }
}
