/*
 * Wraps the two-pair weekly Data inside the Input element of intelligent scheduler requests.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "Input")]
    public class Input
    {
        [XmlElement(ElementName = "Data")]
        public Data Data { get; set; }
    }
}
