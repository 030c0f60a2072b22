/*
 * Wraps the Monday element's single Timespan; if it is missing, the Timespan stays null.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "Monday")]
    public class Monday
    {
        [XmlElement(ElementName = "Timespan")]
        public Timespan Timespan { get; set; }
    }
}
