/*
 * Root for a GetChargingTimesOutput reply with no namespace on the root. The weekly schedule is
 * read through Output.Data.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "GetChargingTimesOutput")]
    public class GetChargingTimesOutput
    {
        [XmlElement(ElementName = "Output")]
        public Output Output { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
