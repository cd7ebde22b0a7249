/*
 * Drives the Google Earth import and its window capture. One test imports a surface through a live
 * EARTHLib viewer and checks the saved screenshot; the other captures part of a plain red form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Analist.Tests
{
    public class GoogleEarthTests
    {
        [Fact]
        public void ImportSurfaceFromGoogleEarth_SavesTheViewersScreenshot()
        {
            EARTHLib.ApplicationGEClass cViewer = new EARTHLib.ApplicationGEClass();
            int nId = AnCommon.GetImageGoogleId();

            // After the import the exaggeration must be back at 1, and the JPEG named with the id
            // read before the call must match the render window's size.
            new AnpGoogleEarthMng().ImportSurfaceFromGoogleEarth(cViewer, 3, true, true);

            Assert.Equal(1, cViewer.ElevationExaggeration);
            RECT cRect = new RECT();
            Assert.True(USER32.GetWindowRect((IntPtr)cViewer.GetRenderHwnd(), ref cRect));
            string csShot = AnCommon.LocalFolderPathGEImage + @"\AN_GOOGLE_EARTH_IMG_" + nId + ".jpg";
            // Loading from a memory copy leaves the JPEG file unlocked.
            using (Image cImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(csShot))))
                Assert.Equal(new Size(cRect.right - cRect.left, cRect.bottom - cRect.top), cImage.Size);
            // The import uses up exactly one image id.
            Assert.Equal(nId + 1, AnCommon.GetImageGoogleId());
        }

        [Fact]
        public void TakeSnapshot_GivesTheWindowsPixels()
        {
            using (Form cForm = new Form { BackColor = Color.Red, ClientSize = new Size(200, 100) })
            {
                cForm.Show();
                cForm.Refresh();
                // Refresh and DoEvents let the form paint its red background before pixels are
                // copied.
                Application.DoEvents();

                // A 50 x 40 rectangle is taken at offset (5, 5), and its pixel (25, 20) must come
                // out red.
                using (Bitmap cSnapshot = new AnpGoogleEarthMng().takeSnapshot(cForm.Handle, 5, 5, 50, 40))
                {
                    Assert.Equal(new Size(50, 40), cSnapshot.Size);
                    Assert.Equal(Color.Red.ToArgb(), cSnapshot.GetPixel(25, 20).ToArgb());
                }
            }
        }
    }
}
