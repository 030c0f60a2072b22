/*
 * Root for a GetBatteryInfoOutput reply whose root and Output child are both qualified with
 * schemas-hp-com.casl. The battery fields are then read through Output.Data.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXmlCasl
{    [XmlRoot(ElementName = "GetBatteryInfoOutput", Namespace = "schemas-hp-com.casl")]
    public class GetBatteryInfoTimesOutputCasl
    {
        [XmlElement(ElementName = "Output", Namespace = "schemas-hp-com.casl")]
        public Output Output { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }

}
