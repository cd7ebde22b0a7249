// Stand-in for the native PDF engine's C API, which can't be had here. It keeps the pointer
// signatures TET_dotnet.TET calls and does the work on the PDF through PdfPig.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using TET_dotnet;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Tokens;

/// <summary>
/// Documents and pages are integer handles. Every image of a document is met page by page and
/// numbered across the document; colour spaces are numbered as met. The colours of a document
/// are its images' colours, so colour N is the colour of image N.
/// </summary>
internal static unsafe class Module1
{
    const int ERR_FILE = 1;
    const int ERR_PAGE = 2;
    const int ERR_PCOS = 3;
    const int ERR_IMAGE = 4;
    const int ERR_HANDLE = 5;

    class Documento
    {
        public PdfDocument m_cPdf;
        public List<IPdfImage> m_cImages = new List<IPdfImage>();
        public List<int> m_cImageColorSpace = new List<int>();
        public List<List<int>> m_cPageImages = new List<List<int>>();
    }

    class Pagina
    {
        public List<int> m_cImageIds;
        public int m_nNext;
    }

    class Engine
    {
        public List<Documento> m_cDocs = new List<Documento>();
        public List<Pagina> m_cPages = new List<Pagina>();
        public string[] m_aSearchPath = new string[0];
        public int m_nErrnum;
        public sbyte* m_pErrmsg = TET.GetUnMngdUTF8Str("");
        public sbyte* m_pApiname = TET.GetUnMngdUTF8Str("");
        public sbyte* m_pImageData;
        public TET_image_info* m_pImageInfo = (TET_image_info*)Marshal.AllocHGlobal(sizeof(TET_image_info));
        public TET_color_info* m_pColorInfo = (TET_color_info*)Marshal.AllocHGlobal(sizeof(TET_color_info));
    }

    static readonly Dictionary<IntPtr, Engine> m_cEngines = new Dictionary<IntPtr, Engine>();

    static Engine GetEngine(TET_s* tet)
    {
        return m_cEngines[(IntPtr)tet];
    }

    /// <summary>
    /// Records the error that get_errnum, get_errmsg and get_apiname return, and gives the
    /// exception that carries it.
    /// </summary>
    static TETException Errore(Engine e, int errnum, string apiname, string errmsg)
    {
        Marshal.FreeHGlobal((IntPtr)e.m_pErrmsg);
        Marshal.FreeHGlobal((IntPtr)e.m_pApiname);
        e.m_nErrnum = errnum;
        e.m_pErrmsg = TET.GetUnMngdUTF8Str(errmsg);
        e.m_pApiname = TET.GetUnMngdUTF8Str(apiname);
        return new TETException(errnum, apiname, errmsg);
    }

    static Documento GetDocument(Engine e, int doc, string apiname)
    {
        if (doc < 0 || doc >= e.m_cDocs.Count || e.m_cDocs[doc] == null)
            throw Errore(e, ERR_HANDLE, apiname, "Invalid document handle " + doc);
        return e.m_cDocs[doc];
    }

    static Pagina GetPage(Engine e, int page, string apiname)
    {
        if (page < 0 || page >= e.m_cPages.Count || e.m_cPages[page] == null)
            throw Errore(e, ERR_HANDLE, apiname, "Invalid page handle " + page);
        return e.m_cPages[page];
    }

    static IPdfImage GetImage(Engine e, Documento d, int imageid, string apiname)
    {
        if (imageid < 0 || imageid >= d.m_cImages.Count)
            throw Errore(e, ERR_IMAGE, apiname, "Invalid image id " + imageid);
        return d.m_cImages[imageid];
    }

    /// <summary>
    /// The value of option key={value} in an option list, or null when it isn't there.
    /// </summary>
    static string GetOption(sbyte* optlist, string key)
    {
        Match m = Regex.Match(TET.GetUTF16Str(optlist) ?? "", key + @"=\{([^}]*)\}");
        return m.Success ? m.Groups[1].Value : null;
    }

    public static TET_s* TET_new()
    {
        TET_s* tet = (TET_s*)Marshal.AllocHGlobal(sizeof(TET_s));
        m_cEngines[(IntPtr)tet] = new Engine();
        return tet;
    }

    public static void TET_delete(TET_s* tet)
    {
        Engine e = GetEngine(tet);
        foreach (Documento d in e.m_cDocs)
            if (d != null)
                d.m_cPdf.Dispose();
        Marshal.FreeHGlobal((IntPtr)e.m_pErrmsg);
        Marshal.FreeHGlobal((IntPtr)e.m_pApiname);
        Marshal.FreeHGlobal((IntPtr)e.m_pImageData);
        Marshal.FreeHGlobal((IntPtr)e.m_pImageInfo);
        Marshal.FreeHGlobal((IntPtr)e.m_pColorInfo);
        m_cEngines.Remove((IntPtr)tet);
        Marshal.FreeHGlobal((IntPtr)tet);
    }

