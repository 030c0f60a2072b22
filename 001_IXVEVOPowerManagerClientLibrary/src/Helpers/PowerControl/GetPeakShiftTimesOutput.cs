/*
 * Root for a GetPeakShiftTimesOutput reply in schemas-hp-com.casl whose Output child is
 * unqualified. The weekly schedule is read through Output.Data.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
{    [XmlType(AnonymousType = true)]
    [XmlRoot(ElementName = "GetPeakShiftTimesOutput", Namespace = "schemas-hp-com.casl", IsNullable = true)]
    public class GetPeakShiftTimesOutput
    {
        [XmlElement(ElementName = "Output", Namespace = "", IsNullable = true)]
        public Output Output { get; set; }
    }
}
