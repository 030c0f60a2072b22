using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using Windows.ApplicationModel;
using Windows.ApplicationModel.AppService;
using Windows.Foundation;
using Windows.Foundation.Collections;
using System.Management;
using System.Text.RegularExpressions;

namespace IXVEVO.PowerManagerBridge
{
    /// <summary>
    /// MainWindow class, This is the heart of the app service. It listens for commands from the UWP side and execute the function on the desktop side
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly SynchronizationContext uiSync;

        private AppServiceConnection connection = null;

        public MainWindow()
        {
            InitializeComponent();

            // This is captured before the connection opens, so that UpdateRequest always has the
            // UI context available.
            uiSync = SynchronizationContext.Current;

            // Comment this for debug
            AppServiceConnectionProc();     // Service call connection to UWP app

            // The window is never shown to the user. It exists only to host the message loop and
            // the log text block.
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            this.Visibility = Visibility.Hidden;
            Activate();
        }

        private void StartAppServiceConnection()
        {
            Thread appServiceThread = new Thread(new ThreadStart(AppServiceConnectionProc));
            appServiceThread.Start();
        }

        /// <summary>
        /// Connection between UWP and desktop app gets established at this point.
        /// We add the event handler for service request and service close events over here.
        /// </summary> 
        async public void AppServiceConnectionProc()
        {
            try
            {
                this.connection = new AppServiceConnection();
                this.connection.AppServiceName = "PowerManagerService";
                this.connection.PackageFamilyName = Package.Current.Id.FamilyName;
                this.connection.RequestReceived += this.Connection_RequestReceived;
                this.connection.ServiceClosed += this.Connection_ServiceClosed;

                UpdateRequest("AppServiceConnection OpenAsync");

                var status = await this.connection.OpenAsync();

                switch (status)
                {
                    case AppServiceConnectionStatus.Success:
                        UpdateRequest("Connection established - waiting for requests");
                        break;

                    case AppServiceConnectionStatus.AppNotInstalled:
                        this.UpdateRequest("The app AppServicesProvider is not installed.");
                        return;

                    case AppServiceConnectionStatus.AppUnavailable:
                        this.UpdateRequest("The app AppServicesProvider is not available.");
                        return;

                    case AppServiceConnectionStatus.AppServiceUnavailable:
                        UpdateRequest("The app AppServicesProvider is installed but it does not provide the app service " 
                            + this.connection.AppServiceName + ".");
                        return;

                    case AppServiceConnectionStatus.Unknown:
                        UpdateRequest("An unkown error occurred while we were trying to " +
                            "open an AppServiceConnection.");
                        return;
                }
            }
            catch (Exception ex)
            {
                // Package.Current throws when the process has no package identity, which is why
                // this message refers to how the helper must be started.
                UpdateRequest("This sample Desktop Bridge app must be started from an UWP app.  Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// When service is closed 
        /// </summary>
        private void Connection_ServiceClosed(AppServiceConnection sender, AppServiceClosedEventArgs args)
        {
            // The helper has no purpose without the store app, so it exits as soon as the app
            // service connection closes.
            Environment.Exit(0); //Close this instance of app when connection ends..
        }

        /// <summary>
        /// Updates a request for logging in UI.
        /// </summary>
        private void UpdateRequest(string request)
        {
            // App service events arrive off the UI thread, so text updates are posted to the
            // context captured in the constructor.
            this.uiSync.Post((o) => { this.Request.Text += "\n" + request; }, null);
        }

        /// <summary>
        /// When a service request comes, we determine which casl method to call. 
        /// Once the casl method is at this call, we typically execute a casl function.
        /// </summary>
        private void Connection_RequestReceived(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            var message = args.Request.Message;
            var request = message.TryGetValue("request", out object requestValue) ? requestValue as string : null;

            if (request != null)
            {
                this.UpdateRequest("Request: " + request.ToLower());

                // Commands are matched without regard to case. An unknown command or a missing
                // "request" key still gets a reply with "mik" = "false".
                if (request.ToLower() == "getwmi")     // Get a WMI value           
                    GetWmi(args);

                else if (request.ToLower() == "getcasl")   // Get a CASL value              
                    GetCasl(args);

                else if (request.ToLower() == "setcasl") // Set a CASL value             
                    SetCasl(args);

                else if (request.ToLower() == "executecasl") // Execute a CASL function             
                    ExecuteCasl(args);

                else if (request.ToLower() == "validatepowermanager") // Confirm if power manager is available
                    ValidatePowerManager(args);                   

                else    // Choose another option
                {
                    this.UpdateRequest("Request not found : " + request.ToLower());

                    var returnMessage = new ValueSet();
                    returnMessage.Add("response", "Request not found");
                    returnMessage.Add("mik", "false");

                    // The response is fired without awaiting it. The empty Completed handler only
                    // keeps the operation observed.
                    IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
                    task.Completed += delegate { };
                }
            }
            else
            {
                UpdateRequest("No Request received : ");

                var returnMessage = new ValueSet();
                returnMessage.Add("response", "No Request received");
                returnMessage.Add("mik", "false");

                IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
                task.Completed += delegate { };

            }
        }

        /// <summary>
        /// This is to validate WPF/Power Manager, as the UWP knows if the win32 app is installed.
        /// We need the win32 app to inform us on the validity. The UWP puts up a message if not valid.        
        /// </summary>        
        private void ValidatePowerManager(AppServiceRequestReceivedEventArgs args)
        {
            string returnString = string.Empty;
            int ErrorCode = 0;
            bool isPeakValid = false;
            bool isBatteryValid=false;

            var returnMessage = new ValueSet();
            try
            {
                dynamic dynObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CA490AE1-8C69-45D5-9533-D4692726F2FB"))); // CLSID_CaslCommand
                object getValue;
                dynObj.Get("Casl.Version", out getValue);
                // If Casl.Version returns null, every later check is skipped and the reply is
                // error 0 with both feature flags false.
                if (getValue != null)
                {
                    UpdateRequest("Casl.Version :: " + getValue.ToString());
                    returnMessage.Add("version", getValue.ToString());

                    dynObj.Get("Feature.PowerControl2.Supported", out getValue);
                    UpdateRequest("Feature.PowerControl2.Supported :: " + getValue.ToString());

                    // Each nested check below runs only when the previous one passed. Error codes:
                    // 0 means usable, 1 means the component could not be created or read, 4 means
                    // PowerControl2 is unsupported, 5 means the F10 setting is off, and 6 means
                    // the F10 setting is on but the settings are centrally managed.
                    if (Convert.ToBoolean(getValue.ToString()))
                    {
                        dynObj.Get("F10Setting.PowerControl.Enabled", out getValue);
                        UpdateRequest("F10Setting.PowerControl.Enabled :: " + getValue.ToString());
                        if (Convert.ToBoolean(getValue.ToString()))  // If F10 is disabled, return with code 5
                        {
                            if (GetMIKDetails()) // Check if MIK exists in the machine
                                ErrorCode = 6;
                        }
                        else
                        {
                            ErrorCode = 5;
                        }

                        // The feature probes run even when ErrorCode is 5 or 6, so the caller
                        // still receives both feature flags.
                        try
                        {
                            dynObj.Get("PowerControl.PeakShift", out getValue);
                            UpdateRequest("PowerControl.PeakShift :: " + getValue.ToString());

                            // receive NOT_SUPPORT or INVALID_CONFIGURATION
                            if (!getValue.ToString().Contains("0x80000004") && !getValue.ToString().Contains("0x80001005"))
                                isPeakValid = true;
                            else  // NOT_SUPPORT error
                                isPeakValid = false;
                        }
                        catch(Exception ex)
                        {
                            isPeakValid = false;
                            UpdateRequest("PowerControl.PeakShift :: failed" + ex.Message);
                        }

                        try
                        {
                            dynObj.Get("PowerControl.BatteryChargeInfo", out getValue);
                            UpdateRequest("PowerControl.BatteryChargeInfo :: " + getValue.ToString());
                            // Only the first of the two peak-shift codes is checked for charge
                            // info.
                            if (!getValue.ToString().Contains("0x80000004"))
                                isBatteryValid = true;
                            else
                                isBatteryValid = false;
                        }
                        catch (Exception ex) 
                        {
                            isBatteryValid = false;
                            UpdateRequest("PowerControl.BatteryChargeInfo :: failed" + ex.Message);
                        }

                    }
                    else  // PowerControl2 is not supported
                        ErrorCode = 4;
                }
                
            }
            catch (Exception ex)
            {
                ErrorCode = 1;
                returnString = ex.Message;
            }

            UpdateRequest(returnString);

            returnMessage.Add("error", ErrorCode.ToString());
            returnMessage.Add("peakshift", isPeakValid.ToString());
            returnMessage.Add("chargeinfo", isBatteryValid.ToString());

            IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
            task.Completed += delegate { };
        }
        /// <summary>
        /// Convert bytes to a hex string
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public string ToHexString(byte[] hex)
        {
            // A null input gives null, an empty array gives an empty string, and the output is
            // lowercase, for example {0x0A, 0xFF} gives "0aff".
            if (hex == null)
                return null;

            if (hex.Length == 0)
                return string.Empty;

            StringBuilder s = new StringBuilder();
            foreach (byte b in hex)
            {
                s.Append(b.ToString("x2"));
            }

            return s.ToString();
        }
        /// <summary>
        /// Parse hex string to bytes
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetStringToBytes(string value)
        {
            // The input must be an even number of hex digits. Anything else makes Parse throw.
            var result = SoapHexBinary.Parse(value);
            return result.Value;
        }
        /// <summary>
        /// Convert bytes to a hex string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetBytesToString(Byte[] value)
        {
            SoapHexBinary hexBinary = new SoapHexBinary(value);
            return hexBinary.ToString();
        }

        /// <summary>
        /// Get a casl value
        /// </summary>
        private void GetCasl(AppServiceRequestReceivedEventArgs args)
        {
            var queryString = args.Request.Message.TryGetValue("value", out object value) ? value as string : null;
            UpdateRequest("Casl command: " + queryString);

            string returnString = string.Empty;

            try
            {
                dynamic dynObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CA490AE1-8C69-45D5-9533-D4692726F2FB"))); // CLSID_CaslCommand

                object getValue;
                dynObj.Get(queryString, out getValue);
                if (getValue != null)
                {
                    // Diags.ThermalControl comes back as a byte array holding UTF-8 text. Every
                    // other key is returned through ToString.
                    if (queryString == "Diags.ThermalControl")
                    {
                        returnString = Encoding.UTF8.GetString((byte[])getValue);
                    }
                    else {
                        returnString = getValue.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                returnString = ex.Message;
            }

            UpdateRequest(returnString);

            var returnMessage = new ValueSet();
            returnMessage.Add("response", returnString);
            // The managed flag is queried after the read, so every GetCasl reply costs one extra
            // WMI query.
            if (GetMIKDetails())
            {
                returnMessage.Add("mik", "true");
            }
            else
            {
                returnMessage.Add("mik", "false");
            }

            IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
            task.Completed += delegate { };
        }

        /// <summary>
        /// Set a casl value
        /// </summary>
        private void SetCasl(AppServiceRequestReceivedEventArgs args)
        {
            string returnString = string.Empty;
            var returnMessage = new ValueSet();
            var queryString = args.Request.Message.TryGetValue("value", out object value) ? value as string : null;
            var setQueryString = args.Request.Message.TryGetValue("setvalue", out object setValue) ? setValue as string : null;
            if (setQueryString == null)
            {
                // A missing "setvalue" skips both the write and the read-back. The response then
                // holds null and there is no "mik" key.
                returnString = null;
            }
            else
            {
                UpdateRequest("Set Casl command: " + queryString + " Value: " + setQueryString.ToString());
                // When the managed flag is set, writes are skipped for every key except
                // Diags.ThermalControl, which is still written. The caller gets "mik" = "true" and
                // decides what to do next.
                if (GetMIKDetails() && queryString != "Diags.ThermalControl")// Check if the mik is present on the laptop
                {
                    returnMessage.Add("mik", "true"); //if mik is present then raise the flag                
                }
                else // When there is no mik present then execute on uwp side
                {
                    returnMessage.Add("mik", "false");
                    try
                    {
                        dynamic dynObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CA490AE1-8C69-45D5-9533-D4692726F2FB"))); // CLSID_CaslCommand

                        // The component needs a different argument type for some keys.
                        // BatterySwitchThreshold takes a UInt32, so "80" becomes 80u, and text
                        // that is not a number throws, which lands in the catch. ThermalControl
                        // takes UTF-8 bytes. Every other key takes the raw string.
                        if (queryString == "PowerControl.BatterySwitchThreshold")
                        {
                            dynObj.Set(queryString, (UInt32)Convert.ToUInt32(setQueryString));
                        }else if (queryString == "Diags.ThermalControl")
                        {
                            dynObj.Set(queryString, Encoding.UTF8.GetBytes(setQueryString));
                        }
                        else {
                            dynObj.Set(queryString, setQueryString); // Set value using casl
                        }
                        returnString = "Successful!";

                    }
                    catch (Exception ex)
                    {                        
                        returnString = ex.Message;
                    }
                    UpdateRequest(returnString);
                }
                // The key is always read back after a write attempt, even when the write was
                // skipped or failed, so the response carries the value the component now holds
                // rather than an echo of the requested value.
                try
                {
                    dynamic dynObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CA490AE1-8C69-45D5-9533-D4692726F2FB"))); // CLSID_CaslCommand
                    object getValue;
                    dynObj.Get(queryString, out getValue);
                    if (getValue != null)
                    {
                        if (queryString == "Diags.ThermalControl")
                        {
                            returnString = Encoding.UTF8.GetString((byte[])getValue);
                        }
                        else {
                            returnString = getValue.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    returnString = ex.Message;
                }
                UpdateRequest(returnString);
            }
            // "response" is always added here, after "mik" has possibly been added above, so each
            // ValueSet key is added only once.
            returnMessage.Add("response", returnString);
            IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
            task.Completed += delegate { };
        }

        /// <summary>
        /// Execute a casl function
        /// </summary>
        private void ExecuteCasl(AppServiceRequestReceivedEventArgs args)
        {
            var queryString = args.Request.Message.TryGetValue("value", out object value) ? value as string : null;
            UpdateRequest("Casl command: " + queryString);

            string returnString = string.Empty;

            int battValue = 0;
            
            try
            {
                dynamic dynObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CA490AE1-8C69-45D5-9533-D4692726F2FB"))); // CLSID_CaslCommand

                object getValue;
                // Every function is executed with a fixed byte argument of 0. Only the command
                // name comes from the request.
                dynObj.Execute(queryString, Convert.ToByte(battValue), out getValue);
                if (getValue != null)
                {
                    returnString = getValue.ToString();
                }
            }
            catch (Exception ex)
            {
                returnString = ex.Message;
            }

            UpdateRequest(returnString);

            var returnMessage = new ValueSet();
            returnMessage.Add("response", returnString);
            if (GetMIKDetails())
            {
                returnMessage.Add("mik", "true");
            }
            else
            {
                returnMessage.Add("mik", "false");
            }

            IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
            task.Completed += delegate { };
        }


        /// <summary>
        /// This method checks if there is any MIK (power) managed value
        /// </summary>
        /// 
        /// <returns>
        /// It returns boolean value determining if MIK exsits in the machine
        /// </returns>
        private bool GetMIKDetails()
        {
            bool isManaged = false;
            try
            {
                string managedMIK = "";
                
                // The loop stops at the first instance reporting IsManaged true. With no
                // instances, or on any WMI error such as a missing namespace, the result is false.
                // The searcher and its results are disposed however the scan ends.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\IXVEVO\InstrumentedServices\v1", "SELECT * FROM SW_PeakShift"))
                using (ManagementObjectCollection results = searcher.Get())
                foreach(ManagementObject MIKValue in results)
                {
                    // A null IsManaged makes ToString throw, which ends the scan with false.
                    managedMIK = MIKValue.GetPropertyValue("IsManaged").ToString();
                    UpdateRequest("MIK accessing started 4");
                    if (managedMIK != null && Convert.ToBoolean(managedMIK))
                    {
                        isManaged = Convert.ToBoolean(managedMIK);
                        UpdateRequest("Managed Mode :: " + managedMIK);
                        break;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                UpdateRequest("Error accessing MIK " + ex.ToString());
            }

            UpdateRequest(" isMIK :: " + isManaged.ToString());
            return isManaged;
        }


        /// <summary>
        /// Get a WMI service value
        /// </summary>        
        private void GetWmi(AppServiceRequestReceivedEventArgs args)
        {
            var queryString = args.Request.Message.TryGetValue("value", out object value) ? value as string : null;
            UpdateRequest("Value name: " + queryString);

            string returnString = string.Empty;

            try
            {
                // Only names shaped like an identifier (a letter or underscore, then letters,
                // digits or underscores) are placed into the WQL text, so a value such as "Name
                // FROM X" never reaches the query builder.
                if (queryString == null || !Regex.IsMatch(queryString, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    returnString = "Invalid value name";
                }
                else
                {
                    // The query runs against the default WMI namespace. For a name that is not a
                    // Win32_BIOS property, the error surfaces while enumerating, and the catch
                    // below returns its message as the response.
                    // The searcher and its results are disposed however the enumeration ends.
                    using (var searcher = new ManagementObjectSearcher("SELECT " + queryString + " FROM Win32_BIOS"))
                    using (ManagementObjectCollection results = searcher.Get())
                    foreach (ManagementObject wmi_HD in results)
                    {
                        foreach (PropertyData prop in wmi_HD.Properties)
                            if (queryString != null && prop.Name.ToLower() == queryString.ToLower())
                            {
                                // A property whose value is null throws here, and the caller then
                                // receives the exception message instead of a value.
                                returnString = prop.Value.ToString();
                                UpdateRequest(prop.Name + ":" + returnString);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                returnString = ex.Message;
            }

            UpdateRequest(returnString);

            var returnMessage = new ValueSet();
            returnMessage.Add("response", returnString);

            IAsyncOperation<AppServiceResponseStatus> task = args.Request.SendResponseAsync(returnMessage);
            task.Completed += delegate { };
        }
    } 
}