    /// <summary>
    /// searchpath={dir dir} names the folders where open_document looks for a file it can't find
    /// as given.
    /// </summary>
    public static void TET_set_option(TET_s* tet, sbyte* optlist)
    {
        string csSearchPath = GetOption(optlist, "searchpath");
        if (csSearchPath != null)
            GetEngine(tet).m_aSearchPath = csSearchPath.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// filename is UTF-16 of len bytes. Returns the document handle, or -1 with the error
    /// recorded when the file is missing or no PDF.
    /// </summary>
    public static int TET_open_document(TET_s* tet, sbyte* filename, int len, sbyte* optlist)
    {
        Engine e = GetEngine(tet);
        string csFile = filename == null ? "" : new string((char*)filename, 0, len / 2);
        foreach (string csDir in e.m_aSearchPath)
            if (!File.Exists(csFile) && File.Exists(Path.Combine(csDir, csFile)))
                csFile = Path.Combine(csDir, csFile);
        Documento d = new Documento();
        try
        {
            d.m_cPdf = PdfDocument.Open(csFile);
            List<string> cColorSpaces = new List<string>();
            foreach (Page cPage in d.m_cPdf.GetPages())
            {
                List<int> cIds = new List<int>();
                foreach (IPdfImage cImage in cPage.GetImages())
                {
                    string csColorSpace = cImage.ColorSpaceDetails == null ? "" : cImage.ColorSpaceDetails.Type.ToString();
                    if (!cColorSpaces.Contains(csColorSpace))
                        cColorSpaces.Add(csColorSpace);
                    cIds.Add(d.m_cImages.Count);
                    d.m_cImages.Add(cImage);
                    d.m_cImageColorSpace.Add(cColorSpaces.IndexOf(csColorSpace));
                }
                d.m_cPageImages.Add(cIds);
            }
        }
        catch (Exception ex)
        {
            Errore(e, ERR_FILE, "TET_open_document", "Couldn't open PDF file '" + csFile + "': " + ex.Message);
            return -1;
        }
        e.m_cDocs.Add(d);
        return e.m_cDocs.Count - 1;
    }

    public static void TET_close_document(TET_s* tet, int doc)
    {
        Engine e = GetEngine(tet);
        GetDocument(e, doc, "TET_close_document").m_cPdf.Dispose();
        e.m_cDocs[doc] = null;
    }

    /// <summary>
    /// Returns the page handle, or -1 with the error recorded when the document lacks the page.
    /// </summary>
    public static int TET_open_page(TET_s* tet, int doc, int pagenumber, sbyte* optlist)
    {
        Engine e = GetEngine(tet);
        Documento d = GetDocument(e, doc, "TET_open_page");
        if (pagenumber < 1 || pagenumber > d.m_cPageImages.Count)
        {
            Errore(e, ERR_PAGE, "TET_open_page", "Page " + pagenumber + " doesn't exist");
            return -1;
        }
        e.m_cPages.Add(new Pagina { m_cImageIds = d.m_cPageImages[pagenumber - 1] });
        return e.m_cPages.Count - 1;
    }

    public static void TET_close_page(TET_s* tet, int page)
    {
        Engine e = GetEngine(tet);
        GetPage(e, page, "TET_close_page");
        e.m_cPages[page] = null;
    }

    /// <summary>
    /// The next image of the page, its document-wide id in the block's first Int32; null when the
    /// page has no more.
    /// </summary>
    public static TET_image_info* TET_get_image_info(TET_s* tet, int page)
    {
        Engine e = GetEngine(tet);
        Pagina p = GetPage(e, page, "TET_get_image_info");
        if (p.m_nNext >= p.m_cImageIds.Count)
            return null;
        *(Int32*)e.m_pImageInfo = p.m_cImageIds[p.m_nNext++];
        return e.m_pImageInfo;
    }

    /// <summary>
    /// JPEG data as stored, any other image decoded to TIFF. Null, with the error recorded, when
    /// the image can't be decoded.
    /// </summary>
    static byte[] GetImageBytes(Engine e, int doc, int imageid, string apiname, out int nFormat)
    {
        IPdfImage cImage = GetImage(e, GetDocument(e, doc, apiname), imageid, apiname);
        IToken cFilter;
        nFormat = TET.IF_JPEG;
        if (cImage.ImageDictionary.Data.TryGetValue("Filter", out cFilter) && cFilter.ToString().Contains("DCTDecode"))
            return cImage.RawMemory.ToArray();
        byte[] aPng;
        nFormat = TET.IF_TIFF;
        if (!cImage.TryGetPng(out aPng))
        {
            Errore(e, ERR_IMAGE, apiname, "Image " + imageid + " can't be decoded");
            return null;
        }
        using (MemoryStream cPng = new MemoryStream(aPng))
        using (Bitmap cBitmap = new Bitmap(cPng))
        using (MemoryStream cTiff = new MemoryStream())
        {
            cBitmap.Save(cTiff, ImageFormat.Tiff);
            return cTiff.ToArray();
        }
    }

    /// <summary>
    /// Writes the image to filename={…} of the option list plus .jpg or .tif, and returns IF_JPEG or
    /// IF_TIFF; -1 when the image can't be decoded.
    /// </summary>
    public static int TET_write_image_file(TET_s* tet, int doc, int imageid, sbyte* optlist)
    {
        int nFormat;
        byte[] aData = GetImageBytes(GetEngine(tet), doc, imageid, "TET_write_image_file", out nFormat);
        if (aData == null)
            return -1;
        File.WriteAllBytes(GetOption(optlist, "filename") + (nFormat == TET.IF_JPEG ? ".jpg" : ".tif"), aData);
        return nFormat;
    }

    /// <summary>
    /// The same bytes write_image_file writes, kept by the engine until the next call.
    /// </summary>
    public static sbyte* TET_get_image_data(TET_s* tet, int doc, int imageid, Int32* length, sbyte* optlist)
    {
        Engine e = GetEngine(tet);
        int nFormat;
        byte[] aData = GetImageBytes(e, doc, imageid, "TET_get_image_data", out nFormat);
        Marshal.FreeHGlobal((IntPtr)e.m_pImageData);
        e.m_pImageData = null;
        *length = 0;
        if (aData == null)
            return null;
        e.m_pImageData = (sbyte*)Marshal.AllocHGlobal(aData.Length);
        Marshal.Copy(aData, 0, (IntPtr)e.m_pImageData, aData.Length);
        *length = aData.Length;
        return e.m_pImageData;
    }

    /// <summary>
    /// Answers length:pages and images[N]/Width, Height, bpc and colorspaceid.
    /// </summary>
    public static double TET_pcos_get_number(TET_s* tet, int doc, sbyte* path)
    {
        Engine e = GetEngine(tet);
        Documento d = GetDocument(e, doc, "TET_pcos_get_number");
        string csPath = TET.GetUTF16Str(path);
        if (csPath == "length:pages")
            return d.m_cPageImages.Count;
        Match m = Regex.Match(csPath ?? "", @"^images\[(\d+)\]/(Width|Height|bpc|colorspaceid)$");
        if (!m.Success)
            throw Errore(e, ERR_PCOS, "TET_pcos_get_number", "Unknown pCOS path '" + csPath + "'");
        int nId = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        IPdfImage cImage = GetImage(e, d, nId, "TET_pcos_get_number");
        switch (m.Groups[2].Value)
        {
            case "Width": return cImage.WidthInSamples;
            case "Height": return cImage.HeightInSamples;
            case "bpc": return cImage.BitsPerComponent;
            default: return d.m_cImageColorSpace[nId];
        }
    }

    /// <summary>
    /// Reads the page and returns 1.
    /// </summary>
    public static int TET_process_page(TET_s* tet, int doc, int pageno, sbyte* optlist)
    {
        Engine e = GetEngine(tet);
        Documento d = GetDocument(e, doc, "TET_process_page");
        if (pageno < 1 || pageno > d.m_cPageImages.Count)
            throw Errore(e, ERR_PAGE, "TET_process_page", "Page " + pageno + " doesn't exist");
        d.m_cPdf.GetPage(pageno);
        return 1;
    }

    /// <summary>
    /// A block whose first Int32 is the colour space id of colour colorid; null for a colour the
    /// document lacks.
    /// </summary>
    public static TET_color_info* TET_get_color_info(TET_s* tet, int doc, int colorid, sbyte* keyword)
    {
        Engine e = GetEngine(tet);
        Documento d = GetDocument(e, doc, "TET_get_color_info");
        if (colorid < 0 || colorid >= d.m_cImageColorSpace.Count)
            return null;
        *(Int32*)e.m_pColorInfo = d.m_cImageColorSpace[colorid];
        return e.m_pColorInfo;
    }

    public static int TET_get_errnum(TET_s* tet)
    {
        return GetEngine(tet).m_nErrnum;
    }

    public static sbyte* TET_get_errmsg(TET_s* tet)
    {
        return GetEngine(tet).m_pErrmsg;
    }

    public static sbyte* TET_get_apiname(TET_s* tet)
    {
        return GetEngine(tet).m_pApiname;
    }
}
