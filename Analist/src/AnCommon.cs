using System;
using System.Globalization;
using System.IO;

namespace Analist
{
    /// <summary>
    /// Folders and files of Analist under the user's local application data, and number parsing.
    /// </summary>
    static class AnCommon
    {
        public static string LocalFolderPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }

        /// <summary>
        /// The folder of the surface images, created when missing.
        /// </summary>
        public static string LocalFolderPathGEImage
        {
            get
            {
                string csPath = LocalFolderPath + @"\Analist\GoogleImage";
                if (!Directory.Exists(csPath))
                    Directory.CreateDirectory(csPath);
                return csPath;
            }
        }

        /// <summary>
        /// The import XML of the web map; its folder is created when missing.
        /// </summary>
        public static string FileXmlImportTmpPath
        {
            get
            {
                Directory.CreateDirectory(LocalFolderPath + @"\Analist");
                return LocalFolderPath + @"\Analist\GoogleImport.xml";
            }
        }

        /// <summary>
        /// The first number from 1 that no AN_GOOGLE_EARTH_IMG_n.jpg in LocalFolderPathGEImage uses.
        /// </summary>
        public static int GetImageGoogleId()
        {
            string csFolder = LocalFolderPathGEImage;
            int nId = 1;
            while (File.Exists(csFolder + @"\AN_GOOGLE_EARTH_IMG_" + nId + ".jpg"))
                nId++;
            return nId;
        }

        /// <summary>
        /// Reads a number written in the invariant culture; 0 when the text is no number.
        /// </summary>
        public static double ConvertToDouble(string csValue)
        {
            double dValue;
            if (!double.TryParse(csValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                return 0;
            return dValue;
        }
    }
}
