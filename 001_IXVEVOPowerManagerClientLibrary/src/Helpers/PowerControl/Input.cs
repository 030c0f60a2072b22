/*
 * Wraps the weekly Data inside the Input element of charging and peak shift requests.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "Input")]
    public class Input
    {
        [XmlElement(ElementName = "Data")]
        public Data Data { get; set; }
    }
}
