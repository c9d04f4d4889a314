/*
 * Drives the native SEAPOCOMAPI sound engine behind the AudioEnhancement base class, keeping one
 * engine handle per output in a list: the constructor adds the speaker handle, then the headphone
 * handle, and USBInitialize appends one handle per USB device id after them. The constructor and
 * ChangeCurrentEndpoint open the handles and then call SetIoConfiguration. That method picks
 * _currentEndpoint, which selects the handle CurrentApoComHandle returns for most later get and
 * set calls. It then pushes content type and IO config to the handles and reads the on/off switch
 * back through ReadSeapoPresets. Mode changes go through the CurrentSrOpMode setter, which keeps
 * the enum and the engine's content string in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Flow.Core;
using Flow.Core.Client;
using SoundEdge.Common.UI;

namespace Flow.Enhancements.SoundResearch
{
    public class SoundResearchClient : AudioEnhancement
    {
        /// <summary>
        /// Engine handles by position: the constructor adds the speaker handle first and the
        /// headphone handle second, and USBInitialize appends USB handles after them.
        /// </summary>
        private List<IntPtr> _apoComHandleList = new List<IntPtr>();
        /// <summary>
        /// Maps a USB device id to its position in _apoComHandleList, so each device is opened once
        /// and its handle can be found again by SetIoConfiguration.
        /// </summary>
        private Dictionary<string, int> _apoUSBComHandle = new Dictionary<string, int>();
        /// <summary>
        /// Index into _apoComHandleList read by CurrentApoComHandle and IsUSBHeadSet: 0 for
        /// speakers or line-out, 1 for headphones, 2 or more for a USB device.
        /// </summary>
        private int _currentEndpoint;
        /// <summary>
        /// Content string sent to the engine for the current mode, one of the SoundResearchValues
        /// OpMode constants; it stays empty until CurrentSrOpMode is given Music, Voice, VoiceMovie
        /// or Movie.
        /// </summary>
        private string _currentEnhMode = string.Empty;
        /// <summary>
        /// IO config read back from the current handle in SetIoConfiguration and then copied to the
        /// other handles.
        /// </summary>
        private string _currentIoConfig = string.Empty;

        private bool _isEnhancementsEnabled;

        /// <summary>
        /// Set by the first instance constructed; later constructions skip all setup.
        /// </summary>
        private static SoundResearchClient _singleton;

        /// <summary>
        /// Starts as Off; while it is Off, SetIoConfiguration adopts the content type stored in the
        /// engine.
        /// </summary>
        private OpModes _currentSrOpMode = OpModes.Off;

        #region Properties
        public override bool IsEnhancementsEnabled
        {
            get
            {
                return _isEnhancementsEnabled;
            }
            set
            {
                // The local field and the base property are written together so the override
                // getter and the base class agree.
                _isEnhancementsEnabled = value;
                base.IsEnhancementsEnabled = value;
            }
        }
        public static SoundResearchClient Singleton
        {
            get
            {
                return _singleton;
            }
        }
        public IntPtr CurrentApoComHandle
        {
            get
            {
                // Indexes the list directly, so a handle must already exist at _currentEndpoint;
                // otherwise the list throws ArgumentOutOfRangeException.
                return _apoComHandleList[_currentEndpoint];
            }
        }
        private bool IsUSBHeadSet
        {
            get
            {
                bool isUsbHeadset = false;
                // Indexes 0 and 1 are the built-in speaker and headphone handles, so any higher
                // index is a USB handle; this flag is passed as the isUSB argument to the engine
                // calls.
                if(_currentEndpoint > 1)
                {
                    isUsbHeadset = true;
                }
                return isUsbHeadset;
            }
        }
        #endregion // Properties
        #region SoundResearchClient
        public SoundResearchClient(AudioEndpointRepository.RenderEndpointType epType)
        {
            // Only the first instance sets the singleton and opens handles; any later instance
            // opens none.
            if (_singleton == null)
            {
                _singleton = this;
                _multipleEndpointsAllowed = false;

                try
                {
                    // Get the endpoint list.
                    AudioEndpointRepository endpoints = new AudioEndpointRepository();
                    endpoints.GetEndpointList();

                    // With hardware acceleration allowed and IsISST set, handles are opened with
                    // InitializeEx using device ids; otherwise the plain Initialize by index 0 and
                    // 1 is used.
                    if (!SmartAudioConfiguration.Instance.DisabledHardwareAcceleration && SmartAudioConfiguration.Instance.IsISST)
                    {
                        // Runs for index 0 (speaker) and 1 (headphone); the index also becomes the
                        // first string passed to InitializeEx.
                        for (int index = 0; index <= 1; ++index)
                        {
                            string idValue = string.Empty;
                            // The headphone handle is tied to a device id only when headphone
                            // offload is enabled; otherwise the else branch opens it with a null
                            // id.
                            if (index == 0 || SmartAudioConfiguration.Instance.EnabledHeadPhoneOffload)
                            {
                                // Get Endpoint Id of default speaker or headphone.
                                foreach (AudioEndpoint endpoint in endpoints.mActiveEndpointList)
                                {
                                    if (index == 0 && endpoint.IsSpeaker && !endpoint.IsUnsupported)
                                    {
                                        // Keeps the text after the last '.' of the endpoint id,
                                        // e.g. "x.y.abc" gives "abc"; with no '.', LastIndexOf
                                        // gives -1 and the whole id is kept.
                                        idValue = endpoint.Id.Substring(endpoint.Id.LastIndexOf('.') + 1);
                                        // The break means only the first matching speaker endpoint
                                        // gets a handle.
                                        _apoComHandleList.Add(SEAPOCOMAPI.InitializeEx(index.ToString(), idValue, true, false));
                                        break;
                                    }
                                    if (index == 1 && endpoint.IsHeadphone && !endpoint.IsUnsupported)
                                    {
                                        idValue = endpoint.Id.Substring(endpoint.Id.LastIndexOf('.') + 1);
                                        _apoComHandleList.Add(SEAPOCOMAPI.InitializeEx(index.ToString(), idValue, true, false));
                                        break;
                                    }
                                }
                                // With no supported endpoint of this kind, a zero handle keeps the
                                // index for EndpointInitiailize to reopen later.
                                if (_apoComHandleList.Count == index)
                                {
                                    _apoComHandleList.Add(IntPtr.Zero);
                                }
                            }
                            else
                            {
                                // Get Endpoint GUID directly.
                                _apoComHandleList.Add(SEAPOCOMAPI.InitializeEx(index.ToString(), null, false, false));
                            }

                            // Reads back the handle added at this index during this pass.
                            FlowLog.Log("SoundResearchClient::SoundResearchClient()", Severity.Info, "InitializeEx _apoComHandleList[" + index + "] = " + _apoComHandleList[index].ToString() + ", Device ID =" + idValue);
                        }

                        // Runs after indexes 0 and 1 are filled, so a USB handle lands at index 2
                        // or later.
                        USBInitialize(epType);
                    }
                    else
                    {
                        _apoComHandleList.Add(SEAPOCOMAPI.Initialize(0, false));
                        _apoComHandleList.Add(SEAPOCOMAPI.Initialize(1, false));
                    }
                    // Chooses _currentEndpoint for the starting output and pushes its
                    // configuration to the engine.
                    SetIoConfiguration(epType);
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown; the object keeps whatever handles were
                    // added before the failure.
                    FlowLog.Log("SoundResearchClient::Initialize()", Severity.Error, "Failed to initialize SoundResearch APO support", ex);
                }
            }
        }
        #endregion // SoundResearchClient
        #region IsSoundResearchInstalled
        public static bool IsSoundResearchInstalled()
        {
            // Only checks that the engine DLL file is present in the system folder; it does not
            // load or call it.
            bool result = File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\" + SEAPOCOMAPI.SECOMN32_dll) ? true : false;

            FlowLog.Log("SoundResearchClient::IsSoundResearchInstalled()", Severity.Info, result ? "SoundResearch OK" : "SoundResearch Fail");

            return result;
        }
        #endregion // IsSoundResearchInstalled
        #region GetUserParameter
        public static float GetUserParameter(IntPtr apoComHandle, int paramId, bool isUSB)
        {
            // -1 is returned when the native call throws; ReadSeapoPresets and ToggleEnhancements
            // treat it as a failed read.
            float get_value = -1;
            try
            {
                FlowLog.Log("SoundResearchClient::GetUserParameter()", Severity.Info,
                    "SEAPOCOMAPI_GetUserParameter -> apoComHandle=" + apoComHandle.ToString() + " paramId=" + paramId);
                // Static, so callers pass the handle themselves; inside this class it is
                // CurrentApoComHandle.
                get_value = SEAPOCOMAPI.GetUserParameter(apoComHandle, paramId, isUSB);
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::GetUserParameter()", Severity.Error, "Failed to get SoundResearch user parameter", ex);
            }

            return get_value;
        }
        #endregion // GetUserParameter
        #region SetUserParameter
        /// <summary>
        /// Writes to CurrentApoComHandle; errors are logged, not rethrown, so callers learn of
        /// failure only by reading the value back, as ToggleEnhancements does.
        /// </summary>
        public void SetUserParameter(int paramId, float value, bool isUSB)
        {
            try
            {
                FlowLog.Log("SoundResearchClient::SetUserParameter()", Severity.Info,
                "SEAPOCOMAPI_SetUserParameter -> apoComHandle=" + CurrentApoComHandle + " paramId=" + paramId + " value=" + value);
                SEAPOCOMAPI.SetUserParameter(CurrentApoComHandle, paramId, value, isUSB);
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::SetUserParameter()", Severity.Error, "Failed to set SoundResearch user parameter", ex);
            }
        }
        #endregion // SetUserParameter
        private void SetApoProfile(bool isUSB)
        {
            try
            {
                FlowLog.Log("SoundResearchClient::SetApoProfile()", Severity.Info,
                    "SEAPOCOMAPI_SetUserProfile -> apoComHandle=" + CurrentApoComHandle);
                // Applies the profile named "GlobalProfile" to the current handle.
                SEAPOCOMAPI.SetUserProfile(CurrentApoComHandle, "GlobalProfile", isUSB);
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::SetApoProfile()", Severity.Error, "Failed to set SoundResearch profile", ex);
            }
        }
        private string GetContentType(bool isUSB)
        {
            // Stays empty if the native call throws; an empty string matches no case in
            // GetCurrentOpMode, which then reports Off.
            string type = string.Empty;
            try
            {
                SEAPOCOMAPI.GetContentType(CurrentApoComHandle, ref type, isUSB);
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::GetContentType()", Severity.Error, "Failed to get SoundResearch content type", ex);
            }

            return type;
        }
        public class SRControl
        {
            public int Value { get; set; }
        }
        /// <summary>
        /// Order matters: zero handles are reopened and any new USB handle added before
        /// SetIoConfiguration picks an index into the list.
        /// </summary>
        public override void ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType epType)
        {
            EndpointInitiailize();
            USBInitialize(epType);
            SetIoConfiguration(epType);
        }
        private void USBInitialize(AudioEndpointRepository.RenderEndpointType epType)
        {
            // Opens a handle only for a USB output whose id is non-empty and not yet mapped; a
            // repeat visit reuses the stored index.
            if (epType == AudioEndpointRepository.RenderEndpointType.SRUSBDevice &&
                AudioEndpointRepository.Instance.SrUsbId != string.Empty &&
                !_apoUSBComHandle.ContainsKey(AudioEndpointRepository.Instance.SrUsbId))
            {
                _apoComHandleList.Add(SEAPOCOMAPI.InitializeEx(AudioEndpointRepository.Instance.SrUsbId, null, false, true));
                // Count - 1 is the position of the handle just appended.
                _apoUSBComHandle.Add(AudioEndpointRepository.Instance.SrUsbId, _apoComHandleList.Count - 1);
                FlowLog.Log("SoundResearchClient::USBInitialize()", Severity.Info, "USB InitializeEx _apoComHandleList[" + (_apoComHandleList.Count - 1).ToString() + "] = " + _apoComHandleList[_apoComHandleList.Count - 1].ToString() + ", SrUsbId =" + AudioEndpointRepository.Instance.SrUsbId);
            }
        }
        private int indexApoUSBComHandle(string SrUsbId)
        {
            // An unknown id falls back to 0, the speaker handle, so IsUSBHeadSet is then false.
            int index = 0;
            if (_apoUSBComHandle.ContainsKey(SrUsbId))
            {
                index = _apoUSBComHandle[SrUsbId];
            }
            return index;
        }
        private void EndpointInitiailize()
        {
            try
            {
                bool isDefault = false;
                bool isHeadphone = false;
                // A zero handle marks an entry that did not open; only such entries are reopened,
                // e.g. a live speaker handle with a zero headphone handle reopens index 1 alone.
                if (_apoComHandleList[0] == IntPtr.Zero)
                {
                    isDefault = true;
                }
                if (_apoComHandleList[1] == IntPtr.Zero)
                {
                    isHeadphone = true;
                }

                if (isDefault || isHeadphone)
                {
                    // Get the endpoint list.
                    AudioEndpointRepository endpoints = new AudioEndpointRepository();
                    endpoints.GetEndpointList();

                    if (!SmartAudioConfiguration.Instance.DisabledHardwareAcceleration && SmartAudioConfiguration.Instance.IsISST)
                    {
                        for (int index = 0; index <= 1; ++index)
                        {
                            string idValue = string.Empty;
                            if (index == 0 || SmartAudioConfiguration.Instance.EnabledHeadPhoneOffload)
                            {
                                // Get Endpoint Id of default speaker or headphone.
                                foreach (AudioEndpoint endpoint in endpoints.mActiveEndpointList)
                                {
                                    // The isDefault and isHeadphone checks keep a handle that is
                                    // already open from being replaced.
                                    if (index == 0 && endpoint.IsSpeaker && !endpoint.IsUnsupported && isDefault)
                                    {
                                        idValue = endpoint.Id.Substring(endpoint.Id.LastIndexOf('.') + 1);
                                        _apoComHandleList[0] = SEAPOCOMAPI.InitializeEx(index.ToString(), idValue, true, false);
                                        break;
                                    }
                                    if (index == 1 && endpoint.IsHeadphone && !endpoint.IsUnsupported && isHeadphone)
                                    {
                                        idValue = endpoint.Id.Substring(endpoint.Id.LastIndexOf('.') + 1);
                                        _apoComHandleList[1] = SEAPOCOMAPI.InitializeEx(index.ToString(), idValue, true, false);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Get Endpoint GUID directly.
                                if (isHeadphone)
                                {
                                    // Null-id open for headphones when offload is off, matching
                                    // the constructor's else branch.
                                    _apoComHandleList[1] = SEAPOCOMAPI.InitializeEx(index.ToString(), null, false, false);
                                }
                            }

                            // For an index whose handle was not zero, this logs the existing
                            // handle unchanged.
                            FlowLog.Log("SoundResearchClient::EndpointInitiailize()", Severity.Info, "Endpoint ReInitializeEx _apoComHandleList[" + index + "] = " + _apoComHandleList[index].ToString() + ", Device ID =" + idValue);
                        }
                    }
                    else
                    {
                        if(isDefault)
                        {
                            _apoComHandleList[0] = SEAPOCOMAPI.Initialize(0, false);
                        }
                        if(isHeadphone)
                        {
                            _apoComHandleList[1] = SEAPOCOMAPI.Initialize(1, false);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::EndpointInitiailize()", Severity.Error, "Failed to ReInitialize SoundResearch APO support", ex);
            }
        }
        private void SetIoConfiguration(AudioEndpointRepository.RenderEndpointType epType)
        {
            try
            {
                // InternalSpeakers and LineOut give 0 and other types give 1, while classic mode
                // forces 0 for every type; SRUSBDevice then overrides with its stored index, or 0
                // if the id is unknown.
                _currentEndpoint = ((epType == AudioEndpointRepository.RenderEndpointType.InternalSpeakers || epType == AudioEndpointRepository.RenderEndpointType.LineOut || GlobalDefinitions.IsClassicMode) ? 0 : 1);
                if (epType == AudioEndpointRepository.RenderEndpointType.SRUSBDevice)
                {
                    _currentEndpoint = indexApoUSBComHandle(AudioEndpointRepository.Instance.SrUsbId);
                }

                // The APO type is "GFX" on Windows 7 and "EFX" otherwise.
                SEAPOCOMAPI.SetAPOType(CurrentApoComHandle, IsWindows7 ? "GFX" : "EFX", IsUSBHeadSet);

                if (epType == AudioEndpointRepository.RenderEndpointType.LineOut)
                {
                    SEAPOCOMAPI.SetIOConfig(CurrentApoComHandle, SoundResearchValues.IoTypeLineOut, IsUSBHeadSet);
                }
                else
                {
                    // USB outputs get the internal IO type "AnyOutput" like built-in speakers;
                    // every other non-line-out type gets "Headphones".
                    SEAPOCOMAPI.SetIOConfig(CurrentApoComHandle, (epType == AudioEndpointRepository.RenderEndpointType.InternalSpeakers ||
                                                            epType == AudioEndpointRepository.RenderEndpointType.SRUSBDevice)
                                                            ? SoundResearchValues.IoTypeInternal : SoundResearchValues.IoTypeExternal, IsUSBHeadSet);
                }

                FlowLog.Log("SoundResearchClient::SetIoConfiguration()", Severity.Info, "SetApoType=" + (IsWindows7 ? "GFX" : "EFX"));
                FlowLog.Log("SoundResearchClient::SetIoConfiguration()", Severity.Info,
                    "SetIOConfig=" + ((epType == AudioEndpointRepository.RenderEndpointType.InternalSpeakers) ?
                        SoundResearchValues.IoTypeInternal : SoundResearchValues.IoTypeExternal));

                SetApoProfile(IsUSBHeadSet);

                // Only while no mode is known, the engine's stored content type is adopted; an
                // unrecognised string leaves the mode Off and _currentEnhMode empty.
                if (CurrentSrOpMode == OpModes.Off)
                {
                    string mode = string.Empty;
                    SEAPOCOMAPI.GetContentType(CurrentApoComHandle, ref mode, IsUSBHeadSet);
                    switch (mode.ToString())
                    {
                        case SoundResearchValues.OpModeMusic:
                            CurrentSrOpMode = OpModes.Music;
                            break;
                        case SoundResearchValues.OpModeVoice:
                            CurrentSrOpMode = OpModes.Voice;
                            break;
                        case SoundResearchValues.OpModeMovie:
                            CurrentSrOpMode = OpModes.Movie;
                            break;
                    }
                }
                // Reads the IO config the engine now holds for the current handle, so the copies
                // below send exactly what the engine accepted.
                string ioConfig = string.Empty;
                SEAPOCOMAPI.GetIOConfig(CurrentApoComHandle, ref ioConfig, IsUSBHeadSet);
                _currentIoConfig = ioConfig.ToString();
                // Writes the same content type and IO config to both built-in handles; the isUSB
                // flag comes from the current endpoint, not from each handle.
                SEAPOCOMAPI.SetContentType(_apoComHandleList[0], _currentEnhMode, IsUSBHeadSet);
                SEAPOCOMAPI.SetIOConfig(_apoComHandleList[0], _currentIoConfig, IsUSBHeadSet);
                SEAPOCOMAPI.SetContentType(_apoComHandleList[1], _currentEnhMode, IsUSBHeadSet);
                SEAPOCOMAPI.SetIOConfig(_apoComHandleList[1], _currentIoConfig, IsUSBHeadSet);
                // For a USB output, each USB handle, from index 2 on, also gets the same settings.
                if (epType == AudioEndpointRepository.RenderEndpointType.SRUSBDevice)
                {
                    for (int usbIndex = 2; usbIndex < _apoComHandleList.Count; ++usbIndex)
                    {
                        SEAPOCOMAPI.SetContentType(_apoComHandleList[usbIndex], _currentEnhMode, IsUSBHeadSet);
                        SEAPOCOMAPI.SetIOConfig(_apoComHandleList[usbIndex], _currentIoConfig, IsUSBHeadSet);
                    }
                }

                // Sends the content type to the current handle once more and refreshes
                // IsEnhancementsEnabled from the engine.
                ReadSeapoPresets(_currentEnhMode);

            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::SetIoConfiguration()", Severity.Error, "Failed to set SoundResearch endpoint type", ex);
            }
        }
        private void ReadSeapoPresets(string content)
        {
            try
            {
                FlowLog.Log("SoundResearchClient::ReadSeapoPresets()", Severity.Info, "Setting content: " + content + "Handle: " + CurrentApoComHandle);
                SEAPOCOMAPI.SetContentType(CurrentApoComHandle, content, IsUSBHeadSet);
                // User parameter 0 is read as the on/off switch, with 1 meaning on; -1 means the
                // read threw.
                float enable = GetUserParameter(CurrentApoComHandle, 0, IsUSBHeadSet);
                if (enable == -1)
                {
                    // The engine's own error code is logged first, then the Win32 last error left
                    // by the most recent platform call.
                    int result = SEAPOCOMAPI.GetLastError(CurrentApoComHandle, IsUSBHeadSet);
                    FlowLog.Log("SoundResearchClient::ReadSeapoPresets()", Severity.Error, "SEAPO_GetUserParameter failed: SEAPOCOMAPI_GetLastError=  " + result);
                    result = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    FlowLog.Log("SoundResearchClient::ReadSeapoPresets()", Severity.Error, "SEAPO_GetUserParameter failed: Marshal.GetLastWin32Error= " + result);
                }
                // Any value other than exactly 1.0, including the -1 failure value, counts as
                // disabled.
                IsEnhancementsEnabled = (enable == 1.0);

            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::ReadSeapoPresets", Severity.Error, "Get Sound Research slider values failed", ex);
            }
        }
        private OpModes CurrentSrOpMode
        {
            get
            {
                return _currentSrOpMode;
            }
            set
            {
                try
                {
                    // VoiceMovie is folded into Voice; Off or any other value matches no case and
                    // leaves both the enum and the content string unchanged.
                    switch (value)
                    {
                        case OpModes.Music:
                            _currentSrOpMode = OpModes.Music;
                            _currentEnhMode = SoundResearchValues.OpModeMusic;
                            break;

                        case OpModes.Voice:
                        case OpModes.VoiceMovie:
                            _currentSrOpMode = OpModes.Voice;
                            _currentEnhMode = SoundResearchValues.OpModeVoice;
                            break;

                        case OpModes.Movie:
                            _currentSrOpMode = OpModes.Movie;
                            _currentEnhMode = SoundResearchValues.OpModeMovie;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    FlowLog.Log("SoundResearchClient::CurrentSrOpMode", Severity.Error, "Get Sound Research operating mode failed", ex);
                }
            }
        }
        #region AudioEnhancement Members

        #region Properties

        /// <summary>
        /// These mode flags read the cached mode and do not query the engine.
        /// </summary>
        public override bool IsMusicMode { get { return (CurrentSrOpMode == OpModes.Music); } }

        public override bool IsVoiceMode { get { return (CurrentSrOpMode == OpModes.Voice); } }

        public override bool IsMovieMode { get { return (CurrentSrOpMode == OpModes.Movie); } }

        #endregion // Properties

        // Music, Voice, Movie
        public override OpModes GetCurrentOpMode()
        {
            try
            {
                // Only an exact 0 means off; a failed read returns -1, so it goes on to check the
                // content type.
                if (GetUserParameter(CurrentApoComHandle, 0, IsUSBHeadSet) == 0)
                {
                    return OpModes.Off;
                }

                // Each recognised content string also updates the cached mode so the Is*Mode
                // properties agree with the engine.
                switch (GetContentType(IsUSBHeadSet))
                {
                    case SoundResearchValues.OpModeMusic:
                        CurrentSrOpMode = OpModes.Music;
                        return OpModes.Music;
                    case SoundResearchValues.OpModeVoice:
                        CurrentSrOpMode = OpModes.Voice;
                        return OpModes.Voice;
                    case SoundResearchValues.OpModeMovie:
                        CurrentSrOpMode = OpModes.Movie;
                        return OpModes.Movie;
                }
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::GetCurrentOpMode()", Severity.Error, ex);
            }

            CurrentSrOpMode = OpModes.Off;
            return OpModes.Off;
        }

        public override void ToggleEnhancements(bool isEnabled)
        {
            try
            {
                // Skips the write when the engine already holds the requested value; a failed read
                // (-1) never matches, so the write goes ahead.
                if (GetUserParameter(CurrentApoComHandle, 0, IsUSBHeadSet) == (isEnabled ? 1 : 0))
                {
                    return;
                }

                IsEnhancementsEnabled = isEnabled;
                // SetUserParameter swallows errors, so the read-back is the only check; a mismatch
                // is logged, but IsEnhancementsEnabled still ends at the requested value.
                SetUserParameter(0, isEnabled ? 1 : 0, IsUSBHeadSet);
                if(GetUserParameter(CurrentApoComHandle, 0, IsUSBHeadSet) != (isEnabled ? 1 : 0))
                {
                    FlowLog.Log("SoundResearchClient::ToggleEnhancements()", Severity.Error, "ToggleEnhancements failed");
                }
                IsEnhancementsEnabled = isEnabled;
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::ToggleEnhancements()", Severity.Error, ex);
            }
        }
        public override OpModes ChangeOperatingMode(OpModes newMode)
        {
            try
            {
                // Off leaves the previous content string in place; ReadSeapoPresets then resends
                // that string and refreshes the on/off state.
                CurrentSrOpMode = newMode;
                ReadSeapoPresets(_currentEnhMode);
            }
            catch (Exception ex)
            {
                FlowLog.Log("SoundResearchClient::ChangeOperatingMode()", Severity.Error, ex);
            }

            // Returns the cached mode, which can differ from newMode; for example, VoiceMovie
            // comes back as Voice.
            return CurrentSrOpMode;
        }
        #endregion // AudioEnhancement Members
    }
}
