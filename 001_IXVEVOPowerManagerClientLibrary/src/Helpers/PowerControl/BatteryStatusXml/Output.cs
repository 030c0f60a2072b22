/*
 * Holds the battery Data between GetBatteryInfoOutputFusion and the Data fields.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXml
{    [XmlRoot(ElementName = "Output")]
    public class Output
    {
        [XmlElement(ElementName = "Data")]
        public Data Data { get; set; }
    }
}
