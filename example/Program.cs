/*
 * Does the host program's part: shows the log on the console, plugs speakers and headphones into
 * the device stand-in, starts SoundResearchClient on the speakers and drives each job once,
 * printing what it gives back.
 */
using System;
using System.Diagnostics;
using Flow.Core;
using Flow.Core.Client;

namespace Flow.Enhancements.SoundResearch.Example
{
    /// <summary>
    /// Runs SoundResearchClient once from start to finish against the device list and prints what
    /// it reports after each step. It routes Trace output to the console and plugs in supported
    /// speakers and headphones. It then starts a client on the internal speakers, switches through
    /// every output, turns enhancements off and on, changes modes and writes a user parameter.
    /// SEAPOCOMAPI opens handles only on supported devices already in RenderDevice.Plugged, so the
    /// speakers and headphones are plugged before the client is constructed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // FlowLog writes each entry through Trace, so this listener puts the client's log
            // lines on the console.
            Trace.Listeners.Add(new ConsoleTraceListener());
            RenderDevice.Plugged.Add(new RenderDevice(RenderDeviceKind.Speakers, true));
            RenderDevice.Plugged.Add(new RenderDevice(RenderDeviceKind.Headphones, true));

            Console.WriteLine("IsSoundResearchInstalled: " + SoundResearchClient.IsSoundResearchInstalled());
            SoundResearchClient client = new SoundResearchClient(AudioEndpointRepository.RenderEndpointType.InternalSpeakers);
            Console.WriteLine("Started on speakers: handle=" + client.CurrentApoComHandle + " enabled=" + client.IsEnhancementsEnabled + " music=" + client.IsMusicMode);

            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.Headphones);
            Console.WriteLine("Headphones: handle=" + client.CurrentApoComHandle);
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.LineOut);
            Console.WriteLine("Line-out: handle=" + client.CurrentApoComHandle);
            RenderDevice usb = new RenderDevice(RenderDeviceKind.Usb, true);
            // The USB device has to be plugged and its id stored in SrUsbId before switching to
            // SRUSBDevice; the tests expect an unknown SrUsbId to fall back to the speaker handle.
            RenderDevice.Plugged.Add(usb);
            AudioEndpointRepository.Instance.SrUsbId = usb.Id;
            client.ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType.SRUSBDevice);
            Console.WriteLine("USB device: handle=" + client.CurrentApoComHandle);

            // The tests expect turning enhancements off to set user parameter 0 to 0 on the
            // current handle, and GetCurrentOpMode to report Off while they stay off.
            client.ToggleEnhancements(false);
            Console.WriteLine("ToggleEnhancements(false): enabled=" + client.IsEnhancementsEnabled + " mode=" + client.GetCurrentOpMode());
            client.ToggleEnhancements(true);
            Console.WriteLine("ToggleEnhancements(true): enabled=" + client.IsEnhancementsEnabled);

            OpModes mode = client.ChangeOperatingMode(OpModes.Movie);
            Console.WriteLine("ChangeOperatingMode(Movie): " + mode + " music=" + client.IsMusicMode + " voice=" + client.IsVoiceMode + " movie=" + client.IsMovieMode);
            // VoiceMovie is folded into Voice, so this prints Voice and voice=True.
            mode = client.ChangeOperatingMode(OpModes.VoiceMovie);
            Console.WriteLine("ChangeOperatingMode(VoiceMovie): " + mode + " voice=" + client.IsVoiceMode);
            Console.WriteLine("GetCurrentOpMode: " + client.GetCurrentOpMode());

            client.SetUserParameter(5, 0.75f, false);
            // The static GetUserParameter reads from whichever handle it is given; here it reads
            // parameter 5 back through the current handle and should print the 0.75 just written.
            Console.WriteLine("SetUserParameter(5, 0.75) then GetUserParameter(5): " + SoundResearchClient.GetUserParameter(client.CurrentApoComHandle, 5, false));
        }
    }
}
