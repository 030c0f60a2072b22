/*
 * Routes power-management requests either straight to a capability library (one shared
 * PowerControl, Platform and Diagnostics object) or through an app service connection, and also
 * reads and writes BIOS settings through WMI helpers. IsFusionAvailable must run first, because
 * the CommonViewModel.IsFusionAccess flag it sets decides which route ValidatePowerManager and
 * SendRequest take. Get, set and execute requests are packed into a ValueSet keyed by "request",
 * "value" and optionally "setvalue". On the direct route, SendMessageFusion dispatches on the
 * command text and stores some support flags in local app settings. Outcomes are reported through
 * the returned strings and through static CommonViewModel fields that later code reads.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using IXVEVO.PowerManagerClientLibrary.Helpers;
using IXVEVO.PowerManagerClientLibrary.ViewModel;
using Hp.Bridge.Client.SDKs.CaslSDK.Commands;
using IXVEVO.PowerManagerBackgroundTask.Helpers;
using Hp.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;
using System.Text;
using Windows.Storage;
using Hp.Bridge.Client.SDKs.CaslSDK.Helper;

namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    /// <summary>
    /// Singleton reached through Instance. The three static library objects are created only when
    /// Instance is first read, so any member that uses them depends on Instance having been read at
    /// least once beforehand.
    /// </summary>
    internal class AppServiceAccess
    {
        #region Members
        /// <summary>
        /// Backing field for Instance; it is null until the first read.
        /// </summary>
        private static AppServiceAccess instance;
        private static PowerControl fusionPowerInstance;
        /// <summary>
        /// Public and static, so other code can reach and replace the shared Platform object
        /// directly.
        /// </summary>
        public static Hp.Bridge.Client.SDKs.CaslSDK.Commands.Platform fusionPlatformInstance;
        private static Diagnostics fusionDiagInstance;
        /// <summary>
        /// The namespace, the enumeration class and the CurrentValue property name are passed to
        /// WMIHelper by GetBatteryChargeControl to read a BIOS enumeration setting.
        /// </summary>
        private const string szInstrumentedBIOSNameSpace = @"ROOT\IXVEVO\InstrumentedBIOS";
        private const string szBIOSEnumerationWmiClass = @"HPBIOS_BIOSEnumeration";
        private const string szBIOSPasswordWmiClass = @"HPBIOS_BIOSPassword";
        private const string szCurrentValueProperty = @"CurrentValue";
        private const string szIsSetProprty = @"IsSet";
        /// <summary>
        /// GetModelNameOfDevice marks ICS as supported when the model name contains this substring
        /// anywhere in it, not only as a whole word.
        /// </summary>
        private const string platformG9 = "G9";

        /// <summary>
        /// The model name of the device
        /// </summary>
        internal string ModelNameOfDevice = string.Empty;

        /// <summary>
        /// check if current platform is supported for ICS
        /// </summary>
        internal bool IsPlatformSupportedForICS;

        #endregion

        #region Properties
        /// <summary>
        /// Gets the instance
        /// </summary>
        public static AppServiceAccess Instance
        {
            get
            {
                // The first read creates the instance and all three library objects together, so
                // every later caller shares the same PowerControl, Platform and Diagnostics
                // objects.
                if (instance == null)
                {
                    instance = new AppServiceAccess();
                    fusionPowerInstance = new PowerControl();
                    fusionPlatformInstance = new Hp.Bridge.Client.SDKs.CaslSDK.Commands.Platform();
                    fusionDiagInstance = new Diagnostics();
                }
                return instance;
            }
        }

        /// <summary>
        /// Gets or sets the DesktopLaunched
        /// </summary>
        public bool DesktopLaunched { get; set; }

        /// <summary>
        /// Gets or sets the BackgroundInitiated
        /// </summary>
        public bool BackgroundInitiated { get; set; }

        /// <summary>
        /// Gets or sets the result variable
        /// </summary>
        public string ResultValue { get; set; }

        /// <summary>
        /// Gets or sets whether the battery health manager is supported
        /// </summary>
        public bool IsBHMSupported { get; set; }

        /// <summary>
        /// These are filled only by a successful GetBatteryTest and stay null until then. A failed
        /// test keeps the values from the last success.
        /// </summary>
        public HPBatteryResults BatteryResults { get; set; }
        public HPBatteryProperties BatteryProperties { get; set; }
        public HPBatteryVariables BatteryVariables { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if CASL is available or not.
        /// </summary>
        internal void IsFusionAvailable()
        {
            // An exception from the capability check is logged and swallowed, so IsFusionAccess
            // keeps whatever value it held before this call.
            try
            {
                CommonViewModel.IsFusionAccess = fusionPowerInstance.IsCustomCapabilityAvailable();
            }
            catch (Exception e)
            {
                FileLogger.LogError(e.Message);
            }
        }

        /// <summary>
        /// Validates the command before proceeding
        /// </summary>
        /// <returns>Indicates the success state</returns>
        internal async Task<PowerManagerErrors> ValidatePowerManager()
        {
            // All three start empty. When IsFusionAccess is false they stay empty, so none of the
            // codes below match, and validation falls through to the final branch and reports
            // NoError.
            string responseValid = string.Empty;
            string responsePeakShift = string.Empty;
            string responseChargeInfo = string.Empty;

            FileLogger.LogInfo("Async validation send message");
            if(CommonViewModel.IsFusionAccess)
            {
                // APIs using CASL lib
                ValidatePowerManagerFusion(ref responseValid, ref responsePeakShift, ref responseChargeInfo);
            }

            // ValidatePowerManagerFusion writes at most one digit code into responseValid. The
            // codes are tested in the order 1, 2, 4, 5, 6, and a match records the matching error
            // in IsValidationFailure and returns it at once. Example: on a machine that supports
            // power control but has it disabled, the code is "5" and the method returns
            // BiosPowerControlNotEnabled.
            if (responseValid.Contains("1"))
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.CASLNotAccess;
                FileLogger.LogInfo("Cannot access CASL. Check if CASL is installed porperly.");
                return CommonViewModel.IsValidationFailure;
            }
            else if (responseValid.Contains("2"))
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.NotHPMachine;
                FileLogger.LogInfo("Not an IXVEVO Machine.");
                return CommonViewModel.IsValidationFailure;
            }
            else if (responseValid.Contains("4"))
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.PowerControlNotSupported;
                FileLogger.LogInfo("Charging Scheduler feature is not supported in BIOS.");
                return CommonViewModel.IsValidationFailure;
            }
            else if (responseValid.Contains("5"))
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.BiosPowerControlNotEnabled;
                FileLogger.LogInfo("Power Control is not enabled on the Target System.");
                return CommonViewModel.IsValidationFailure;
            }
            else if (responseValid.Contains("6"))
            {
                CommonViewModel.IsValidationFailure = PowerManagerErrors.MIKEnabled;
                FileLogger.LogInfo("Application is in MIK Managed mode");
                return CommonViewModel.IsValidationFailure;
            }
            else
            {
                // This branch is reached only when no code matched. The two support flags below
                // are only ever set to true here, so a true value left by an earlier run is never
                // cleared by this method.
                if (responseValid.Contains("False"))
                {
                    CommonViewModel.IsValidationFailure = PowerManagerErrors.ProcessNotSigned;
                    FileLogger.LogInfo("The calling process is not signed by IXVEVO.");
                }
                // responsePeakShift holds "True" only when the direct route found power control
                // enabled and GetPeakShift succeeded. An empty value from the app-service route
                // counts as not available.
                if (responsePeakShift.Contains("True"))
                {
                    CommonViewModel.IsPeakShiftSupported = true;
                    FileLogger.LogInfo("Peak shift settings are available in the BIOS setup.");
                }
                else
                {
                    FileLogger.LogInfo("Peak shift Settings are not available in the bios setup.");
                }
                if (responseChargeInfo.Contains("True"))
                {
                    CommonViewModel.IsBatteryChargeSupported = true;
                    FileLogger.LogInfo("Charge Info is present in this system.");
                }
                // Any run that reaches this line is reported as success, including the empty
                // responses left when direct access is off.
                CommonViewModel.IsValidationFailure = PowerManagerErrors.NoError;
                return CommonViewModel.IsValidationFailure;
            }
        }
        /// <summary>
        /// Runs a diagnostics battery test through the shared Diagnostics object, passing 0x00 as
        /// the first argument and true as the last. The three result objects are stored in the
        /// properties only when the call reports success. Any exception returns false. The method
        /// contains no await, so it completes synchronously even though it returns a Task.
        /// </summary>
        internal async Task<bool> GetBatteryTest()
        {
            try
            {
                HPBatteryResults batteryResults = new HPBatteryResults();
                HPBatteryProperties batteryProperties = new HPBatteryProperties();
                HPBatteryVariables batteryVariables = new HPBatteryVariables();

                var boBatteryStatus = fusionDiagInstance.GetBatteryTest(0x00, ref batteryResults, ref batteryProperties, ref batteryVariables,true);
                if (boBatteryStatus)
                {
                    BatteryResults = batteryResults;
                    BatteryProperties = batteryProperties;
                    BatteryVariables = batteryVariables;
                }
                return boBatteryStatus;

            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Copies the references cached by the last successful GetBatteryTest into the caller's
        /// variables. Before any success all three are null.
        /// </summary>
        public void GetBatteryTestValues(ref HPBatteryResults batteryResults, ref HPBatteryProperties batteryProperties, ref HPBatteryVariables batteryVariables)
        {
            batteryResults = BatteryResults;
            batteryProperties = BatteryProperties;
            batteryVariables = BatteryVariables;
        }
        /// <summary>
        /// Method to get a casl value
        /// </summary>
        /// <returns>casl response</returns>
        internal async Task<string> ServiceGetCasl(string textGetCaslCommand)
        {
            // Builds a "getCasl" request. SendRequest sends it either to SendMessageFusion or to
            // the app service, and only the result text is returned. On the direct route that text
            // is empty when the command is not recognised or the library call fails.
            ValueSet valueSet = new ValueSet
            {
                { "request", "getCasl" },
                { "value", textGetCaslCommand }
            };
            string response = (await SendRequest(valueSet)).caslResult;
            return response;
        }

        /// <summary>
        /// To get Model Name of the Device
        /// </summary>
        /// <returns>returns true if platform is G9</returns>
        public bool GetModelNameOfDevice(IAppServiceAccessHelper appServiceAccess)
        {
            // Resetting the flag first means an exception or an empty name leaves the result
            // false, instead of keeping a value from an earlier call.
            IsPlatformSupportedForICS = false;
            try
            {
                // The helper fills ModelNameOfDevice by reference, so the field keeps the fetched
                // name for later readers even when it lacks the platform substring.
                appServiceAccess.GetModelName(ref ModelNameOfDevice);
                string name = ModelNameOfDevice;
                if (!string.IsNullOrEmpty(name) && name.Contains(platformG9))
                {
                    IsPlatformSupportedForICS = true;
                }
            }
            catch (Exception caslExc)
            {
                FileLogger.LogError(string.Format("Exception occured while fetching the model name of the device : {0}", caslExc.Message));
            }
            return IsPlatformSupportedForICS;
        }

        /// <summary>
        /// To get Battary Charge Control
        /// </summary>
        /// <param name="szBattaryChargeControl"></param>
        /// <returns>returns true if success</returns>
        public bool GetBatteryChargeControl(ref string szBattaryChargeControl)
        {
            bool boSTatus = false;
            szBattaryChargeControl = string.Empty;
            try
            {
                // Runs the async WMI read on the thread pool and blocks on Wait, so this
                // synchronous method can call the async helper. The filter selects the enumeration
                // instance by its Name and reads that instance's CurrentValue.
                var getBatteryInfoTask = Task.Run(async () =>
                {
                    return await WMIHelper.GetWmiPropertyValueAsync<string>
                                      (szCurrentValueProperty,
                                       szBIOSEnumerationWmiClass,
                                       "Name=\"Battery Health Manager\"",
                                       szInstrumentedBIOSNameSpace);
                });
                getBatteryInfoTask.Wait();
                // If the WMI call fails, Wait throws an AggregateException. It is caught below, so
                // the method returns false and the out string stays empty, as set before the try.
                szBattaryChargeControl = getBatteryInfoTask.Result;
                boSTatus = true;


            }
            catch (Exception)
            {
            }
            return boSTatus;
        }


        /// <summary>
        /// To set Battary Charge Control
        /// </summary>
        /// <param name="szBattaryChargeControl"></param>
        /// <returns>returns true if success</returns>
        internal bool SetBatteryChargeControl(string szBattaryChargeControl)
        {
            bool boSTatus = false;
            try
            {
                // Uses the same thread-pool-and-Wait pattern as the read, so the caller blocks
                // until the BIOS write completes.
                var readValue = Task.Run(async () =>
                {
                    return await WMIHelper.SetBiosSettingAsync("Battery Health Manager", szBattaryChargeControl, "");
                });
                readValue.Wait();
                // Only a return code of 0 counts as success. Any other code, or an exception from
                // the task, gives false.
                if (readValue.Result == 0)
                {
                    boSTatus = true;
                }

            }
            catch (Exception)
            {
            }
            return boSTatus;
        }




        /// <summary>
        /// To set a command.
        /// </summary>
        /// <param name="textSetCaslCommand">string of casl command</param>
        /// <param name="textSetCaslValue">value of the casl command</param>
        /// <returns>response message</returns>
        internal async Task<string> ServiceSetCasl(string textSetCaslCommand, string textSetCaslValue)
        {
            // Adds "setvalue" next to the command, so that on the direct route SendMessageFusion
            // can pass it to the matching setter.
            ValueSet valueSet = new ValueSet
            {
                { "request", "setCasl" },
                { "value", textSetCaslCommand },
                { "setvalue", textSetCaslValue }
            };
            string response = (await SendRequest(valueSet)).caslResult;
            return response;
        }

        /// <summary>
        /// Method to execute casl
        /// </summary>
        /// <param name="textexecuteCaslCommand">the casl method to execute</param>
        /// <returns>the casl response</returns>
        internal async Task<string> ServiceExecuteCasl(string textexecuteCaslCommand)
        {
            // On the direct route only the command "Battery.Info" is handled. Any other command
            // returns an empty result.
            ValueSet valueSet = new ValueSet
            {
                { "request", "executeCasl" },
                { "value", textexecuteCaslCommand }
            };
            string response = (await SendRequest(valueSet)).caslResult;
            return response;
        }


        /// <summary>
        /// Checks four conditions in a fixed order: capability, manufacturer, power-control support
        /// and power-control enabled. It stops at the first failure and writes that failure's code
        /// ("1", "2", "4" or "5") into responseValid. Only when all four pass does it probe peak
        /// shift and charge info, writing bool.TrueString or bool.FalseString for each. In that
        /// case responseValid is left as the caller passed it.
        /// </summary>
        internal void ValidatePowerManagerFusion(ref string responseValid, ref string responsePeakShift, ref string responseChargeInfo)
        {
            if (fusionPowerInstance.IsCustomCapabilityAvailable())
            {
                string caslResult = string.Empty;
                fusionPlatformInstance.GetManufacturer(ref caslResult);
                // The manufacturer string must contain the expected vendor token. Any other
                // manufacturer gives code "2", and nothing further is probed.
                if (caslResult.Contains("IXVEVO"))
                {
                    bool isPowerControl2Supported = false;
                    fusionPowerInstance.GetPowerControl2Supported(ref isPowerControl2Supported);
                    if (isPowerControl2Supported)
                    {
                        bool ispowerControlEnabled = false;
                        fusionPowerInstance.GetPowerControlEnabled(ref ispowerControlEnabled);
                        if (ispowerControlEnabled)
                        {
                            string isavailable = string.Empty;
                            // Only whether the call succeeds matters here. The value written into
                            // isavailable is discarded, and the same holds for the charge info
                            // probe below.
                            if (fusionPowerInstance.GetPeakShift(ref isavailable))
                            {
                                responsePeakShift = bool.TrueString;
                            }
                            else
                            {
                                responsePeakShift = bool.FalseString;
                            }
                            string isAvailableChargeInfo = string.Empty;
                            if (fusionPowerInstance.GetBatteryChargeInfo(ref isAvailableChargeInfo))
                            {
                                responseChargeInfo = bool.TrueString;
                            }
                            else
                            {
                                responseChargeInfo = bool.FalseString;
                            }
                        }
                        else
                        {
                            responseValid = "5";
                        }
                    }
                    else
                    {
                        responseValid = "4";
                    }
                }
                else
                {
                    responseValid = "2";
                }
            }
            else
            {
                responseValid = "1";
            }
        }

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// Indicates the success state
        /// </returns>
        private async Task<ApiResponse> SendRequest(ValueSet request)
        {
            // Clears the API failure flag at the start of every request. Nothing else in this
            // method sets it.
            CommonViewModel.IsCaslApiFailure = PowerManagerErrors.NoError;
            // A local struct declared without new must have every field assigned before it is
            // used. When direct access is off and the connection is null, these defaults are
            // returned unchanged: an empty result, no managed mode and no error.
            ApiResponse apiResponse;
            apiResponse.caslResult = string.Empty;
            apiResponse.isMik = false;
            apiResponse.error = false;

            ValueSet response = new ValueSet();
            // Direct access takes priority. The app service connection is used only when
            // IsFusionAccess is false and a connection exists.
            if (CommonViewModel.IsFusionAccess)
            {
                apiResponse = SendMessageFusion(request);
            }
            else  if (CommonViewModel.AppServiceConnection != null)
            {
                AppServiceResponse message = await CommonViewModel.AppServiceConnection.SendMessageAsync(request);

                if (message != null)
                {
                    response = message.Message;
                    apiResponse.caslResult = response["response"] as string;
                    // On this route IsBHMSupported becomes true whenever the service answers with
                    // a string. On the direct route it follows only the battery charge control
                    // read.
                    if (apiResponse.caslResult != null)
                    {
                        IsBHMSupported = true;
                    }
                    string getMik = response["mik"] as string;
                    // Error codes found inside the response text are mapped to validation
                    // failures: the first two map to ProcessNotSigned and the third to
                    // InValidCommandType. These branches only set the flag and log, and the
                    // response text is still returned to the caller.
                    if (apiResponse.caslResult.Contains("0x80000006") || apiResponse.caslResult.Contains("0x80001005"))
                    {
                        CommonViewModel.IsValidationFailure = PowerManagerErrors.ProcessNotSigned;
                        FileLogger.LogError("The calling process is not signed by IXVEVO.");
                    }
                    else if (apiResponse.caslResult.Contains("0x80000004"))
                    {
                        CommonViewModel.IsValidationFailure = PowerManagerErrors.InValidCommandType;
                        FileLogger.LogError("Charging Scheduler feature is not supported in BIOS.");
                    }
                    // The "mik" entry is parsed as a boolean. When it is true, MIKEnabled
                    // overwrites any failure set just above, and isMik marks the returned
                    // response.
                    if (Boolean.Parse(getMik))
                    {
                        CommonViewModel.IsValidationFailure = PowerManagerErrors.MIKEnabled;
                        FileLogger.LogError("Application is in MIK Managed mode");
                        apiResponse.isMik = true;
                    }
                }
            }
            return apiResponse;
        }

        /// <summary>
        /// Dispatches a request to the direct PowerControl API by matching the "request" action and
        /// the "value" command text. Each branch writes caslResult only when the library call
        /// succeeds, so an unknown command or a failed call returns an empty result with error
        /// still false. Only a lost capability sets error and CASLNotAccess. A null request returns
        /// the empty defaults untouched.
        /// </summary>
        private ApiResponse SendMessageFusion(ValueSet request)
        {
            ApiResponse apiResponse;
            apiResponse.caslResult = string.Empty;
            apiResponse.isMik = false;
            apiResponse.error = false;
            if (request != null)
            {
                string actionType = string.Empty, actionValue;
                // The action is matched below with Contains in three separate if-statements rather
                // than else-if. A text containing more than one action name would therefore run
                // more than one block.
                request.TryGetValue("request", out object getAction);

                // Dyalog always opens an instance of AppService so if there is health validation failure, it should return.
                if (!fusionPowerInstance.IsCustomCapabilityAvailable())
                {
                    CommonViewModel.IsValidationFailure = PowerManagerErrors.CASLNotAccess;
                    apiResponse.error = true;
                    return apiResponse;
                }
                #region FusionLib Calls - get casl
                // Each get case calls one PowerControl getter, or GetChemistry, and converts its
                // output to text. Some cases also record support flags in local settings.
                if (getAction.ToString().Contains("getCasl"))
                {
                    request.TryGetValue("value", out object getValue);

                    bool isSuccess = false;
                    switch (getValue.ToString())
                    {
                        case "PowerControl.PeakShift":
                            string peakShift = string.Empty;
                            isSuccess = fusionPowerInstance.GetPeakShift(ref peakShift);
                            if(isSuccess)
                            {
                                apiResponse.caslResult = peakShift;
                            }
                            break;
                        case "PowerControl.IntelligentChargeScheduler":
                            string fastCharge = string.Empty;
                            isSuccess = fusionPowerInstance.GetIntelligentChargeScheduler(ref fastCharge);
                            // Success stores lowercase "true" under the ICS support key and
                            // failure stores "false", so the saved flag always follows the latest
                            // read.
                            if (isSuccess)
                            {
                                SetSettings(ICSConstants.ICSSupported, 
                                    bool.TrueString.ToLower());
                                apiResponse.caslResult = fastCharge;
                            }
                            else
                            {
                                SetSettings(ICSConstants.ICSSupported, 
                                    bool.FalseString.ToLower());
                            }
                            break;
                        case "PowerControl.DeviceMode":
                            string getDeviceMode = string.Empty;
                            isSuccess = fusionPowerInstance.GetDeviceMode(ref getDeviceMode);
                            if (isSuccess)
                            {
                                // The system control support flag follows the same pattern:
                                // lowercase "true" on success and "false" on failure, so the saved
                                // value always reflects this latest read.
                                SetSettings(PowerConstants.SystemControlSupported,
                                    bool.TrueString.ToLower());
                                apiResponse.caslResult = getDeviceMode;
                            }                            
                            else
                            {
                                SetSettings(
                                    PowerConstants.SystemControlSupported,
                                    bool.FalseString.ToLower());
                            }
                            break;
                        case "PowerControl.SystemControlFeatureByte":
                            string deviceState = string.Empty;
                            bool getsystemcontrolfeatureStatus = false;
                            // This case returns the support flag as lowercase text, for example
                            // "true". The device state filled alongside it is not returned.
                            isSuccess = fusionPowerInstance.GetHPPMSystemControlFeatureByteSupport(ref getsystemcontrolfeatureStatus, ref deviceState);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = getsystemcontrolfeatureStatus.ToString().ToLower();
                            }
                            break;

                        case "PowerControl.SystemBoardId":
                            string deviceBoardId = string.Empty;
                            bool systemBoardStatus = false;
                            // Only the board identifier text is returned. The status flag the call
                            // fills is discarded.
                            isSuccess = fusionPowerInstance.GetSystemBoardId(ref systemBoardStatus, ref deviceBoardId);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = deviceBoardId.ToString();
                            }
                            break;

                        case "PowerControl.BatterySwitchThreshold":
                            int getBatterySwitchThreshold = 0;
                            isSuccess = fusionPowerInstance.GetBatterySwitchThreshold(ref getBatterySwitchThreshold);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = getBatterySwitchThreshold.ToString();
                            }
                            break;
                        case "PowerControl.BatteryChargeInfo":
                            string chargeInfo = string.Empty;
                            isSuccess = fusionPowerInstance.GetBatteryChargeInfo(ref chargeInfo);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = chargeInfo;
                            }
                            break;
                        case "PowerControl.BatteryInfo":
                            string batteryInfo = string.Empty;
                            // Battery number 0 is passed, so this case and the execute branch
                            // always query the same fixed battery.
                            int batteryNumber = 0;
                            isSuccess = fusionPowerInstance.GetBatteryInfo(batteryNumber, ref batteryInfo);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = batteryInfo;
                            }
                            break;
                        case "PowerControl.BatteryChemistry":
                            string batteryChemistry = string.Empty;
                            int batteryNumberForChemistry = 0;
                            // This case goes through GetChemistry in this class, which sends a raw
                            // BIOS WMI command instead of calling PowerControl.
                            isSuccess = GetChemistry(batteryNumberForChemistry, ref batteryChemistry);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = batteryChemistry;
                            }
                            break;
                        case "PowerControl.FastCharge":
                            {
                                bool isfastCharge = false;
                                isSuccess = fusionPowerInstance.GetFastCharge(ref isfastCharge);
                                if (isSuccess)
                                {
                                    // bool.ToString yields capitalised "True" or "False", unlike
                                    // the lowercase strings stored through SetSettings. Callers
                                    // comparing the text must allow for that.
                                    apiResponse.caslResult = isfastCharge.ToString();
                                }
                                break;
                            }
                        case "PowerControl.PasswordEnabled":
                            bool isBiosPasswordSet = false;
                            isSuccess = fusionPowerInstance.GetPasswordEnabled(ref isBiosPasswordSet);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = isBiosPasswordSet.ToString();
                            }
                            break;
                        case "PowerControl.BatteryChargeControl":
                            string batteryChargeControl = string.Empty;
                            isSuccess = fusionPowerInstance.GetBatteryChargeControl(ref batteryChargeControl);
                            // The BHM support flag is set to the call's outcome, so a failed read
                            // turns it off even if an earlier read had turned it on.
                            IsBHMSupported = isSuccess;
                            if (isSuccess)
                            {
                                apiResponse.caslResult = batteryChargeControl.ToString();
                            }
                            break;
                        case "PowerControl.HPPMIHSSupport":
                            bool ihsSupported = false;
                            isSuccess = fusionPowerInstance.GetHPPMIHSSupport(ref ihsSupported);
                            if (isSuccess)
                            {
                                // The real support value is stored in lowercase, while the
                                // returned text keeps the capitalised bool.ToString form.
                                SetSettings(ICSConstants.IHSSupported, ihsSupported.ToString().ToLower());
                                apiResponse.caslResult = ihsSupported.ToString();
                            }
                            else
                            {
                                SetSettings(ICSConstants.IHSSupported, bool.FalseString.ToLower());
                            }
                            break;
                        case "PowerControl.IntelligentHibernateTimes":
                            string getIHSCsv = string.Empty;
                            isSuccess = fusionPowerInstance.GetIntelligentHibernateTimes(ref getIHSCsv);
                            if (isSuccess)
                            {
                                apiResponse.caslResult = getIHSCsv;
                            }
                            break;
                    }
                }
                #endregion

                #region FusionLib Calls - set casl
                // Each setter that succeeds is followed by a read of the same value, so the result
                // shows what the device reports after the write. A failed set or a failed
                // read-back returns an empty result.
                if (getAction.ToString().Contains("setCasl"))
                {
                    request.TryGetValue("value", out object setValue);
                    request.TryGetValue("setvalue", out object caslSetValue);

                    switch (setValue.ToString())
                    {
                        case "PowerControl.PeakShift":
                            if (fusionPowerInstance.SetPeakShift(caslSetValue.ToString()))
                            {
                                string getPeakShift = string.Empty;
                                if (fusionPowerInstance.GetPeakShift(ref getPeakShift))
                                {
                                    apiResponse.caslResult = getPeakShift;
                                }
                            }
                            break;
                        case "PowerControl.IntelligentChargeScheduler":
                            if (fusionPowerInstance.SetIntelligentChargeScheduler(caslSetValue.ToString()))
                            {
                                string getIntelligentScheduler = string.Empty;
                                if (fusionPowerInstance.GetIntelligentChargeScheduler(ref getIntelligentScheduler))
                                {
                                    apiResponse.caslResult = getIntelligentScheduler;
                                }
                            }
                            break;
                        case "PowerControl.DeviceMode":
                            // int.Parse throws FormatException on non-numeric text. Nothing in
                            // this method catches it, so the exception leaves SendMessageFusion.
                            if (fusionPowerInstance.SetDeviceMode(int.Parse(caslSetValue.ToString())))
                            {
                                string getDeviceMode = string.Empty;
                                if (fusionPowerInstance.GetDeviceMode(ref getDeviceMode))
                                {
                                    apiResponse.caslResult = getDeviceMode;
                                }
                            }
                            break;
                        case "PowerControl.BatterySwitchThreshold":
                            // Convert.ToInt32 on a string likewise throws FormatException for
                            // non-numeric text, and it also throws OverflowException for values
                            // outside the Int32 range.
                            if (fusionPowerInstance.SetBatterySwitchThreshold(Convert.ToInt32(caslSetValue.ToString())))
                            {
                                int getScheduleChargeThreshold = 0;
                                if (fusionPowerInstance.GetBatterySwitchThreshold(ref getScheduleChargeThreshold))
                                {
                                    apiResponse.caslResult = getScheduleChargeThreshold.ToString();
                                }
                            }
                            break;
                        case "PowerControl.BatteryChargeControl":
                            if (fusionPowerInstance.
                                SetBatteryChargeControl(Convert.ToString(caslSetValue.ToString())))
                            {
                                string chargeControlValue = string.Empty;
                                if (fusionPowerInstance.GetBatteryChargeControl(ref chargeControlValue))
                                {
                                    apiResponse.caslResult = chargeControlValue.ToString();
                                }
                            }
                            break;
                        case "PowerControl.FastCharge":
                            {
                                // Convert.ToBoolean receives the object itself. A string value
                                // must read "True" or "False" in any letter case, or the call
                                // throws FormatException.
                                if (fusionPowerInstance.SetFastCharge(Convert.ToBoolean(caslSetValue)))
                                {
                                    bool isfastCharge = false;
                                    if (fusionPowerInstance.GetFastCharge(ref isfastCharge))
                                    {
                                        apiResponse.caslResult = isfastCharge.ToString();
                                    }
                                }
                                break;
                            }
                        case "PowerControl.IntelligentHibernateTimes":
                            if (fusionPowerInstance.SetIntelligentHibernateTimes(caslSetValue.ToString()))
                            {
                                string getIHSCsv = string.Empty;
                                if (fusionPowerInstance.GetIntelligentHibernateTimes(ref getIHSCsv))
                                {
                                    apiResponse.caslResult = getIHSCsv;
                                }
                            }
                            break;
                    }

                }
                #endregion

                #region FusionLib Calls - execute casl
                // The execute branch compares the command with exact equality, unlike the action
                // matching, which uses Contains.
                if (getAction.ToString().Contains("executeCasl"))
                {
                    request.TryGetValue("value", out object getValue);
                    if (getValue.ToString() == "Battery.Info") // Battery info
                    {
                        string batteryInfo = string.Empty;
                        int batteryNumber = 0;
                        bool isSuccess = fusionPowerInstance.GetBatteryInfo(batteryNumber, ref batteryInfo);
                        if (isSuccess)
                        {
                            apiResponse.caslResult = batteryInfo;
                        }
                    }
                }
                #endregion
            }
            return apiResponse;
        }

        /// <summary>
        /// Settings key values.
        /// </summary>
        /// <param name="key">Key for setting.</param>
        /// <param name="value">Setting value.</param>
        public virtual void SetSettings(string key, string value)
        {
            // A null key is ignored. Values go into the app's local settings container, where a
            // later write to the same key replaces the earlier one.
            if (key != null)
            {
                ApplicationData.Current.LocalSettings.Values[key] = value;
            }
        }

        /// <summary>
        /// To set BatteryChargeControlOverride command.
        /// </summary>
        /// <param name="ulBatteryChargeControlOverride">ulBatteryChargeControlOverride command param.</param>
        /// <returns>true if successful.</returns>
        public bool SetBatteryChargeControlOverride(ulong ulBatteryChargeControlOverride)
        {
            // Packs the value into a four-byte buffer with ConvertWordToBytes and sends it as a
            // raw BIOS WMI command. Only a returnCode of 0 counts as success, and any exception
            // returns false.
            bool boSTatus = false;
            try
            {
                // These arguments are passed to ExecuteBiosWmiCommandAsync as they are. nr is both
                // the buffer length and the data size sent. The last argument matches the size
                // each reader expects back: 0x80 (128 bytes) in GetChemistry, 4 in
                // GetBatteryChargeControlOverride, and 0 here, where no data is read.
                uint go = 2;
                int sc = 43;
                int nr = 4;
                byte[] baData = new byte[nr];

                Hp.Bridge.Client.SDKs.CaslSDK.Helper.CaslSdkHelper.ConvertWordToBytes(ulBatteryChargeControlOverride, baData);

                var responseTask = Task.Run(async () =>
                {
                    return await WMIHelper.ExecuteBiosWmiCommandAsync((int)go, sc, nr, baData, 0);
                });
                responseTask.Wait();

                // The result is read through a JSON indexer. Only a returnCode of 0 sets the
                // status; any other value leaves it false.
                if (responseTask.Result["returnCode"].ToObject<int>() == 0)
                {
                    boSTatus = true;
                }

            }
            catch (Exception)
            {
            }
            return boSTatus;
        }

        /// <summary>
        /// To get Chemistry
        /// </summary>
        /// <param name="nBatteryNumber"></param>
        /// <param name="szChemistry"></param>
        /// <returns>returns true if success</returns>
        internal bool GetChemistry(int nBatteryNumber, ref string szChemistry)
        {
            bool boSTatus = false;
            // Runs only when direct access is on. Otherwise it returns false and leaves
            // szChemistry as the caller passed it.
            if (CommonViewModel.IsFusionAccess)
            {
                try
                {
                    uint go = 1;
                    uint ci = 7;
                    uint cn = 1;
                    byte[] baData = new byte[cn];
                    // Only the low byte of the battery number is sent. For example, 0 becomes 0x00
                    // and 257 becomes 0x01.
                    baData[0] = (byte)(0xff & nBatteryNumber);
                    uint nr = 0x80;

                    var responseTask = Task.Run(async () =>
                    {
                        return await WMIHelper.ExecuteBiosWmiCommandAsync((int)go, (int)ci, (int)cn, baData, (int)nr);
                    });
                    responseTask.Wait();

                    if (responseTask.Result["returnCode"].ToObject<int>() == 0)
                    {
                        // The chemistry text is the 4 ASCII bytes starting at offset 86 of the
                        // returned data. A returned array shorter than 90 bytes makes GetString
                        // throw, which is caught and gives false.
                        byte[] data = new byte[128];
                        data = responseTask.Result["returnData"].ToObject<byte[]>();

                        szChemistry = Encoding.ASCII.GetString(data, 86, 4);

                        boSTatus = true;
                    }
                }
                catch (Exception)
                {

                }
            }
            return boSTatus;
        }

        /// <summary>
        /// To get BatteryChargeControlOverride.
        /// </summary>
        /// <param name="ulBatteryChargeControlOverride">ulBatteryChargeControlOverride command param.</param>
        /// <returns>true if successful.</returns>
        internal bool GetBatteryChargeControlOverride(ref ulong ulBatteryChargeControlOverride)
        {
            // Sends the command with no input data and asks for 4 bytes back, which
            // ConvertByteToWord turns into the output value. The helper's own result is the return
            // value. If the command fails, the ref value is left as the caller passed it.
            bool boSTatus = false;
            try
            {
                uint go = 1;
                int sc = 43;
                int nr = 0;
                byte[] baData = null;

                var responseTask = Task.Run(async () =>
                {
                    return await WMIHelper.ExecuteBiosWmiCommandAsync((int)go, sc, nr, baData, 4);
                });
                responseTask.Wait();

                if (responseTask.Result["returnCode"].ToObject<int>() == 0)
                {
                    boSTatus = CaslSdkHelper.ConvertByteToWord(
                        responseTask.Result["returnData"].ToObject<byte[]>(),
                        ref ulBatteryChargeControlOverride);
                }
            }
            catch (Exception)
            {
            }
            return boSTatus;
        }

        #endregion

        /// <summary>
        /// Value type carrying the outcome of one request. caslResult is the text the Service
        /// methods hand back, isMik marks a managed-mode answer from the app service, and error is
        /// set only when the direct route finds the capability missing. Being a struct, it is
        /// copied on each return.
        /// </summary>
        private struct ApiResponse
        {
            public string caslResult;
            public bool isMik;
            public bool error;
        }
    }
}
