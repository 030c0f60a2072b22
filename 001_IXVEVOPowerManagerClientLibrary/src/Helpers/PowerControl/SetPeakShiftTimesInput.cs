/*
 * Root of a SetPeakShiftTimesInput request in schemas-hp-com.casl. It carries the weekly schedule
 * as Input.Data, the same Data type that the replies use.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "SetPeakShiftTimesInput", Namespace = "schemas-hp-com.casl")]
    public class SetPeakShiftTimesInput
    {
        [XmlElement(ElementName = "Input")]
        public Input Input { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
