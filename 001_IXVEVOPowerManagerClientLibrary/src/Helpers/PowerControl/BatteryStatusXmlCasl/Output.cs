/*
 * Qualified Output wrapper linking GetBatteryInfoTimesOutputCasl to the namespaced battery Data;
 * it stays null when the element is absent.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXmlCasl
{    [XmlRoot(ElementName = "Output", Namespace = "schemas-hp-com.casl")]
    public class Output
    {
        [XmlElement(ElementName = "Data", Namespace = "schemas-hp-com.casl")]
        public Data Data { get; set; }
    }
}
