/*
 * Opens a PDF with the TET library, walks its pages in order and pulls out each embedded image,
 * either into a byte array or onto disk as one file per image. Results come back through out
 * parameters that each image overwrites, so after the loop they describe only the last image
 * processed. The return code is 0 when the walk finishes, and 2 for a bad argument count, a
 * document that fails to open or any exception.
 */
using System.Text;
using TET_dotnet;
using System.Data;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.LayerManager;
using Analist;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;

namespace Analist
{
    class AnPdfMng
    {
        public static int ExtractImage(string[] args, int inmemory, out double dWidth, out double dHeight, out string csFileName, out byte[] imagedata)
        {
            dWidth = 0;
            dHeight = 0;
            csFileName = "";
            imagedata = null;

            string searchpath = "searchpath={../data ../../data}";

            string optlist = "";

            string pageoptlist = "granularity=page";

            string imageoptlist = "compression=auto format=auto";

            TET tet = null;
            FileStream fileStream = null;
            int pageno;
            string outfile = ".txt";


            //Create file to output to
            Encoding unicode = new UnicodeEncoding(false, true);
            byte[] unicodeheader = unicode.GetPreamble();
            int doc;
            int endpage;
            int imageWidth;
            int imageHeight;
            int page;

            // args[0] is the input PDF path; an optional args[1] gives the base name for outputs,
            // otherwise the input path itself serves as that base.
            if (args.Length < 1 || args.Length > 2)
            {
                return 2;
            }

            string outputFile;
            if (args.Length == 1)
            {
                outputFile = args.GetValue(0).ToString();
            }
            else
            {
                outputFile = args.GetValue(1).ToString();
            }

            fileStream = File.Create(outputFile + outfile);

            tet = new TET();

            try
            {

                /* global option list: search path */
                tet.set_option(searchpath);

                /* Open the input PDF */
                doc = tet.open_document(args.GetValue(0).ToString(), optlist);

                // Returning here still runs the finally block, so the stream is closed and the TET
                // object disposed.
                if (doc == -1)
                {
                    return 2;
                }


                /* Get number of pages in the document */
                endpage = (int)(tet.pcos_get_number(doc, "length:pages"));


                /* Loop over pages */
                for (pageno = 1; pageno <= endpage; ++pageno)
                {
                    /* Open the page */
                    page = tet.open_page(doc, pageno, pageoptlist);
                    // Image counter for this page, starting at -1 so the first image gets index 0;
                    // a page that fails to open is skipped without calling close_page.
                    int i = -1;
                    if (page == -1)
                    {
                        continue;
                    }
                    // Each pass reads the current image's pixel Width and Height through pCOS
                    // paths built from tet.imageid, for example images[3]/Width.
                    while (tet.get_image_info(page) != -1)
                    {
                        i++;

                        string outputoptlist;
                        imageWidth = (int)(tet.pcos_get_number(doc, "images[" + tet.imageid + "]/Width"));
                        imageHeight = (int)(tet.pcos_get_number(doc, "images[" + tet.imageid + "]/Height"));

                        int bitpc = (int)(tet.pcos_get_number(doc, "images[" + tet.imageid + "]/bpc"));
                        int idcolor = (int)(tet.pcos_get_number(doc, "images[" + tet.imageid + "]/colorspaceid"));
                        dWidth = imageWidth;
                        dHeight = imageHeight;

                        //Output to memory or file
                        if (inmemory != 0)
                        {
                            // Any nonzero inmemory keeps the image in memory; csFileName then
                            // stays empty, and a null result just moves on to the next image.
                            outputoptlist = imageoptlist;
                            imagedata = tet.get_image_data(doc, tet.imageid, outputoptlist);
                            if (imagedata == null)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // For base C:\out, page 2 and the first image, TET is asked to write
                            // C:\out_p2_0 and csFileName receives the same name; imagedata then
                            // stays null.
                            outputoptlist = imageoptlist + " filename={" + outputFile + "_p" + pageno + "_" + i + "}";
                            csFileName = outputFile + "_p" + pageno + "_" + i;
                            tet.write_image_file(doc, tet.imageid, outputoptlist);
                        }
                    }

                    /* Close the page */
                    tet.close_page(page);
                }


                /* Close the input PDF */
                tet.close_document(doc);

            }
            catch
            {
                // Every failure collapses to 2, so callers cannot tell an open error from a
                // failure partway through the document.
                return 2;
            }
            finally
            {
                fileStream.Close();
                if (tet != null)
                    tet.Dispose();
            }

            return 0;
        }
    }
}
