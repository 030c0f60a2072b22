/*
 * Holds the weekly schedule for the intelligent charge and hibernate messages, with one property
 * per day. Each day holds this namespace's Timespan, which has two start and stop pairs. Input and
 * Output share this type, so requests and replies use the same layout.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS
{    [XmlRoot(ElementName = "Data")]
    public class Data
    {
        [XmlElement(ElementName = "Sunday")]
        public Sunday Sunday { get; set; }
        [XmlElement(ElementName = "Monday")]
        public Monday Monday { get; set; }
        [XmlElement(ElementName = "Tuesday")]
        public Tuesday Tuesday { get; set; }
        [XmlElement(ElementName = "Wednesday")]
        public Wednesday Wednesday { get; set; }
        [XmlElement(ElementName = "Thursday")]
        public Thursday Thursday { get; set; }
        [XmlElement(ElementName = "Friday")]
        public Friday Friday { get; set; }
        [XmlElement(ElementName = "Saturday")]
        public Saturday Saturday { get; set; }
    }
}
