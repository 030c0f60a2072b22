/*
 * Root of a SetChargingTimesInput request in schemas-hp-com.casl. It carries the weekly schedule
 * as Input.Data, the same Data type that the replies use.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlRoot(ElementName = "SetChargingTimesInput", Namespace = "schemas-hp-com.casl")]
    public class SetChargingTimesInput
    {
        [XmlElement(ElementName = "Input")]
        public Input Input { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
