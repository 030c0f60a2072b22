/*
 * Maps the same battery fields as the BatteryStatusXml Data, but every element attribute names
 * schemas-hp-com.casl. This lets it read replies where the whole tree is qualified with that
 * namespace, reached through GetBatteryInfoTimesOutputCasl and Output.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXmlCasl
{    [XmlRoot(ElementName = "Data", Namespace = "schemas-hp-com.casl")]
    public class Data
    {
        /// <summary>
        /// Each member repeats the namespace, so a reply element must carry it to fill the
        /// property. The value is kept as raw text, and a missing element leaves it null.
        /// </summary>
        [XmlElement(ElementName = "DesignCapacity", Namespace = "schemas-hp-com.casl")]
        public string DesignCapacity { get; set; }
        [XmlElement(ElementName = "LastFullChargeCapacity", Namespace = "schemas-hp-com.casl")]
        public string LastFullChargeCapacity { get; set; }
        [XmlElement(ElementName = "RemainingCapacity", Namespace = "schemas-hp-com.casl")]
        public string RemainingCapacity { get; set; }
        [XmlElement(ElementName = "MaxError", Namespace = "schemas-hp-com.casl")]
        public string MaxError { get; set; }
        [XmlElement(ElementName = "CycleCount", Namespace = "schemas-hp-com.casl")]
        public string CycleCount { get; set; }
        [XmlElement(ElementName = "Temperature", Namespace = "schemas-hp-com.casl")]
        public string Temperature { get; set; }
        [XmlElement(ElementName = "Voltage", Namespace = "schemas-hp-com.casl")]
        public string Voltage { get; set; }
        [XmlElement(ElementName = "Current", Namespace = "schemas-hp-com.casl")]
        public string Current { get; set; }
        [XmlElement(ElementName = "DesignVoltage", Namespace = "schemas-hp-com.casl")]
        public string DesignVoltage { get; set; }
        [XmlElement(ElementName = "StatusWord", Namespace = "schemas-hp-com.casl")]
        public string StatusWord { get; set; }
        /// <summary>
        /// Only four cell voltage slots exist here too. Further cell elements have no property to
        /// land in and are skipped.
        /// </summary>
        [XmlElement(ElementName = "CellVoltage1", Namespace = "schemas-hp-com.casl")]
        public string CellVoltage1 { get; set; }
        [XmlElement(ElementName = "CellVoltage2", Namespace = "schemas-hp-com.casl")]
        public string CellVoltage2 { get; set; }
        [XmlElement(ElementName = "CellVoltage3", Namespace = "schemas-hp-com.casl")]
        public string CellVoltage3 { get; set; }
        [XmlElement(ElementName = "CellVoltage4", Namespace = "schemas-hp-com.casl")]
        public string CellVoltage4 { get; set; }
        [XmlElement(ElementName = "SerialNumber", Namespace = "schemas-hp-com.casl")]
        public string SerialNumber { get; set; }
        [XmlElement(ElementName = "Manufacturer", Namespace = "schemas-hp-com.casl")]
        public string Manufacturer { get; set; }
        [XmlElement(ElementName = "CTLabel", Namespace = "schemas-hp-com.casl")]
        public string CTLabel { get; set; }
    }
}
