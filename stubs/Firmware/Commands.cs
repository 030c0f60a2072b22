// Stand-in for the firmware SDK (Hp.Bridge.Client.SDKs.CaslSDK): its commands read and write the simulated laptop.
// Each returns whether the firmware answered, and hands its result back through ref.
using System;
using System.Linq;
using System.Xml;
using Stubs;

namespace Hp.Bridge.Client.SDKs.CaslSDK.Commands
{
    /// <summary>
    /// Power control commands.
    /// </summary>
    public class PowerControl
    {
        private static SimulatedLaptop Laptop => SimulatedLaptop.Current;

        public bool IsCustomCapabilityAvailable()
        {
            return Laptop.CustomCapabilityAvailable;
        }

        public bool GetPowerControl2Supported(ref bool supported)
        {
            supported = Laptop.PowerControl2Supported;
            return true;
        }

        public bool GetPowerControlEnabled(ref bool enabled)
        {
            enabled = Laptop.PowerControlEnabled;
            return true;
        }

        public bool GetPeakShift(ref string peakShift)
        {
            peakShift = SimulatedLaptop.WriteSchedule("GetPeakShiftTimesOutput", Laptop.PeakShift);
            return true;
        }

        public bool SetPeakShift(string peakShift)
        {
            return SetSchedule(peakShift, true, schedule => Laptop.PeakShift = schedule);
        }

        public bool GetBatteryChargeInfo(ref string chargeInfo)
        {
            chargeInfo = Laptop.BatteryChargeInfo;
            return true;
        }

        public bool GetIntelligentChargeScheduler(ref string scheduler)
        {
            scheduler = SimulatedLaptop.WriteSchedule("GetIntelligentChargeSchedulerOutput", Laptop.IntelligentChargeScheduler);
            return Laptop.IntelligentChargeSchedulerSupported;
        }

        public bool SetIntelligentChargeScheduler(string scheduler)
        {
            return SetSchedule(scheduler, Laptop.IntelligentChargeSchedulerSupported, schedule => Laptop.IntelligentChargeScheduler = schedule);
        }

        public bool GetIntelligentHibernateTimes(ref string hibernateTimes)
        {
            hibernateTimes = SimulatedLaptop.WriteSchedule("GetIntelligentHibernateTimesOutput", Laptop.IntelligentHibernateTimes);
            return Laptop.IntelligentHibernateSupported;
        }

        public bool SetIntelligentHibernateTimes(string hibernateTimes)
        {
            return SetSchedule(hibernateTimes, Laptop.IntelligentHibernateSupported, schedule => Laptop.IntelligentHibernateTimes = schedule);
        }

        public bool GetHPPMIHSSupport(ref bool supported)
        {
            supported = Laptop.IntelligentHibernateSupported;
            return true;
        }

        public bool GetDeviceMode(ref string deviceMode)
        {
            deviceMode = Laptop.DeviceMode;
            return deviceMode != null;
        }

        public bool SetDeviceMode(int deviceMode)
        {
            Laptop.DeviceMode = deviceMode.ToString();
            return true;
        }

        public bool GetHPPMSystemControlFeatureByteSupport(ref bool supported, ref string deviceState)
        {
            supported = Laptop.SystemControlFeatureSupported;
            deviceState = Laptop.DeviceMode;
            return true;
        }

        public bool GetSystemBoardId(ref bool status, ref string boardId)
        {
            boardId = Laptop.SystemBoardId;
            status = boardId != null;
            return status;
        }

        public bool GetBatterySwitchThreshold(ref int threshold)
        {
            threshold = Laptop.BatterySwitchThreshold;
            return true;
        }

        public bool SetBatterySwitchThreshold(int threshold)
        {
            if (threshold < Laptop.MinimumAcceptedThreshold || threshold > 99)
            {
                return false;
            }

            Laptop.BatterySwitchThreshold = threshold;
            return true;
        }

