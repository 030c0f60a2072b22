/*
 * Maps the same GetPeakShiftTimesOutput element but with no namespace on the root. It therefore
 * matches replies whose root is unqualified, which GetPeakShiftTimesOutput does not.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "GetPeakShiftTimesOutput")]
    public class GetPeakShiftTimesOutputCasl
    {
        [XmlElement(ElementName = "Output")]
        public Output Output { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
