/*
 * Wraps the two-pair weekly Data inside the Output element of intelligent scheduler replies.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "Output")]
    public class Output
    {
        [XmlElement(ElementName = "Data")]
        public Data Data { get; set; }
    }
}