        public bool GetBatteryChargeControl(ref string chargeControl)
        {
            chargeControl = Laptop.BatteryChargeControl;
            return chargeControl != null;
        }

        public bool SetBatteryChargeControl(string chargeControl)
        {
            if (!Laptop.ChargeControlValues.Contains(chargeControl))
            {
                return false;
            }

            Laptop.BatteryChargeControl = chargeControl;
            return true;
        }

        public bool GetBatteryInfo(int batteryNumber, ref string batteryInfo)
        {
            batteryInfo = Laptop.WriteBatteryInfo();
            return batteryNumber == 0;
        }

        public bool GetFastCharge(ref bool fastCharge)
        {
            fastCharge = Laptop.FastCharge;
            return true;
        }

        public bool SetFastCharge(bool fastCharge)
        {
            Laptop.FastCharge = fastCharge;
            return true;
        }

        public bool GetPasswordEnabled(ref bool passwordEnabled)
        {
            passwordEnabled = Laptop.PasswordEnabled;
            return true;
        }

        private static bool SetSchedule(string xml, bool supported, Action<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>> store)
        {
            try
            {
                if (supported)
                {
                    store(SimulatedLaptop.ReadSchedule(xml));
                }

                return supported;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Platform identity commands.
    /// </summary>
    public class Platform
    {
        public bool GetManufacturer(ref string manufacturer)
        {
            manufacturer = SimulatedLaptop.Current.Manufacturer;
            return true;
        }

        public bool GetModelName(ref string modelName)
        {
            modelName = SimulatedLaptop.Current.ModelName;
            return true;
        }
    }

    /// <summary>
    /// Diagnostics commands.
    /// </summary>
    public class Diagnostics
    {
        /// <summary>
        /// Tests a battery; only battery 0 is in the laptop.
        /// </summary>
        public bool GetBatteryTest(int batteryNumber, ref HPBatteryResults results, ref HPBatteryProperties properties, ref HPBatteryVariables variables, bool quickTest)
        {
            SimulatedLaptop laptop = SimulatedLaptop.Current;
            if (batteryNumber != 0)
            {
                return false;
            }

            results = new HPBatteryResults { uiOverallTestResult = laptop.BatteryTestResult };
            properties = new HPBatteryProperties
            {
                DesignCapacity = laptop.DesignCapacity,
                DesignVoltage = laptop.DesignVoltage,
                FullChargeCapacity = laptop.FullChargeCapacity,
                Temperature = laptop.Temperature,
                SerialNumber = laptop.SerialNumber,
                CycleCount = laptop.CycleCount
            };
            variables = new HPBatteryVariables { DesignCycleCount = laptop.DesignCycleCount };
            return true;
        }
    }

    /// <summary>
    /// Outcome of a battery test.
    /// </summary>
    public class HPBatteryResults
    {
        public uint uiOverallTestResult;
    }

    /// <summary>
    /// Fixed properties of a battery: capacities in mAh, voltage in mV, temperature in °C.
    /// </summary>
    public class HPBatteryProperties
    {
        public int DesignCapacity;
        public int DesignVoltage;
        public int FullChargeCapacity;
        public int Temperature;
        public string SerialNumber;
        public int CycleCount;
    }

    /// <summary>
    /// Design limits of a battery.
    /// </summary>
    public class HPBatteryVariables
    {
        public int DesignCycleCount;
    }
}

namespace Hp.Bridge.Client.SDKs.CaslSDK.Helper
{
    /// <summary>
    /// Conversions between a word and its bytes, least significant first.
    /// </summary>
    public static class CaslSdkHelper
    {
        public static void ConvertWordToBytes(ulong word, byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)(word >> (8 * i));
            }
        }

        public static bool ConvertByteToWord(byte[] bytes, ref ulong word)
        {
            if (bytes == null || bytes.Length == 0 || bytes.Length > 8)
            {
                return false;
            }

            word = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                word |= (ulong)bytes[i] << (8 * i);
            }

            return true;
        }
    }
}
