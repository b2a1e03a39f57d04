/*
 * Looks up one zone record in the time zone XML file loaded through CommonDataFunctions and copies
 * its four fields into a new TimeZoneDetails. The caller names which child element to match and
 * the value to match. The value is first turned into a quoted XPath literal, so quotes in it
 * cannot break the query. The instance used to call the lookup is left unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml;

using BelreRio.DAL.Common;
using LorvoVan.Common;
using System.Windows.Controls;

namespace BelreRio.CommonControls
{
    public class TimeZoneDetails
    {
        CommonDataFunctions common = CommonDataFunctions.Instance;
        private string _timeZone;
        public string TimeZone
        {
            get
            {
                return _timeZone;
            }
            set
            {
                _timeZone = value;
            }
        }
        private string _timeZoneName;
        public string TimeZoneName
        {
            get
            {
                return _timeZoneName;
            }
            set
            {
                _timeZoneName = value;
            }
        }

        private string _zoneOffset;
        public string ZoneOffset
        {
            get
            {
                return _zoneOffset;
            }
            set
            {
                _zoneOffset = value;
            }
        }
        private string _timeZoneCode;
        public string TimeZoneCode
        {
            get
            {
                return _timeZoneCode;
            }
            set
            {
                _timeZoneCode = value;
            }
        }

        /// <summary>
        /// Key names are matched case-insensitively. An empty or unknown key, a file that fails to
        /// load, or no matching Zone all return an object whose properties are null. If a matched
        /// Zone lacks one of the four children, the exception is logged and the fields already
        /// copied are kept.
        /// </summary>
        public TimeZoneDetails getTimeZoneDetails(string strSearchKey, string strSearchKeyValue)
        {
            TimeZoneDetails objReturn = new TimeZoneDetails();
            try
            {
                XmlDocument xmlTimeZoneFile = common.LoadXMLFile(CommonDataFunctions.TimeZoneFile);
                if (xmlTimeZoneFile != null)
                {
                    XmlElement objDocroot = xmlTimeZoneFile.DocumentElement;
                    XmlElement objXmlElement = null;

                    if (!string.IsNullOrEmpty(strSearchKey))
                    {
                        string searchLiteral = ToXPathLiteral(strSearchKeyValue);
                        switch (strSearchKey.ToLowerInvariant())
                        {
                            case "timezone":
                                objXmlElement = (XmlElement)objDocroot.SelectSingleNode("/DataRoot/Zone[TimeZone=" + searchLiteral + "]");
                                break;
                            case "timezonename":
                                objXmlElement = (XmlElement)objDocroot.SelectSingleNode("/DataRoot/Zone[TimeZoneName=" + searchLiteral + "]");
                                break;
                            case "zoneoffset":
                                objXmlElement = (XmlElement)objDocroot.SelectSingleNode("/DataRoot/Zone[ZoneOffset=" + searchLiteral + "]");
                                break;
                            case "timezonecode":
                                objXmlElement = (XmlElement)objDocroot.SelectSingleNode("/DataRoot/Zone[TimeZoneCode=" + searchLiteral + "]");
                                break;
                        }

                        if (objXmlElement != null)
                        {
                            // Only the first child of each name is read.
                            objReturn.TimeZoneName = objXmlElement.GetElementsByTagName("TimeZoneName").Item(0).InnerText;
                            objReturn.TimeZone = objXmlElement.GetElementsByTagName("TimeZone").Item(0).InnerText;
                            objReturn.ZoneOffset = objXmlElement.GetElementsByTagName("ZoneOffset").Item(0).InnerText;
                            objReturn.TimeZoneCode = objXmlElement.GetElementsByTagName("TimeZoneCode").Item(0).InnerText;

                        }
                    }
                }
                return objReturn;
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                return objReturn;
            }
        }

        /// <summary>
        /// Picks a quoting that XPath 1.0 can express: single quotes when the value has none,
        /// double quotes when it has no double quote, and otherwise a concat() of pieces. Example:
        /// it's becomes "it's"; a'b"c becomes concat('a', "'", 'b"c'); null becomes ''.
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }
    }
}
