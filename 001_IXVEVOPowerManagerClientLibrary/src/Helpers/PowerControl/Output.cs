/*
 * Wraps the weekly Data inside the Output element of charging and peak shift replies.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "Output")]
    public class Output
    {
        [XmlElement(ElementName = "Data")]
        public Data Data { get; set; }
    }
}
