/*
 * STAND-IN for SEAPOCOMAPI, the API of the native SoundResearch engine, which cannot run here.
 * It opens handles on the supported devices plugged into RenderDevice.Plugged and keeps the
 * settings of each device, so a handle reopened on a device finds what was set before. A call
 * on a zero or unknown handle, or on a device that has been unplugged, records an error code for
 * that handle and throws. isUSB is taken and not checked.
 */
using System;
using System.Collections.Generic;
using Flow.Core.Client;

namespace Flow.Enhancements.SoundResearch
{
    public static class SEAPOCOMAPI
    {
        public const string SECOMN32_dll = "SECOMN32.dll";

        private const int ErrorInvalidHandle = 6;
        private const int ErrorDeviceNotConnected = 1167;

        private class DeviceSettings
        {
            public string ApoType = string.Empty;
            public string IoConfig = string.Empty;
            public string Profile = string.Empty;
            public string ContentType = "AnyContent";
            public Dictionary<int, float> Parameters = new Dictionary<int, float> { { 0, 1 } };
        }

        private static readonly Dictionary<string, DeviceSettings> _settingsById = new Dictionary<string, DeviceSettings>();
        private static readonly Dictionary<IntPtr, string> _deviceIdByHandle = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<IntPtr, int> _lastErrorByHandle = new Dictionary<IntPtr, int>();
        private static int _lastHandle;

        /// <summary>
        /// Opens index 0 on the plugged speakers and 1 on the plugged headphones.
        /// </summary>
        public static IntPtr Initialize(int index, bool isUSB)
        {
            return Open(device => device.Kind == KindOf(index));
        }

        /// <summary>
        /// With useId, opens the device whose id ends with id after its last '.'; with isUSB, the
        /// USB device whose id is index; else the plugged device of the index's kind.
        /// </summary>
        public static IntPtr InitializeEx(string index, string id, bool useId, bool isUSB)
        {
            if (useId)
            {
                return Open(device => device.Id.Substring(device.Id.LastIndexOf('.') + 1) == id);
            }
            if (isUSB)
            {
                return Open(device => device.Kind == RenderDeviceKind.Usb && device.Id == index);
            }
            return Open(device => device.Kind == KindOf(int.Parse(index)));
        }

        public static void SetAPOType(IntPtr handle, string apoType, bool isUSB)
        {
            SettingsOf(handle).ApoType = apoType;
        }

        public static void SetIOConfig(IntPtr handle, string ioConfig, bool isUSB)
        {
            SettingsOf(handle).IoConfig = ioConfig;
        }

        public static void GetIOConfig(IntPtr handle, ref string ioConfig, bool isUSB)
        {
            ioConfig = SettingsOf(handle).IoConfig;
        }

        public static void SetUserProfile(IntPtr handle, string profile, bool isUSB)
        {
            SettingsOf(handle).Profile = profile;
        }

        public static void SetContentType(IntPtr handle, string contentType, bool isUSB)
        {
            SettingsOf(handle).ContentType = contentType;
        }

        public static void GetContentType(IntPtr handle, ref string contentType, bool isUSB)
        {
            contentType = SettingsOf(handle).ContentType;
        }

        public static void SetUserParameter(IntPtr handle, int paramId, float value, bool isUSB)
        {
            SettingsOf(handle).Parameters[paramId] = value;
        }

        /// <summary>
        /// A parameter that was never set reads 0.
        /// </summary>
        public static float GetUserParameter(IntPtr handle, int paramId, bool isUSB)
        {
            float value;
            return SettingsOf(handle).Parameters.TryGetValue(paramId, out value) ? value : 0;
        }

        /// <summary>
        /// The error code of the last failed call on the handle, or 0.
        /// </summary>
        public static int GetLastError(IntPtr handle, bool isUSB)
        {
            int error;
            return _lastErrorByHandle.TryGetValue(handle, out error) ? error : 0;
        }

        private static RenderDeviceKind KindOf(int index)
        {
            return (index == 0) ? RenderDeviceKind.Speakers : RenderDeviceKind.Headphones;
        }

        /// <summary>
        /// Returns a new handle on the first supported plugged device that matches, or
        /// IntPtr.Zero when none does.
        /// </summary>
        private static IntPtr Open(Predicate<RenderDevice> matches)
        {
            RenderDevice device = RenderDevice.Plugged.Find(plugged => plugged.IsSupported && matches(plugged));
            if (device == null)
            {
                return IntPtr.Zero;
            }
            if (!_settingsById.ContainsKey(device.Id))
            {
                _settingsById.Add(device.Id, new DeviceSettings());
            }
            IntPtr handle = new IntPtr(++_lastHandle);
            _deviceIdByHandle.Add(handle, device.Id);
            return handle;
        }

        private static DeviceSettings SettingsOf(IntPtr handle)
        {
            string deviceId;
            if (!_deviceIdByHandle.TryGetValue(handle, out deviceId))
            {
                _lastErrorByHandle[handle] = ErrorInvalidHandle;
                throw new InvalidOperationException("Invalid engine handle " + handle);
            }
            if (!RenderDevice.Plugged.Exists(device => device.Id == deviceId))
            {
                _lastErrorByHandle[handle] = ErrorDeviceNotConnected;
                throw new InvalidOperationException("Device " + deviceId + " is not connected");
            }
            return _settingsById[deviceId];
        }
    }
}
