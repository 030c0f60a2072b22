/*
 * Holds one weekly schedule with a property per day, each wrapping a Timespan of one Start and
 * Stop. Input and Output both reuse this type, so set requests and get replies share the same
 * layout. On serialization the days are written in declaration order, Sunday to Saturday. A day
 * missing from a reply stays null.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl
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
