/*
 * Root of a SetIntelligentSchedulerTimesInput request in schemas-hp-com.casl. It sends the
 * two-pair weekly schedule as Input.Data, the same Data type the replies use.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "SetIntelligentSchedulerTimesInput", Namespace = "schemas-hp-com.casl")]
    public class SetIntelligentSchedulerTimesInput
    {
        [XmlElement(ElementName = "Input")]
        public Input Input { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
