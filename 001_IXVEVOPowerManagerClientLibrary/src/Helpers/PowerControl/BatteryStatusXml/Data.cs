/*
 * Maps the battery fields of a reply's Data element onto string properties for XmlSerializer;
 * GetBatteryInfoOutputFusion reaches it through Output.Data. Unlike the BatteryStatusXmlCasl Data,
 * its element attributes give no namespace.
 */
using System.Net.Http;
using System.Xml.Serialization;

namespace IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXml
{    [XmlRoot(ElementName = "Data")]
    public class Data
    {
        /// <summary>
        /// Every value keeps the raw element text with no number parsing, so callers convert it
        /// themselves. An element missing from the reply leaves its property null.
        /// </summary>
        [XmlElement(ElementName = "DesignCapacity")]
        public string DesignCapacity { get; set; }
        [XmlElement(ElementName = "LastFullChargeCapacity")]
        public string LastFullChargeCapacity { get; set; }
        [XmlElement(ElementName = "RemainingCapacity")]
        public string RemainingCapacity { get; set; }
        [XmlElement(ElementName = "MaxError")]
        public string MaxError { get; set; }
        [XmlElement(ElementName = "CycleCount")]
        public string CycleCount { get; set; }
        [XmlElement(ElementName = "Temperature")]
        public string Temperature { get; set; }
        [XmlElement(ElementName = "Voltage")]
        public string Voltage { get; set; }
        [XmlElement(ElementName = "Current")]
        public string Current { get; set; }
        [XmlElement(ElementName = "DesignVoltage")]
        public string DesignVoltage { get; set; }
        [XmlElement(ElementName = "StatusWord")]
        public string StatusWord { get; set; }
        /// <summary>
        /// There are exactly four cell voltage slots. A cell element beyond CellVoltage4 has no
        /// property, and XmlSerializer ignores unknown elements by default.
        /// </summary>
        [XmlElement(ElementName = "CellVoltage1")]
        public string CellVoltage1 { get; set; }
        [XmlElement(ElementName = "CellVoltage2")]
        public string CellVoltage2 { get; set; }
        [XmlElement(ElementName = "CellVoltage3")]
        public string CellVoltage3 { get; set; }
        [XmlElement(ElementName = "CellVoltage4")]
        public string CellVoltage4 { get; set; }
        [XmlElement(ElementName = "SerialNumber")]
        public string SerialNumber { get; set; }
        [XmlElement(ElementName = "Manufacturer")]
        public string Manufacturer { get; set; }
        [XmlElement(ElementName = "CTLabel")]
        public string CTLabel { get; set; }
    }
}
