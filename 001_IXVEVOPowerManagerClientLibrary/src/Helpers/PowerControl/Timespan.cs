/*
 * Holds one Start and Stop pair per day as raw element text, with no parsing. A missing element
 * leaves that property null.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "Timespan")]
    public class Timespan
    {
        [XmlElement(ElementName = "Start")]
        public string Start { get; set; }
        [XmlElement(ElementName = "Stop")]
        public string Stop { get; set; }
    }
}
