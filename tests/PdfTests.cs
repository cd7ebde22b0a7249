/*
 * Tests PDF image extraction. MakePdf uses PdfPig to build a two-page PDF in a fresh temp folder,
 * holding three solid SteelBlue images of known pixel sizes. The tests check the images extracted
 * through the command host, through AnPdfMng.ExtractImage in memory, and through the TET engine's
 * calls and error details. Test parallelisation is off for the whole assembly, which keeps one
 * test's Console swap from reaching tests running at the same time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Analist;
using Autodesk.AutoCAD.Runtime;
using TET_dotnet;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Analist.Tests
{
    public class PdfTests
    {
        /// <summary>
        /// Page 1: a 40 x 30 JPEG and a 20 x 10 PNG; page 2: a 16 x 12 PNG.
        /// </summary>
        internal static string MakePdf()
        {
            // A GUID-named folder per call keeps output files written beside the PDF from
            // colliding between tests.
            string csDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(csDir);
            PdfDocumentBuilder cBuilder = new PdfDocumentBuilder();
            PdfPageBuilder cPage1 = cBuilder.AddPage(PageSize.A4);
            // Each image is placed in a box of its own pixel size in PDF points, but the tests
            // compare pixel sizes only.
            cPage1.AddJpeg(MakeImage(40, 30, ImageFormat.Jpeg), new PdfRectangle(10, 10, 50, 40));
            cPage1.AddPng(MakeImage(20, 10, ImageFormat.Png), new PdfRectangle(100, 100, 120, 110));
            cBuilder.AddPage(PageSize.A4).AddPng(MakeImage(16, 12, ImageFormat.Png), new PdfRectangle(10, 10, 26, 22));
            string csPdf = Path.Combine(csDir, "doc.pdf");
            File.WriteAllBytes(csPdf, cBuilder.Build());
            return csPdf;
        }

        /// <summary>
        /// Encodes a solid SteelBlue bitmap of the given size in the given format and returns the
        /// encoded bytes.
        /// </summary>
        static byte[] MakeImage(int nWidth, int nHeight, ImageFormat cFormat)
        {
            using (Bitmap cBitmap = new Bitmap(nWidth, nHeight))
            using (MemoryStream cStream = new MemoryStream())
            {
                using (Graphics cGraphics = Graphics.FromImage(cBitmap))
                    cGraphics.Clear(Color.SteelBlue);
                cBitmap.Save(cStream, cFormat);
                return cStream.ToArray();
            }
        }

        static Size SizeOf(string csFile)
        {
            using (Image cImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(csFile))))
                return cImage.Size;
        }

        [Fact]
        public void HostCommandLine_RefusesABadAnswerAndRunsAnPdfImage()
        {
            string csPdf = MakePdf();
            string csPrefix = Path.Combine(Path.GetDirectoryName(csPdf), "out");
            StringWriter cOutput = new StringWriter();
            TextReader cIn = Console.In;
            TextWriter cOut = Console.Out;
            // The scripted input gives ANGOOGLEEARTH with a non-integer sample count, which the
            // host rejects before prompting again. It then gives ANPDFIMAGE with the PDF path and
            // the output prefix.
            Console.SetIn(new StringReader("ANGOOGLEEARTH\nmany\nANPDFIMAGE\n" + csPdf + "\n" + csPrefix + "\n"));
            Console.SetOut(cOutput);
            try
            {
                // The host gets the assembly holding AnCommands, and the finally block restores
                // the real console even if Main throws.
                Host.Main(new[] { typeof(AnCommands).Assembly.Location });
            }
            finally
            {
                Console.SetIn(cIn);
                Console.SetOut(cOut);
            }

            // The check expects the error line to be followed directly by the next Command prompt,
            // with a \n line end.
            Assert.Contains("Samples: Requires an integer value.\nCommand: ", cOutput.ToString());
            // Files are named prefix_p<page>_<index on page>: the JPEG keeps .jpg, the PNG-sourced
            // images come out as .tif, and the report names page 2's 16 x 12 image as the last.
            Assert.Contains("Result 0, last image " + csPrefix + "_p2_0 (16 x 12)", cOutput.ToString());
            Assert.Equal(new Size(40, 30), SizeOf(csPrefix + "_p1_0.jpg"));
            Assert.Equal(new Size(20, 10), SizeOf(csPrefix + "_p1_1.tif"));
            Assert.Equal(new Size(16, 12), SizeOf(csPrefix + "_p2_0.tif"));
            // A text file with the prefix's name is written as well.
            Assert.True(File.Exists(csPrefix + ".txt"));
        }

        [Fact]
        public void ExtractImage_InMemory_GivesTheLastImagesBytes()
        {
            string csPdf = MakePdf();
            double dWidth, dHeight;
            string csFileName;
            byte[] aData;

            // The call answers 0 with the last image's bytes in aData, an empty file name and no
            // file written beside the PDF.
            Assert.Equal(0, AnPdfMng.ExtractImage(new[] { csPdf }, 1, out dWidth, out dHeight, out csFileName, out aData));

            using (Image cImage = Image.FromStream(new MemoryStream(aData)))
                Assert.Equal(new Size(16, 12), cImage.Size);
            Assert.Equal("", csFileName);
            Assert.False(File.Exists(csPdf + "_p1_0.jpg"));
        }

        [Fact]
        public void FailedCalls_GiveTheEngineErrorDetails()
        {
            string csMissing = Path.Combine(Path.GetTempPath(), "missing.pdf");
            double dWidth, dHeight;
            string csFileName;
            byte[] aData;
            using (TET tet = new TET())
            {
                // A missing file makes open_document return -1 rather than throw; errnum, apiname
                // and errmsg then describe the failure, with the path in the message.
                Assert.Equal(-1, tet.open_document(csMissing, ""));
                Assert.NotEqual(0, tet.get_errnum());
                Assert.Equal("TET_open_document", tet.get_apiname());
                Assert.Contains(csMissing, tet.get_errmsg());

                int doc = tet.open_document(MakePdf(), "");
                // This pCOS query throws TETException, which carries the engine's current errnum
                // and its own API name.
                TETException ex = Assert.Throws<TETException>(() => tet.pcos_get_number(doc, "pages[0]/width"));
                Assert.Equal(tet.get_errnum(), ex.get_errnum());
                Assert.Equal("TET_pcos_get_number", ex.get_apiname());
                // Page 3 of a two-page document also throws.
                Assert.Throws<TETException>(() => tet.process_page(doc, 3, ""));
            }
            // ExtractImage reports the unopenable file as return code 2.
            Assert.Equal(2, AnPdfMng.ExtractImage(new[] { csMissing }, 0, out dWidth, out dHeight, out csFileName, out aData));
        }

        [Fact]
        public void ProcessPageAndColorInfo_AnswerForTheDocument()
        {
            using (TET tet = new TET())
            {
                int doc = tet.open_document(MakePdf(), "");

                // Page 2, the last page, answers 1.
                Assert.Equal(1, tet.process_page(doc, 2, ""));
                // get_color_info leaves its answer in the colorspaceid property: for image 1 it
                // matches the pCOS colorspaceid of images[1], and for image 99, where there is no
                // image, it is -1.
                tet.get_color_info(doc, 1, "");
                Assert.Equal((int)tet.pcos_get_number(doc, "images[1]/colorspaceid"), tet.colorspaceid);
                tet.get_color_info(doc, 99, "");
                Assert.Equal(-1, tet.colorspaceid);
            }
        }
    }
}
