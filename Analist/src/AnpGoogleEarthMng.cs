/*
 * Samples a grid of terrain points from a map view and prepares them for import.
 * ImportGoogleSurface drives the web page script getCoordPixel with normalised screen positions
 * and scales the grid to local units from two reference points. It can also capture the control to
 * a JPEG, passes the samples through APGEKml and saves everything as XML at
 * AnCommon.FileXmlImportTmpPath. ImportSurfaceFromGoogleEarth follows the same plan through the
 * Earth COM interface, taking a screenshot and mapping each sample with an AnpWgsTrasf. GetLatLong
 * parses the script's text replies, and SaveAsBitmap and takeSnapshot grab screen pixels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Analist;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using Newtonsoft.Json;
using System.Xml;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Analist
{
    class AnpGoogleEarthMng
    {
        #region Google Native

        public void ImportGoogleSurface(int numCampioni, bool bImportImage, bool bTriangle, 
                                        HtmlDocument cWebDocument, int nWidth, int nHeight, 
                                        int nLocationX, int nLocationY, IntPtr cWbHandle, Control cWebCtrl, 
                                        int nLeft, int nTop, string GoogleKey, bool bUseUTM = true)
        {
            // Without a page nothing is queried and no XML file is written.
            if (cWebDocument == null)
            {
                MessageBox.Show("Google not found Err: GLG001!");
                return;
            }
            // Each section below is added with PrependChild, so the saved root GOOGLEIMPORT lists
            // its children in reverse order of creation: UTM, TRIANGLE, POINTS, IMAGE.
            XmlDocument cXmlGoogleLog = new XmlDocument();
            XmlDeclaration xmldecl = cXmlGoogleLog.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement cXmlRootLog = cXmlGoogleLog.CreateElement("GOOGLEIMPORT");
            cXmlGoogleLog.InsertBefore(xmldecl, cXmlGoogleLog.DocumentElement);
            cXmlGoogleLog.AppendChild(cXmlRootLog);
            cXmlRootLog.SetAttribute("import", "OK");
            // Positions passed to getCoordPixel are fractions of the view, with x and y from 0 to
            // 1; (0,1) and (1,1) are the two ends of the row that the grid below maps to local Y =
            // 0.
            object[] parm = new object[] { 0, 1 };
            string coord = cWebDocument.InvokeScript("getCoordPixel", parm).ToString();
            double lat_Sx;
            double lon_Sx;
            // GetLatLong leaves both values 0 when the reply isn't exactly two parts.
            GetLatLong(coord, out lat_Sx, out lon_Sx);

            parm = new object[] { 1, 1 };
            coord = cWebDocument.InvokeScript("getCoordPixel", parm).ToString();
            double lat_Dx;
            double lon_Dx;
            GetLatLong(coord, out lat_Dx, out lon_Dx);


            double wgsX_Sx;
            double wgsY_Sx;
            double wgsZ_Sx = 0;
            AnConvertAngle.ConvertWGS84ToCartesiane(AnUtil.GetRadianti(lon_Sx), AnUtil.GetRadianti(lat_Sx), 0, out wgsX_Sx, out wgsY_Sx, out wgsZ_Sx);
            double wgsX_Dx;
            double wgsY_Dx;
            double wgsZ_Dx = 0;
            AnConvertAngle.ConvertWGS84ToCartesiane(AnUtil.GetRadianti(lon_Dx), AnUtil.GetRadianti(lat_Dx), 0, out wgsX_Dx, out wgsY_Dx, out wgsZ_Dx);

            // Straight-line distance between the two reference points in the Cartesian frame, both
            // taken at height 0.
            double DistanzaSingola = Math.Sqrt(Math.Pow(wgsX_Sx - wgsX_Dx, 2) + Math.Pow(wgsY_Sx - wgsY_Dx, 2) + Math.Pow(wgsZ_Sx - wgsZ_Dx, 2));
            // Pixels per distance unit; dividing by it makes the local width equal the distance
            // while the height keeps the view's aspect ratio. For example, nWidth 800, nHeight 600
            // and distance 2000 give a factor of 0.4, Height 1500 and width 2000.
            double dMoltiplicatoreWidth = nWidth / DistanzaSingola;
            double Height = nHeight / dMoltiplicatoreWidth;
            double dDistanzaXDaCalcolare = nWidth / dMoltiplicatoreWidth;

            // Trasformazione
            AnpWgsTrasf cWgsTrasfGoogle = new AnpWgsTrasf();
            // A nonzero result from Create ends the import before any XML is saved.
            if (cWgsTrasfGoogle.Create(AnUtil.GetRadianti(lat_Sx), AnUtil.GetRadianti(lon_Sx), 
                                        AnUtil.GetRadianti(lat_Dx), AnUtil.GetRadianti(lon_Dx),
                                        0, 0, dDistanzaXDaCalcolare, 0, 0, 0) != 0)
                return;

            //Campioni e geo-referenziazione
            int nCampioniX = numCampioni;
            int nCampioniY = numCampioni;
            double xMin = 0;
            double xMax = 1;
            double yMin = 0;
            double yMax = 1;
            // Step between samples; numCampioni 4 gives 0.25 and a 5 by 5 grid of 25 samples,
            // since both loops include their end values.
            double xSpan = (xMax - xMin) / nCampioniX;
            double ySpan = (yMax - yMin) / nCampioniY;
            double xCoord = 0;
            double yCoord = 0;

            XmlElement cXmlImageLog = cXmlGoogleLog.CreateElement("IMAGE");
            cXmlGoogleLog.DocumentElement.PrependChild(cXmlImageLog);
            // The capture takes a fresh id from AnCommon for the file name and records the view
            // size, location, local extent and file path; without a capture, the IMAGE element
            // carries only import NO.
            if (bImportImage)
            {
                //Acquisizione Immagini
                int nIdImage = AnCommon.GetImageGoogleId();
                string csPath = AnCommon.LocalFolderPathGEImage + @"\AN_GOOGLE_EARTH_IMG_" + nIdImage + ".jpg";
                SaveAsBitmap(cWebCtrl, csPath, nLeft, nTop);
                cXmlImageLog.SetAttribute("import", "OK");
                cXmlImageLog.SetAttribute("nWidth", nWidth.ToString());
                cXmlImageLog.SetAttribute("nHeight", nHeight.ToString());
                cXmlImageLog.SetAttribute("nLocationX", nLocationX.ToString());
                cXmlImageLog.SetAttribute("nLocationY", nLocationY.ToString());
                cXmlImageLog.SetAttribute("dXDist", dDistanzaXDaCalcolare.ToString());
                cXmlImageLog.SetAttribute("dYDist", Height.ToString());
                XmlText cXmlImageValue = cXmlGoogleLog.CreateTextNode(csPath);
                cXmlImageLog.AppendChild(cXmlImageValue);
            }
            else
            {
                cXmlImageLog.SetAttribute("import", "NO");
            }

            XmlElement cXmlPointsLog = cXmlGoogleLog.CreateElement("POINTS");
            cXmlGoogleLog.DocumentElement.PrependChild(cXmlPointsLog);

            List<AnPoint> listCoords = new List<AnPoint>();
            List<double> calcCoordX = new List<double>();
            List<double> calcCoordY = new List<double>();

            // Rows run from r = numCampioni down to 0, so yCoord climbs from 0 to 1, and each row
            // is read left to right.
            for (int r = nCampioniY; r >= 0; r--)
            {
                yCoord = yMax - (r * ySpan);
                for (int c = 0; c <= nCampioniX; c++)
                {
                    xCoord = xMin + c * xSpan;

                    parm = new object[] { xCoord, yCoord };
                    coord = cWebDocument.InvokeScript("getCoordPixel", parm).ToString();
                    double lat_Sx_Data;
                    double lon_Sx_Data;
                    GetLatLong(coord, out lat_Sx_Data, out lon_Sx_Data);
                    // Pumps the Windows message queue between script calls so the form and page
                    // keep processing messages during a long grid.
                    System.Windows.Forms.Application.DoEvents();

                    // Local placement flips y: with Height 1500 and numCampioni 2, the rows at
                    // yCoord 0, 0.5 and 1 land at dY 1500, 750 and 0.
                    double dX = dDistanzaXDaCalcolare * xCoord;
                    double dY = Height - Height * yCoord;
                    calcCoordX.Add(dX);
                    calcCoordY.Add(dY);
                    AnPoint cAnPoint = new AnPoint();
                    listCoords.Add(cAnPoint);
                    cAnPoint.X = dX;
                    cAnPoint.Y = dY;
                    cAnPoint.Latitude = lat_Sx_Data;
                    cAnPoint.Longitude = lon_Sx_Data;
                    // Corner tags: the first sample is TL and the end of the first row is TR
                    // (nCampioniX equals nCampioniY here). The first and last samples of the final
                    // row are BL and BR.
                    if (r == nCampioniY && c == 0)
                        cAnPoint.Commento = "TL";
                    else if (r == nCampioniX && c == nCampioniX)
                        cAnPoint.Commento = "TR";
                    else if (r == 0 && c == 0)
                        cAnPoint.Commento = "BL";
                    else if (r == 0 && c == nCampioniX)
                        cAnPoint.Commento = "BR";
                }
            }
            
            // The XML receives the points of APGEKml's Polyline lists rather than listCoords
            // itself; Rectangle is written only for points that carry a corner tag.
            APGEKml cKml = new APGEKml(GoogleKey);
            cKml.Process(listCoords);
            foreach(List<AnPoint> aPoints in cKml.Polyline)
            {
                foreach (AnPoint aPoint3d in aPoints)
                {
                    XmlElement cXmlPoint = cXmlGoogleLog.CreateElement("POINT");
                    cXmlPointsLog.AppendChild(cXmlPoint);
                    cXmlPoint.SetAttribute("X", aPoint3d.X.ToString());
                    cXmlPoint.SetAttribute("Y", aPoint3d.Y.ToString());
                    cXmlPoint.SetAttribute("Z", aPoint3d.Z.ToString());
                    cXmlPoint.SetAttribute("Latitude", aPoint3d.Latitude.ToString());
                    cXmlPoint.SetAttribute("Longitude", aPoint3d.Longitude.ToString());
                    if (!string.IsNullOrEmpty(aPoint3d.Commento))
                        cXmlPoint.SetAttribute("Rectangle", aPoint3d.Commento);
                }
            }
            // TRIANGLE and UTM only record the caller's choices, as OK/NO and TRUE/FALSE; no
            // geometry is built here.
            XmlElement cXmlTrianglesLog = cXmlGoogleLog.CreateElement("TRIANGLE");
            cXmlGoogleLog.DocumentElement.PrependChild(cXmlTrianglesLog);
            if (bTriangle)
            {
                cXmlTrianglesLog.SetAttribute("import", "OK");
            }
            else
            {
                cXmlTrianglesLog.SetAttribute("import", "NO");
            }

            XmlElement cXmlUTMLog = cXmlGoogleLog.CreateElement("UTM");
            cXmlGoogleLog.DocumentElement.PrependChild(cXmlUTMLog);
            if (bUseUTM)
            {
                cXmlUTMLog.SetAttribute("use", "TRUE");
            }
            else
            {
                cXmlUTMLog.SetAttribute("use", "FALSE");
            }
            // XmlDocument.Save replaces any file already at that path.
            cXmlGoogleLog.Save(AnCommon.FileXmlImportTmpPath);
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        }
        /// <summary>
        /// Splits a reply on '|' and needs exactly three parts: latitude, longitude and altitude.
        /// Any other count yields zeros.
        /// </summary>
        void GetLatLongAlt(string csCoordinate, out double dLatitude, out double dLong, out double dAltitude)
        {
            dLatitude = 0;
            dLong = 0;
            dAltitude = 0;
            string[] csCoordArray = csCoordinate.Split('|');
            if (csCoordArray.Length != 3)
                return;
            dLatitude = AnCommon.ConvertToDouble(csCoordArray[0]);
            dLong = AnCommon.ConvertToDouble(csCoordArray[1]);
            dAltitude = AnCommon.ConvertToDouble(csCoordArray[2]);
        }

        /// <summary>
        /// Two-part form of the parser: a reply shaped lat|lon goes through
        /// AnCommon.ConvertToDouble part by part, and a reply with any other number of parts gives
        /// 0 and 0.
        /// </summary>
        void GetLatLong(string csCoordinate, out double dLatitude, out double dLong)
        {
            dLatitude = 0;
            dLong = 0;
            string[] csCoordArray = csCoordinate.Split('|');
            if (csCoordArray.Length != 2)
                return;
            dLatitude = AnCommon.ConvertToDouble(csCoordArray[0]);
            dLong = AnCommon.ConvertToDouble(csCoordArray[1]);
        }

        /// <summary>
        /// Copies a screen rectangle the size of cControl, starting at screen point (nLeft, nTop),
        /// so the caller must pass the control's on-screen position rather than its Bounds
        /// location. The result is saved as a JPEG with a quality parameter.
        /// </summary>
        public static void SaveAsBitmap(Control cControl, string fileName, int nLeft, int nTop)
        {
            Rectangle bounds = cControl.Bounds;
            using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(new Point(nLeft, nTop), Point.Empty, bounds.Size);
                }
                System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;

                ImageCodecInfo jgpEncoder = AnUtil.GetEncoder(ImageFormat.Jpeg);

                // Create an EncoderParameters object.
                // An EncoderParameters object has an array of EncoderParameter
                // objects. In this case, there is only one
                // EncoderParameter object in the array.
                EncoderParameters myEncoderParameters = new EncoderParameters(1);

                EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 200L);
                myEncoderParameters.Param[0] = myEncoderParameter;
                bitmap.Save(fileName, jgpEncoder, myEncoderParameters);
            }
        }

        /// <summary>
        /// Captures a width by height region at (x, y) of a window through GDI. It blits into a
        /// compatible bitmap in a memory DC, deselects it, then converts it with Image.FromHbitmap,
        /// which builds a separate GDI+ bitmap so the GDI handles can be freed afterwards. Returns
        /// null when the bitmap can't be created.
        /// </summary>
        public Bitmap takeSnapshot(IntPtr wndHWND, int x, int y, int width, int height)
        {
            IntPtr hDC = USER32.GetDC(wndHWND);
            IntPtr hMemDC = GDI32.CreateCompatibleDC(hDC);

            IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hDC, width, height);

            if (hBitmap == IntPtr.Zero)
            {
                USER32.ReleaseDC(wndHWND, hDC);
                GDI32.DeleteDC(hMemDC);
                return null;
            }

            IntPtr hOld = GDI32.SelectObject(hMemDC, hBitmap);

            GDI32.BitBlt(hMemDC, 0, 0, width, height, hDC, x, y, (int)TernaryRasterOperations.SRCCOPY);

            GDI32.SelectObject(hMemDC, hOld);

            Bitmap image = System.Drawing.Image.FromHbitmap(hBitmap);

            USER32.ReleaseDC(wndHWND, hDC);
            GDI32.DeleteDC(hMemDC);
            GDI32.DeleteObject(hBitmap);

            return image;
        }
        #endregion

        #region EarthAPI
        public void ImportSurfaceFromGoogleEarth(EARTHLib.IApplicationGE pGEI, int nCampioni,
                                        bool bImportImage, bool bTriangle)
        {
            // Exaggeration is cut to 0.001 while sampling and put back on both exits.
            double exaOld = pGEI.ElevationExaggeration;
            pGEI.ElevationExaggeration = 0.001;
            // Spins until Earth reports that at least 90 percent of the view has streamed; this
            // blocks the calling thread.
            do
            {
            } while (pGEI.StreamingProgressPercentage < 90);
            IntPtr hWnd = (IntPtr)pGEI.GetRenderHwnd();
            double lat_Sx;
            double lon_Sx;
            double alt_Sx;

            RECT oMainWinRect = new RECT();
            USER32.GetWindowRect(hWnd, ref oMainWinRect);
            int windowWidth = (oMainWinRect.right - oMainWinRect.left);
            int windowHeight = (oMainWinRect.bottom - oMainWinRect.top);

            // Earth screen coordinates are normalised from -1 to 1, so (-1,-1) and (1,-1) are the
            // two ends of one edge row; their altitudes feed into both the distance and Create
            // here.
            EARTHLib.PointOnTerrainGE coordPixel = pGEI.GetPointOnTerrainFromScreenCoords(-1, -1);

            lat_Sx = coordPixel.Latitude;
            lon_Sx = coordPixel.Longitude;
            alt_Sx = coordPixel.Altitude;

            double lat_Dx;
            double lon_Dx;
            double alt_Dx;

            EARTHLib.PointOnTerrainGE coordPixeldx = pGEI.GetPointOnTerrainFromScreenCoords(1, -1);
            lat_Dx = coordPixeldx.Latitude;
            lon_Dx = coordPixeldx.Longitude;
            alt_Dx = coordPixeldx.Altitude;


            double wgsX_Sx;
            double wgsY_Sx;
            double wgsZ_Sx = 0;
            AnConvertAngle.ConvertWGS84ToCartesiane(AnUtil.GetRadianti(lon_Sx), AnUtil.GetRadianti(lat_Sx), alt_Sx, 
                                                    out wgsX_Sx, out wgsY_Sx, out wgsZ_Sx);
            double wgsX_Dx;
            double wgsY_Dx;
            double wgsZ_Dx = 0;
            AnConvertAngle.ConvertWGS84ToCartesiane(AnUtil.GetRadianti(lon_Dx), AnUtil.GetRadianti(lat_Dx), alt_Dx, 
                                                    out wgsX_Dx, out wgsY_Dx, out wgsZ_Dx);

            // Same scaling as the web import, but in window pixels taken from GetWindowRect.
            double DistanzaSingola = Math.Sqrt(Math.Pow(wgsX_Sx - wgsX_Dx, 2) + Math.Pow(wgsY_Sx - wgsY_Dx, 2) + Math.Pow(wgsZ_Sx - wgsZ_Dx, 2));
            double dMoltiplicatoreWidth = windowWidth / DistanzaSingola;
            double Height = windowHeight / dMoltiplicatoreWidth;
            double dDistanzaXDaCalcolare = windowWidth / dMoltiplicatoreWidth;

            // Trasformazione
            AnpWgsTrasf cWgsTrasfGoogle = new AnpWgsTrasf();
            if (cWgsTrasfGoogle.Create(AnUtil.GetRadianti(lat_Sx), AnUtil.GetRadianti(lon_Sx), 
                                        AnUtil.GetRadianti(lat_Dx), AnUtil.GetRadianti(lon_Dx),
                                        0, 0, dDistanzaXDaCalcolare, 0, alt_Sx, alt_Dx) != 0)
            {
                pGEI.ElevationExaggeration = exaOld;
                return;
            }

            //Campioni e geo-referenziazione
            int nCampioniX = nCampioni;
            int nCampioniY = nCampioni;
            double xMin = -1;
            double xMax = 1;
            double yMin = -1;
            double yMax = 1;
            // The grid spans -1 to 1, so numCampioni 4 gives a step of 0.5 and again 25 samples.
            double xSpan = (xMax - xMin) / nCampioniX;
            double ySpan = (yMax - yMin) / nCampioniY;
            double xCoord = 0;
            double yCoord = 0;
          
            //Acquisizione Immagini
            int nIdImage = AnCommon.GetImageGoogleId();
            string csPath = AnCommon.LocalFolderPathGEImage + @"\AN_GOOGLE_EARTH_IMG_" + nIdImage + ".jpg";
            // Takes the screenshot at quality 100, then pauses one second before sampling.
            pGEI.SaveScreenShot(csPath, 100);
            Thread.Sleep(1000);

            // Rows climb from y = -1; each sample is read from the terrain and passed to Wgs2Loc
            // in radians along with its altitude.
            for (int r = 0; r <= nCampioniY; r++)
            {
                yCoord = yMin + (r * ySpan);
                for (int c = 0; c <= nCampioniX; c++)
                {
                    xCoord = xMin + c * xSpan;

                    EARTHLib.PointOnTerrainGE coordPixel2 = pGEI.GetPointOnTerrainFromScreenCoords(xCoord, yCoord);
                    lat_Sx = coordPixel2.Latitude;
                    lon_Sx = coordPixel2.Longitude;
                    alt_Sx = coordPixel2.Altitude;

                    double xTrasf=0;
                    double yTrasf=0;
                    double ZnormT = 0;
                    cWgsTrasfGoogle.Wgs2Loc(AnUtil.GetRadianti(lat_Sx), AnUtil.GetRadianti(lon_Sx), alt_Sx, 
                                            ref xTrasf, ref yTrasf, ref ZnormT);
                }
            }
            pGEI.ElevationExaggeration = exaOld;
        }
        #endregion
    }
}
