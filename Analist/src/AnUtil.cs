using System;
using System.Drawing.Imaging;

namespace Analist
{
    static class AnUtil
    {
        /// <summary>
        /// Degrees to radians.
        /// </summary>
        public static double GetRadianti(double dGradi)
        {
            return dGradi * Math.PI / 180.0;
        }

        /// <summary>
        /// The encoder of an image format, null when there is none.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == format.Guid)
                    return codec;
            }
            return null;
        }
    }
}
