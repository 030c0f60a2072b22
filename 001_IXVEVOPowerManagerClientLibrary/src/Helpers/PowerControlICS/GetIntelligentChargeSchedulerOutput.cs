/*
 * Root for a GetIntelligentChargeSchedulerOutput reply in schemas-hp-com.casl whose Output child
 * is unqualified. The two-pair weekly schedule is read through Output.Data.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "GetIntelligentChargeSchedulerOutput", Namespace = "schemas-hp-com.casl", IsNullable = true)]
    public class GetIntelligentChargeSchedulerOutput
    {
        [XmlElement(ElementName = "Output", Namespace = "", IsNullable = true)]
        public Output Output { get; set; }
    }
}
