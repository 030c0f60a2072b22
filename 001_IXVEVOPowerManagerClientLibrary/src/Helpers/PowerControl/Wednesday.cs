/*
 * Wraps the Wednesday element's single Timespan; if it is missing, the Timespan stays null.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "Wednesday")]
    public class Wednesday
    {
        [XmlElement(ElementName = "Timespan")]
        public Timespan Timespan { get; set; }
    }
}
