/*
 * Holds two start and stop pairs per day, Start1 with Stop1 and Start2 with Stop2, as raw element
 * text. A missing element leaves its property null, and nothing here checks the order of the
 * times.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "Timespan")]
    public class Timespan
    {
        [XmlElement(ElementName = "Start1")]
        public string Start1 { get; set; }
        [XmlElement(ElementName = "Stop1")]
        public string Stop1 { get; set; }
        [XmlElement(ElementName = "Start2")]
        public string Start2 { get; set; }
        [XmlElement(ElementName = "Stop2")]
        public string Stop2 { get; set; }
    }
}
