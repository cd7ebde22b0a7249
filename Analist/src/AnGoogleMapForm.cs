/*
 * Shows a map page in a browser and, on Import, hands the browser's document, size, position,
 * screen origin and handle, with the surface options, to ImportGoogleSurface, then closes. The
 * constructor keeps the options and loads AnGoogleMap.html from the assembly's folder, with the
 * centre, zoom, browser size and key in its query.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Analist
{
    /// <summary>
    /// The map window of ANGOOGLEMAP: the map page in a WebBrowser, and Import, which hands the
    /// page to ImportGoogleSurface and closes the window.
    /// </summary>
    class AnGoogleMapForm : Form
    {
        internal readonly WebBrowser m_cBrowser = new WebBrowser { Size = new Size(640, 480) };
        internal readonly Button m_cImport = new Button { Text = "Import", Top = 485 };
        int m_nCampioni;
        bool m_bImportImage;
        bool m_bTriangle;
        string m_csKey;

        public AnGoogleMapForm(int nCampioni, bool bImportImage, bool bTriangle, double dLatitude, double dLongitude, int nZoom, string csKey)
        {
            m_nCampioni = nCampioni;
            m_bImportImage = bImportImage;
            m_bTriangle = bTriangle;
            m_csKey = csKey;
            Text = "Analist - Google map";
            // The browser's 480 pixels plus room for the button, which is placed at 485.
            ClientSize = new Size(640, 515);
            Controls.Add(m_cBrowser);
            Controls.Add(m_cImport);
            m_cImport.Click += Import_Click;
            string csPage = Path.Combine(Path.GetDirectoryName(typeof(AnGoogleMapForm).Assembly.Location), "AnGoogleMap.html");
            // The invariant culture keeps the decimal point a dot in any locale, so 46.5 is sent
            // as 46.5, not 46,5.
            m_cBrowser.Navigate(new Uri(csPage).AbsoluteUri + string.Format(CultureInfo.InvariantCulture, "?lat={0}&lon={1}&zoom={2}&w={3}&h={4}&key={5}",
                                dLatitude, dLongitude, nZoom, m_cBrowser.Width, m_cBrowser.Height, Uri.EscapeDataString(csKey)));
        }

        void Import_Click(object sender, EventArgs e)
        {
            // The browser's top-left corner in screen pixels; the Left and Top passed below are
            // relative to the form.
            Point cScreen = m_cBrowser.PointToScreen(Point.Empty);
            new AnpGoogleEarthMng().ImportGoogleSurface(m_nCampioni, m_bImportImage, m_bTriangle, m_cBrowser.Document,
                                                        m_cBrowser.Width, m_cBrowser.Height, m_cBrowser.Left, m_cBrowser.Top,
                                                        m_cBrowser.Handle, m_cBrowser, cScreen.X, cScreen.Y, m_csKey);
            Close();
        }
    }
}
