/*
 * Tests the Google Maps import against a local elevation server. A class fixture starts a Python
 * script on port 8766 and waits for it to accept connections. Every test in the class shares that
 * server, and Dispose kills the process. One test clicks Import on a map form and reads back the
 * XML it writes; the other checks that refused points stay out of the polyline and keep Z at 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Analist.Tests
{
    /// <summary>
    /// Runs the elevation stand-in on the port of this project's App.config.
    /// </summary>
    public sealed class ElevationService : IDisposable
    {
        /// <summary>
        /// The process starts in the field initializer, before the constructor body polls for it;
        /// the script path is resolved from the test output folder, with 8766 passed as its
        /// argument.
        /// </summary>
        readonly Process m_cServer = Process.Start(new ProcessStartInfo("python3",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Elevation", "elevation.py") + " 8766") { UseShellExecute = false });

        public ElevationService()
        {
            // Polls up to 50 times, 100 ms apart (about 5 s), returning at the first TCP connect
            // that succeeds; after the last failed try the constructor still returns without
            // error.
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 8766))
                        return;
                }
                catch (SocketException)
                {
                }
            }
        }

        public void Dispose()
        {
            // xUnit disposes the class fixture once every test of the class has finished, so the
            // server lives for the whole class.
            m_cServer.Kill();
        }
    }

    public class GoogleMapTests : IClassFixture<ElevationService>
    {
        [Fact]
        public void Import_FromTheMapPage_WritesTheImportXml()
        {
            // The old import file is deleted first, so the asserts read only what this click
            // writes.
            File.Delete(AnCommon.FileXmlImportTmpPath);
            // The form is shown and its events pumped once before Import is clicked; leaving the
            // using block disposes it.
            using (AnGoogleMapForm cForm = new AnGoogleMapForm(2, true, true, 45.4642, 9.19, 16, "KEY"))
            {
                cForm.Show();
                Application.DoEvents();
                cForm.m_cImport.PerformClick();
            }

            XmlDocument cXml = new XmlDocument();
            cXml.Load(AnCommon.FileXmlImportTmpPath);
            // Nine samples form a 3 x 3 grid read row by row, and only the four corners carry a
            // Rectangle tag.
            List<XmlElement> cPoints = cXml.SelectNodes("/GOOGLEIMPORT/POINTS/POINT").Cast<XmlElement>().ToList();
            Assert.Equal(9, cPoints.Count);
            Assert.Equal(new[] { "TL", "", "TR", "", "", "", "BL", "", "BR" }, cPoints.Select(p => p.GetAttribute("Rectangle")));
            // The middle sample is the centre; the view is 640 pixels of a 256 * 2^16 world wide.
            Assert.Equal(45.4642, AnCommon.ConvertToDouble(cPoints[4].GetAttribute("Latitude")), 6);
            Assert.Equal(9.19, AnCommon.ConvertToDouble(cPoints[4].GetAttribute("Longitude")), 6);
            // Corner longitudes span the view width: 640 / 16777216 * 360 ≈ 0.0137329 degrees at
            // zoom 16, checked to nine decimals.
            Assert.Equal(640.0 / (256 << 16) * 360, AnCommon.ConvertToDouble(cPoints[8].GetAttribute("Longitude")) -
                                                    AnCommon.ConvertToDouble(cPoints[0].GetAttribute("Longitude")), 9);
            // Every sample needs a nonzero elevation Z.
            Assert.All(cPoints, p => Assert.NotEqual(0, AnCommon.ConvertToDouble(p.GetAttribute("Z"))));
            XmlElement cImage = (XmlElement)cXml.SelectSingleNode("/GOOGLEIMPORT/IMAGE");
            // The image, triangle and UTM flags must all be set, and the saved image is a JPEG.
            Assert.Equal("OK", cImage.GetAttribute("import"));
            Assert.EndsWith(".jpg", cImage.InnerText);
            Assert.Equal("OK", ((XmlElement)cXml.SelectSingleNode("/GOOGLEIMPORT/TRIANGLE")).GetAttribute("import"));
            Assert.Equal("TRUE", ((XmlElement)cXml.SelectSingleNode("/GOOGLEIMPORT/UTM")).GetAttribute("use"));
        }

        [Fact]
        public void Process_WhenTheServiceRefuses_LeavesThePointsOut()
        {
            AnPoint cPoint = new AnPoint { Latitude = 45, Longitude = 9 };
            APGEKml cKml = new APGEKml("");

            cKml.Process(new List<AnPoint> { cPoint });

            // No point enters the polyline, and the point's Z keeps its initial 0.
            Assert.Empty(cKml.Polyline);
            Assert.Equal(0, cPoint.Z);
        }
    }
}
