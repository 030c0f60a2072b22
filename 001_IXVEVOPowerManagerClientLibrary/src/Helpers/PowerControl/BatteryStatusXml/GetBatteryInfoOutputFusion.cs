/*
 * Root for a GetBatteryInfoOutput reply in schemas-hp-com.casl. Its Output child is read as
 * unqualified, as Namespace = "" on the member sets.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXml
{    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "GetBatteryInfoOutput", Namespace = "schemas-hp-com.casl", IsNullable = true)]
    public class GetBatteryInfoOutputFusion
    {
        [XmlElement(ElementName = "Output", Namespace = "", IsNullable = true)]
        public Output Output { get; set; }
    }

}
