/*
 * Drives SoundResearchClient as the host program does, with devices plugged into the device
 * stand-in. The client keeps one instance per process, so each test starts with a fresh one and
 * no devices; the tests sit in one class so that xunit runs them one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Flow.Core;
using Flow.Core.Client;
using Xunit;

namespace Flow.Enhancements.SoundResearch.Tests
{
    /// <summary>
    /// Checks SoundResearchClient against the devices in RenderDevice.Plugged and the per-device
    /// settings that SEAPOCOMAPI keeps. The constructor resets the state that tests share: it
    /// clears the client's static _singleton through reflection, unplugs every device, and resets
    /// IsISST, headphone offload and SrUsbId. It also adds a Trace listener that captures log text,
    /// which Dispose removes. Most tests plug the two device fields in, start a client on the
    /// internal speakers, act through it and read the engine state back with SEAPOCOMAPI calls on
    /// the client's handle.
    /// </summary>
    public class SoundResearchClientTests : IDisposable
    {
        /// <summary>
        /// Receives everything written through Trace during one test; the failure test reads it
        /// after Trace.Flush.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriterTraceListener _listener;
        /// <summary>
        /// xunit builds a new instance for each test, so these devices get new ids each time, and
        /// SEAPOCOMAPI settings, which are keyed by device id, start at their defaults.
        /// </summary>
        private readonly RenderDevice _speakers = new RenderDevice(RenderDeviceKind.Speakers, true);
        private readonly RenderDevice _headphones = new RenderDevice(RenderDeviceKind.Headphones, true);

        public SoundResearchClientTests()
        {
            // Clears the static _singleton field so an instance from an earlier test does not
            // carry over into this one.
            ForgetClient();
            RenderDevice.Plugged.Clear();
            SmartAudioConfiguration.Instance.IsISST = false;
            SmartAudioConfiguration.Instance.EnabledHeadPhoneOffload = false;
            AudioEndpointRepository.Instance.SrUsbId = string.Empty;
            _listener = new TextWriterTraceListener(_log);
            Trace.Listeners.Add(_listener);
        }

        public void Dispose()
        {
            // Trace.Listeners is process-wide, so without this removal later tests would keep
            // writing into this test's StringWriter.
            Trace.Listeners.Remove(_listener);
        }

        private static void ForgetClient()
        {
            // GetField finds the private field by name; if it is renamed, GetField returns null
            // and this line throws NullReferenceException.
            typeof(SoundResearchClient).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private SoundResearchClient StartWithSpeakersAndHeadphones()
        {
            RenderDevice.Plugged.Add(_speakers);
            RenderDevice.Plugged.Add(_headphones);
            return new SoundResearchClient(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);
        }

        private static string IoConfigOf(IntPtr handle)
        {
            // GetIOConfig overwrites this value through the ref argument; on a zero or unknown
            // handle, or an unplugged device, it throws instead.
            string ioConfig = string.Empty;
            SEAPOCOMAPI.GetIOConfig(handle, ref ioConfig, false);
            return ioConfig;
        }

        private static string ContentTypeOf(IntPtr handle)
        {
            string contentType = string.Empty;
            SEAPOCOMAPI.GetContentType(handle, ref contentType, false);
            return contentType;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Start_OpensHandlesOnPluggedDevicesAndAdoptsTheEngineState(bool isISST)
        {
            // Both settings take the same value, so the theory covers the plain path and the path
            // that opens engines by device id.
            SmartAudioConfiguration.Instance.IsISST = isISST;
            SmartAudioConfiguration.Instance.EnabledHeadPhoneOffload = isISST;
            SoundResearchClient first = StartWithSpeakersAndHeadphones();
            first.ChangeOperatingMode(OpModes.Movie);
            first.ToggleEnhancements(false);

            // Dropping the singleton and constructing again acts as a restart; the engine kept the
            // first client's settings by device id, so the new client must read back Movie mode
            // and the off state, not defaults.
            ForgetClient();
            SoundResearchClient client = new SoundResearchClient(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);

            Assert.NotEqual(IntPtr.Zero, client.CurrentApoComHandle);
            // SEAPOCOMAPI hands out a new, higher handle number on every open, so a reopened
            // device never gets its old handle back.
            Assert.NotEqual(first.CurrentApoComHandle, client.CurrentApoComHandle);
            Assert.Equal(SoundResearchValues.IoTypeInternal, IoConfigOf(client.CurrentApoComHandle));
            Assert.True(client.IsMovieMode);
            Assert.False(client.IsEnhancementsEnabled);
        }

        [Fact]
        public void Start_OnISSTWithoutSpeakers_OpensThemOnTheNextOutputChange()
        {
            SmartAudioConfiguration.Instance.IsISST = true;
            // On ISST with nothing plugged, the client starts with no device to open; the devices
            // arrive only afterwards.
            SoundResearchClient client = new SoundResearchClient(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);
            RenderDevice.Plugged.Add(_speakers);
            RenderDevice.Plugged.Add(_headphones);

            // Switching to the output it already has must now open the speakers, whose parameter 0
            // defaults to 1, so enhancements read as on.
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);

            Assert.Equal(SoundResearchValues.IoTypeInternal, IoConfigOf(client.CurrentApoComHandle));
            Assert.True(client.IsEnhancementsEnabled);
        }

        [Fact]
        public void IsSoundResearchInstalled_IsFalseWithoutTheEngineFile()
        {
            Assert.False(SoundResearchClient.IsSoundResearchInstalled());
        }

        [Fact]
        public void ChangeCurrentEndpoint_SetsTheIoConfigOfEachOutput()
        {
            RenderDevice.Plugged.Add(_speakers);
            SoundResearchClient client = new SoundResearchClient(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);
            IntPtr speakerHandle = client.CurrentApoComHandle;
            // The headphones are plugged only after the client starts, so the handle on them must
            // be opened at the switch below.
            RenderDevice.Plugged.Add(_headphones);

            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.Headphones);
            Assert.NotEqual(IntPtr.Zero, client.CurrentApoComHandle);
            Assert.Equal(SoundResearchValues.IoTypeExternal, IoConfigOf(client.CurrentApoComHandle));

            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.LineOut);
            // Line-out reuses the speaker handle and only changes its IO config.
            Assert.Equal(speakerHandle, client.CurrentApoComHandle);
            Assert.Equal(SoundResearchValues.IoTypeLineOut, IoConfigOf(client.CurrentApoComHandle));

            RenderDevice usb = new RenderDevice(RenderDeviceKind.Usb, true);
            RenderDevice.Plugged.Add(usb);
            AudioEndpointRepository.Instance.SrUsbId = usb.Id;
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.SRUSBDevice);
            // A fresh handle on the USB device reads the IO config stored under that device's id,
            // which the switch must have set.
            Assert.Equal(SoundResearchValues.IoTypeInternal, IoConfigOf(SEAPOCOMAPI.InitializeEx(usb.Id, null, false, true)));
        }

        [Fact]
        public void ToggleEnhancements_SetsParameterZeroAndTheFlag()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();

            client.ToggleEnhancements(false);
            // Parameter 0 carries the on/off state: 0 when off, 1 when on, and the flag follows
            // it.
            Assert.Equal(0, SoundResearchClient.GetUserParameter(client.CurrentApoComHandle, 0, false));
            Assert.False(client.IsEnhancementsEnabled);

            client.ToggleEnhancements(true);
            Assert.Equal(1, SoundResearchClient.GetUserParameter(client.CurrentApoComHandle, 0, false));
            Assert.True(client.IsEnhancementsEnabled);
        }

        [Fact]
        public void ChangeOperatingMode_SendsTheContentTypeAndFoldsVoiceMovieIntoVoice()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();

            Assert.Equal(OpModes.Movie, client.ChangeOperatingMode(OpModes.Movie));
            Assert.Equal(SoundResearchValues.OpModeMovie, ContentTypeOf(client.CurrentApoComHandle));
            Assert.True(client.IsMovieMode);
            Assert.False(client.IsMusicMode);

            // VoiceMovie is folded into Voice both in the mode returned and in the content type
            // sent to the engine.
            Assert.Equal(OpModes.Voice, client.ChangeOperatingMode(OpModes.VoiceMovie));
            Assert.Equal(SoundResearchValues.OpModeVoice, ContentTypeOf(client.CurrentApoComHandle));
            Assert.True(client.IsVoiceMode);
            Assert.False(client.IsMovieMode);
        }

        [Fact]
        public void GetCurrentOpMode_IsOffWhenDisabledElseTheEngineContentType()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();
            // The content type is written straight into the engine, bypassing the client, so that
            // GetCurrentOpMode is shown to read it from the engine.
            SEAPOCOMAPI.SetContentType(client.CurrentApoComHandle, SoundResearchValues.OpModeMovie, false);

            Assert.Equal(OpModes.Movie, client.GetCurrentOpMode());
            Assert.True(client.IsMovieMode);

            client.ToggleEnhancements(false);
            // Once enhancements are off, Off wins over the stored Movie content type.
            Assert.Equal(OpModes.Off, client.GetCurrentOpMode());
        }

        [Fact]
        public void UserParameter_RoundTripsAndAZeroHandleReadsMinusOne()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();

            client.SetUserParameter(3, 0.5f, false);

            Assert.Equal(0.5f, SoundResearchClient.GetUserParameter(client.CurrentApoComHandle, 3, false));
            // SEAPOCOMAPI throws on a zero handle; the client's static GetUserParameter is
            // expected to answer -1 instead.
            Assert.Equal(-1, SoundResearchClient.GetUserParameter(IntPtr.Zero, 3, false));
        }

        [Fact]
        public void UnknownSrUsbId_FallsBackToTheSpeakerHandle()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();
            IntPtr speakerHandle = client.CurrentApoComHandle;
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.Headphones);
            // Turning parameter 0 off directly on the speaker engine lets the test check that,
            // after the fallback, the client's flag comes from that engine.
            SEAPOCOMAPI.SetUserParameter(speakerHandle, 0, 0, false);

            // SrUsbId is still empty from the constructor, so no USB device matches.
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.SRUSBDevice);

            Assert.Equal(speakerHandle, client.CurrentApoComHandle);
            Assert.Equal(SoundResearchValues.IoTypeInternal, IoConfigOf(speakerHandle));
            Assert.False(client.IsEnhancementsEnabled);
        }

        [Fact]
        public void FailedEngineCalls_AreLoggedAndReportOff()
        {
            SoundResearchClient client = StartWithSpeakersAndHeadphones();
            // The client's handle now points at an unplugged device, so each SEAPOCOMAPI call on
            // it records ErrorDeviceNotConnected and throws.
            RenderDevice.Plugged.Remove(_speakers);

            // The throws are expected to be caught: GetCurrentOpMode reports Off and
            // ToggleEnhancements returns normally, each leaving an error line in the log.
            Assert.Equal(OpModes.Off, client.GetCurrentOpMode());
            client.ToggleEnhancements(false);

            // Flushing pushes anything the listener has buffered into the StringWriter before it
            // is read.
            Trace.Flush();
            Assert.Contains("Error SoundResearchClient::GetUserParameter(): Failed to get SoundResearch user parameter", _log.ToString());
            Assert.Contains("ToggleEnhancements failed", _log.ToString());
        }
    }
}
