// Stand-in for the firmware SDK's WMI and Power Manager helpers (Hp.Bridge.Client.SDKs.WMISDK, .PowerManagerSDK): the
// BIOS setting "Battery Health Manager", BIOS commands 7 (battery data) and 43 (charge control override), and the
// OLED protection, all on the simulated laptop.
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Stubs;

namespace Hp.Bridge.Client.SDKs.WMISDK
{
    /// <summary>
    /// WMI queries of the instrumented BIOS.
    /// </summary>
    public static class WMIHelper
    {
        private const string BatteryHealthManager = "Name=\"Battery Health Manager\"";

        public static Task<T> GetWmiPropertyValueAsync<T>(string property, string wmiClass, string filter, string wmiNamespace)
        {
            CheckBatteryHealthManager(filter);
            if (property != "CurrentValue")
            {
                throw new InvalidOperationException("Not found: " + property);
            }

            return Task.FromResult((T)(object)SimulatedLaptop.Current.BatteryChargeControl);
        }

        public static Task<T> GetWmiPropertyMultiValuesAsync<T>(string property, string wmiClass, string filter, string wmiNamespace)
        {
            CheckBatteryHealthManager(filter);
            if (property != "PossibleValues")
            {
                throw new InvalidOperationException("Not found: " + property);
            }

            return Task.FromResult(JToken.FromObject(new[] { SimulatedLaptop.Current.ChargeControlValues }).ToObject<T>());
        }

        /// <summary>
        /// Sets a BIOS setting; 0 on success.
        /// </summary>
        public static Task<int> SetBiosSettingAsync(string name, string value, string password)
        {
            SimulatedLaptop laptop = SimulatedLaptop.Current;
            if (name != "Battery Health Manager" || !laptop.ChargeControlValues.Contains(value))
            {
                return Task.FromResult(1);
            }

            laptop.BatteryChargeControl = value;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs a BIOS command (1 read, 2 write) of a command type; returnCode 0 on success.
        /// </summary>
        public static Task<JObject> ExecuteBiosWmiCommandAsync(int command, int commandType, int inputSize, byte[] inputData, int outputSize)
        {
            SimulatedLaptop laptop = SimulatedLaptop.Current;
            var result = new JObject { ["returnCode"] = 0 };
            if (command == 1 && commandType == 7)
            {
                byte[] data = new byte[outputSize];
                Encoding.ASCII.GetBytes(laptop.Chemistry, 0, 4, data, 86);
                result["returnData"] = data;
            }
            else if (command == 1 && commandType == 43)
            {
                byte[] data = new byte[outputSize];
                Hp.Bridge.Client.SDKs.CaslSDK.Helper.CaslSdkHelper.ConvertWordToBytes(laptop.BatteryChargeControlOverride, data);
                result["returnData"] = data;
            }
            else if (command == 2 && commandType == 43)
            {
                ulong word = 0;
                Hp.Bridge.Client.SDKs.CaslSDK.Helper.CaslSdkHelper.ConvertByteToWord(inputData.Take(inputSize).ToArray(), ref word);
                laptop.BatteryChargeControlOverride = word;
            }
            else
            {
                result["returnCode"] = 4;
            }

            return Task.FromResult(result);
        }

        private static void CheckBatteryHealthManager(string filter)
        {
            if (filter != BatteryHealthManager)
            {
                throw new InvalidOperationException("Not found: " + filter);
            }
        }
    }
}

namespace Hp.Bridge.Client.SDKs.PowerManagerSDK
{
    /// <summary>
    /// OLED protection of the laptop's screen.
    /// </summary>
    public static class PowerManagerHelper
    {
        public static Task<string> GetIfSystemSupportsOled()
        {
            return Task.FromResult(SimulatedLaptop.Current.OledSupported.ToString());
        }

        public static Task<string> EnableEd()
        {
            return Task.FromResult(SetOled(true));
        }

        public static Task<string> DisableEd()
        {
            return Task.FromResult(SetOled(false));
        }

        /// <summary>
        /// "1" while the protection is on.
        /// </summary>
        public static Task<string> GetOledFromRegistry()
        {
            return Task.FromResult(SimulatedLaptop.Current.OledOn ? "1" : "0");
        }

        private static string SetOled(bool on)
        {
            SimulatedLaptop laptop = SimulatedLaptop.Current;
            if (laptop.OledSupported)
            {
                laptop.OledOn = on;
            }

            return laptop.OledSupported.ToString();
        }
    }
}
