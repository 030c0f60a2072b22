/*
 * Reads and writes power and battery settings through AppServiceAccess.Instance keys such as
 * PowerControl.PeakShift, plus one WMI query for BIOS battery-health options. Each reply is kept
 * in a public property for callers to read afterwards. Most methods branch on the shared
 * CommonViewModel.IsFusionAccess flag: they pick PowerControl or F10Setting keys, or skip the call
 * entirely. Set methods serialize a Set* input object to UTF-8 XML, send it, and parse the reply
 * into the matching Get* property, but only while CommonViewModel.IsValidationFailure, read after
 * the service call returns, is 0 or MIKEnabled. When an XML round-trip throws, that shared code
 * becomes XMLSerializationError.
 */
using IXVEVO.PowerManagerClientLibrary.Helpers;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXml;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControl.BatteryStatusXmlCasl;
using IXVEVO.PowerManagerClientLibrary.Helpers.PowerControlICS;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Hp.Bridge.Client.SDKs.CaslSDK.Commands;
using Hp.Bridge.Client.SDKs.CaslSDK.Helper;
using Hp.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;

namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    public class PowerAccesser
    {
        /// <summary>
        /// Static, so it is shared by all instances; each constructor call replaces it with a new
        /// PowerControl object.
        /// </summary>
        private static Hp.Bridge.Client.SDKs.CaslSDK.Commands.PowerControl fusionPowerInstance { get; set; }
        /// <summary>
        /// Stays 0 until BiosBHMPossibleValues finds one of its known option strings; it is then 1,
        /// 2 or 3, depending on which string matched last.
        /// </summary>
        public int biosType = 0;

        public PowerAccesser()
        {
            fusionPowerInstance = new Hp.Bridge.Client.SDKs.CaslSDK.Commands.PowerControl();
        }

        /// <summary>
        /// These start as empty objects, so a set method called before any assignment still has
        /// something to serialize.
        /// </summary>
        public SetPeakShiftTimesInput SetPeakValue { get; internal set; } = new SetPeakShiftTimesInput();
        public SetIntelligentSchedulerTimesInput SetICSValue { get; internal set; } = new SetIntelligentSchedulerTimesInput();
        public SetIntelligentHibernateTimesInput SetIHSValue { get; set; } = new SetIntelligentHibernateTimesInput();

        /// <summary>
        /// Filled by GetPowerValue and SetPowerValue only when IsFusionAccess is true; otherwise
        /// the same reply goes to GetPeakValueCasl instead.
        /// </summary>
        public GetPeakShiftTimesOutput GetPeakValue { get; internal set; }
        public GetIntelligentChargeSchedulerOutput GetICSValue { get; internal set; }
        public GetPeakShiftTimesOutputCasl GetPeakValueCasl { get; internal set; }
        public GetBatteryInfoOutputFusion GetBatteryInfoOutput { get; internal set; }
        public virtual GetBatteryInfoTimesOutputCasl GetBatteryInfoValueCasl { get; internal set; }
        public string GetBatterydata { get; internal set; }
        public virtual string BatteryControlValue { get; internal set; }
        public virtual string DeviceModeValue { get; internal set; }
        public virtual string SetDeviceModeValue { get; internal set; }

        private bool _modelNameValueCached = false; // backing field for caching
        private bool _modelNameValue; // cached value

        /// <summary>
        /// Computed on first read and then cached for the life of the object, so a false from a
        /// failed or non-IsFusionAccess lookup is also kept and never retried.
        /// </summary>
        public virtual bool ModelNameValue
        {
            get
            {
                if (!_modelNameValueCached)
                {
                    _modelNameValue = GetPlatformNameOfDevice();
                    _modelNameValueCached = true;
                }
                return _modelNameValue;
            }
        }

        public virtual string BatteryControlValueCASL { get; internal set; }
        public virtual string SetBatteryControlValue { get; internal set; }
        public string BatteryInfoxml { get; internal set; }
        public virtual string BatteryChemistryFusion { get; internal set; }
        public bool BatteryTestResult { get; internal set; }
        public virtual int BatteryHealthStatus { get; internal set; }
        public HPBatteryResults BatteryResults { get; internal set; }
        public virtual HPBatteryProperties BatteryProperties { get; internal set; }
        public virtual HPBatteryVariables BatteryVariables { get; internal set; }
        public GetIntelligentHibernateTimesOutput GetIHSValue { get; set; }
        public virtual string IHSValue { get; set; }

        // IHS Capability Check
        public virtual async Task GetIHSPlatformCheck()
        {
            try
            {
                // Errors from the service call are logged and not rethrown, so awaiting this
                // completes normally.
                if (CommonViewModel.IsFusionAccess)
                {
                    var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.HPPMIHSSupport");
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        public virtual async Task GetIHSValues()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    // IHSValue keeps the raw reply string and is left unchanged when
                    // IsFusionAccess is false or the call throws.
                    var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.IntelligentHibernateTimes");
                    IHSValue = getValue;
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        internal async Task SetIntelligentHibernateTimesValue()
        {
            try
            {
                // Serialization and sending happen before any IsFusionAccess check, so the XML
                // goes to the PowerControl key in either mode; only the parsing below depends on
                // the flag.
                var getStringForIHS = XmlHelper.SerializeToXmlString(SetIHSValue, Encoding.UTF8, true);
                var setIHSValue = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.IntelligentHibernateTimes", getStringForIHS);
                // IsValidationFailure is read after ServiceSetCasl returns; any other nonzero code
                // leaves GetIHSValue as it was.
                if (CommonViewModel.IsValidationFailure == 0 || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (CommonViewModel.IsFusionAccess)
                    {
                        GetIHSValue = XmlHelper.DeserializeFromXmlString<GetIntelligentHibernateTimesOutput>(setIHSValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch also covers the service call, so any failure in this method is
                // recorded as XMLSerializationError.
                CommonViewModel.IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError("Exception in SetIntelligentHibernateTimesValue " + ex.Message);
            }
        }

        // To get the Platform name of the device
        private bool GetPlatformNameOfDevice()
        {
            try
            {
                // Returns false without a lookup when IsFusionAccess is false, and after logging
                // when the lookup throws; ModelNameValue caches either outcome.
                if (CommonViewModel.IsFusionAccess)
                {
                    var AppServiceHelper = new AppServiceAccessHelper();
                    return AppServiceAccess.Instance.GetModelNameOfDevice(AppServiceHelper);
                }
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
            return false;
        }

        // To get the bios type
        public void BiosBHMPossibleValues()
        {
            try
            {
                // The WMI query runs on the thread pool and this synchronous method blocks on
                // Wait, so failures arrive wrapped in an AggregateException, whose message is what
                // gets logged.
                var result = Task.Run(async () =>
                {
                    return await WMIHelper.GetWmiPropertyMultiValuesAsync<JArray>("PossibleValues", "HPBIOS_BIOSEnumeration", "Name=\"Battery Health Manager\"", "ROOT\\IXVEVO\\InstrumentedBIOS");
                });
                result.Wait();
                if (result.Result != null)
                {
                    var resultArray = result.Result;
                    // Compares the tokens one level below each array element, and a match does not
                    // stop the loop. If the values hold Maximize Battery Health and then Maximize
                    // my battery health, biosType ends as 1; with no match it keeps its previous
                    // value.
                    foreach (var value in resultArray.Children())
                    {
                        foreach (var dema in value.Children())
                        {
                            if (dema.ToObject<string>() == "Maximize my battery health")
                                biosType = 1;
                            else if (dema.ToObject<string>() == "Maximize Battery Health")
                                biosType = 2;
                            else if (dema.ToObject<string>() == "Maximize Battery Health Management" || dema.ToObject<string>() == "Minimize My Battery Health Management")
                                biosType = 3;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        #region Get Values

        // To get the Charge Control details.
        internal virtual async Task GetBatteryChargeControlDetails()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    // With IsFusionAccess the reply goes to BatteryControlValue; otherwise the
                    // F10Setting key fills BatteryControlValueCASL. The other property keeps its
                    // previous value.
                    BatteryControlValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.BatteryChargeControl");
                }
                else
                {
                    BatteryControlValueCASL = await AppServiceAccess.Instance.ServiceGetCasl("F10Setting.BatteryChargeControl");
                }
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        // ICS Capability Check
        internal virtual async Task GetICSPlatformCheck()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.IntelligentChargeScheduler");
                }
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
            }
        }

        // Get the current device mode
        internal virtual async Task GetCurrentDeviceMode()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    // DeviceModeValue holds the raw reply string; nothing is read when
                    // IsFusionAccess is false.
                    DeviceModeValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.DeviceMode");
                }
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        // To gets the system control feature support
        internal virtual async Task<bool> GetSystemControlFeatureByteSupport()
        {
            try
            {
                if(CommonViewModel.IsFusionAccess)
                {
                    var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.SystemControlFeatureByte");
                    if (!String.IsNullOrEmpty(getValue))
                    {
                        // The reply is compared after ToLower, so "True" or "TRUE" count. Any
                        // other text such as "1" gives false, as do non-IsFusionAccess mode and a
                        // null or empty reply.
                        if(getValue.ToLower() == "true")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the system board id.
        /// To access the IHS/ICS features.
        /// </summary>
        /// <returns>if true the platform is supporting the ICS/IHS else false</returns>
        internal virtual async Task<bool> GetSystemBoardId()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.SystemBoardId");
                    if(string.IsNullOrEmpty(getValue))
                    {
                        return false;
                    }

                    // Exact, case-sensitive match against one id; a differently cased or any other
                    // id returns false.
                    if(getValue == "8A05")
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                FileLogger.LogError(ex.Message);
                return false;
            }
        }

        // Get the battery test value
        internal virtual async Task GetBatteryTestResult()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    BatteryTestResult = await AppServiceAccess.Instance.GetBatteryTest();
                    // Only a true test result refreshes the four battery properties. On false they
                    // keep results from an earlier run, while BatteryTestResult itself is
                    // overwritten.
                    if (BatteryTestResult)
                    {
                        HPBatteryResults HpBatResults = new HPBatteryResults();
                        HPBatteryProperties HpBatProperties = new HPBatteryProperties();
                        HPBatteryVariables HpBatVars = new HPBatteryVariables();
                        // The three fresh objects are filled through ref parameters, and the
                        // overall test result is cast to int for BatteryHealthStatus.
                        AppServiceAccess.Instance.GetBatteryTestValues(ref HpBatResults, ref HpBatProperties, ref HpBatVars);
                        BatteryHealthStatus = (int)HpBatResults.uiOverallTestResult;
                        BatteryResults = HpBatResults;
                        BatteryVariables = HpBatVars;
                        BatteryProperties = HpBatProperties;
                    }
                }
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        internal async Task GetBatteryChemistry()
        {
            try
            {
                if (CommonViewModel.IsFusionAccess)
                {
                    // Stored as the raw reply; left unchanged outside IsFusionAccess mode or when
                    // the call throws.
                    BatteryChemistryFusion = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.BatteryChemistry");
                }
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        internal virtual async Task SetBatteryChargeControl(string dataIn)
        {
            // Unlike the getters, this has no try/catch, so service exceptions reach the caller.
            // dataIn is passed unchanged to either the PowerControl or the F10Setting key.
            if (CommonViewModel.IsFusionAccess)
            {
                SetBatteryControlValue = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.BatteryChargeControl", dataIn);
            }
            else
            {
                SetBatteryControlValue = await AppServiceAccess.Instance.ServiceSetCasl("F10Setting.BatteryChargeControl", dataIn);
            }
        }

        internal virtual async Task SetDeviceMode(string dataIn)
        {
            // Without IsFusionAccess nothing is sent and SetDeviceModeValue keeps its earlier
            // value; exceptions propagate to the caller.
            if (CommonViewModel.IsFusionAccess)
            {
                SetDeviceModeValue = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.DeviceMode", dataIn);
            }
        }

        internal virtual async Task GetPowerValue()
        {
            try
            {
                // The read happens in both modes; only the deserialization target depends on
                // IsFusionAccess.
                var getValue = await AppServiceAccess.Instance.ServiceGetCasl("PowerControl.PeakShift");

                // IsValidationFailure is read after the service call. Codes other than 0 or
                // MIKEnabled skip parsing, and a parse failure sets XMLSerializationError.
                if (CommonViewModel.IsValidationFailure == 0 || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (CommonViewModel.IsFusionAccess)
                    {
                        GetPeakValue = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutput>(getValue);
                    }
                    else
                    {
                        GetPeakValueCasl = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutputCasl>(getValue);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError(ex.Message);
            }
        }

        internal virtual async Task GetBatteryInfoValue()
        {
            try
            {
                string batteryInfoValue = await AppServiceAccess.Instance.ServiceExecuteCasl("Battery.Info");
                // The raw XML is kept in BatteryInfoxml before the validation check, so it is
                // available even when parsing is skipped.
                BatteryInfoxml = batteryInfoValue;
                // Unlike the PowerControl getters and setters, this also accepts
                // BiosPowerControlNotEnabled besides 0 and MIKEnabled.
                if (CommonViewModel.IsValidationFailure == 0 || CommonViewModel.IsValidationFailure == PowerManagerErrors.BiosPowerControlNotEnabled || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    GetBatteryInfoValueCasl = XmlHelper.DeserializeFromXmlString<GetBatteryInfoTimesOutputCasl>(BatteryInfoxml);
                }
            }
            catch (Exception e)
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError(e.Message);
            }
        }
        #endregion

        #region Set Values
        internal async Task SetPowerValue()
        {
            try
            {
                // The reply is parsed into the same Get* properties that GetPowerValue fills, so a
                // successful set also refreshes the read-side values.
                var getStringFormXml = XmlHelper.SerializeToXmlString(SetPeakValue, Encoding.UTF8, true);
                var getValue = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.PeakShift", getStringFormXml);
                if (CommonViewModel.IsValidationFailure == 0 || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (CommonViewModel.IsFusionAccess)
                    {
                        GetPeakValue = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutput>(getValue);
                    }
                    else
                    {
                        GetPeakValueCasl = XmlHelper.DeserializeFromXmlString<GetPeakShiftTimesOutputCasl>(getValue);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError(ex.Message);
            }
        }

        internal async Task SetIntelligentSchedulerValue()
        {
            try
            {
                // Serialized and sent in both modes, but the reply is parsed into GetICSValue only
                // with IsFusionAccess.
                var getStringForICS = XmlHelper.SerializeToXmlString(SetICSValue, Encoding.UTF8, true);
                var getValueICS = await AppServiceAccess.Instance.ServiceSetCasl("PowerControl.IntelligentChargeScheduler", getStringForICS);
                if (CommonViewModel.IsValidationFailure == 0 || CommonViewModel.IsValidationFailure == PowerManagerErrors.MIKEnabled)
                {
                    if (CommonViewModel.IsFusionAccess)
                    {
                        GetICSValue = XmlHelper.DeserializeFromXmlString<GetIntelligentChargeSchedulerOutput>(getValueICS);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other setters, an exception from either serialization or the service
                // call is recorded as XMLSerializationError.
                CommonViewModel.IsValidationFailure = PowerManagerErrors.XMLSerializationError;
                FileLogger.LogError("Exception in SetIntelligentSchedulerValue " + ex.Message);
            }
        }
        #endregion
    }
}
