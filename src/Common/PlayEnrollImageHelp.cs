/*
 * Loads one frame of the enrollment animation from a relative pack URI made of a fixed prefix, the
 * frame number as two digits and ".png"; a load error is logged and null returned.
 */
using System;
using System.Windows.Media.Imaging;

namespace NORROLIO.Common
{
    public class PlayEnrollImageHelp
    {
        public const int MaxCount = 51;

        private const string path = "/NORROLIO;component/Image/EnrollImage/anime/anime_0109_200";
        private const string resourceKey = "anime_0109_200";

        private const string fileType = ".png";

        public static BitmapImage GetImage(int number)
        {
            // Numbers above MaxCount wrap to frame 1, so 52 loads frame "01" while 51 still loads
            // "51".
            if (number > MaxCount)
            {
                number = 1;
            }
            BitmapImage imageSource = null;
            try
            {
                imageSource = new BitmapImage(new Uri(path + number.ToString("d2") + fileType, System.UriKind.Relative));
            }
            catch (Exception ex)
            {
                LogHelper.WriteException(ex, "GetImage");
            }
            return imageSource;
        }
    }
}
