using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Analist
{
    /// <summary>
    /// Gives points their ground elevation from the Google Elevation web service. Its address is
    /// the appSettings GoogleElevationUrl, Google's own when that is not set.
    /// </summary>
    class APGEKml
    {
        const int m_nPuntiPerRichiesta = 256;
        string m_csKey;
        List<List<AnPoint>> m_cPolyline = new List<List<AnPoint>>();

        public APGEKml(string csKey)
        {
            m_csKey = csKey;
        }

        /// <summary>
        /// The processed points, one list per request the service answered.
        /// </summary>
        public List<List<AnPoint>> Polyline
        {
            get { return m_cPolyline; }
        }

        /// <summary>
        /// Sets each point's Z to its elevation, up to 256 points a request. The points of a
        /// request the service refuses are left out of Polyline.
        /// </summary>
        public void Process(List<AnPoint> cPoints)
        {
            string csUrl = ConfigurationManager.AppSettings["GoogleElevationUrl"] ?? "https://maps.googleapis.com/maps/api/elevation/json";
            for (int i = 0; i < cPoints.Count; i += m_nPuntiPerRichiesta)
            {
                List<AnPoint> cRichiesta = cPoints.GetRange(i, Math.Min(m_nPuntiPerRichiesta, cPoints.Count - i));
                List<string> cLocations = cRichiesta.ConvertAll(p => p.Latitude.ToString("R", CultureInfo.InvariantCulture) + "," +
                                                                     p.Longitude.ToString("R", CultureInfo.InvariantCulture));
                JObject cRisposta;
                using (WebClient cClient = new WebClient())
                {
                    cRisposta = JObject.Parse(cClient.DownloadString(csUrl + "?locations=" + string.Join("|", cLocations) +
                                                                     "&key=" + Uri.EscapeDataString(m_csKey)));
                }
                if ((string)cRisposta["status"] != "OK")
                    continue;
                for (int j = 0; j < cRichiesta.Count; j++)
                    cRichiesta[j].Z = (double)cRisposta["results"][j]["elevation"];
                m_cPolyline.Add(cRichiesta);
            }
        }
    }
}
