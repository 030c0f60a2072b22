/*
 * Wraps Thursday's Timespan of two start and stop pairs; it is null when the element is missing.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "Thursday")]
    public class Thursday
    {
        [XmlElement(ElementName = "Timespan")]
        public Timespan Timespan { get; set; }
    }
}
