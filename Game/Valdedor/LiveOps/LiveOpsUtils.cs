using System.Globalization;
using System.Text;

namespace Valdedor.LiveOps
{
    public static class LiveOpsUtils
    {
        /// <summary>
        /// Two-letter region code of the device.
        /// </summary>
        public static string GetCountryCode()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        /// <summary>
        /// Keeps only the digits 0-9 of the text, e.g. "x50" gives "50".
        /// </summary>
        public static string GetNumberStr(string str)
        {
            StringBuilder number = new StringBuilder();
            foreach (char c in str)
            {
                if (c >= '0' && c <= '9')
                {
                    number.Append(c);
                }
            }
            return number.ToString();
        }
    }
}
