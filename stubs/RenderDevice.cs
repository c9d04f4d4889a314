/*
 * STAND-IN for the Windows list of active audio render devices, which cannot run here: a static
 * list that the host program (or a test) plugs devices into and unplugs them from.
 */
using System;
using System.Collections.Generic;

namespace Flow.Core.Client
{
    public enum RenderDeviceKind
    {
        Speakers,
        Headphones,
        LineOut,
        Usb
    }

    public class RenderDevice
    {
        /// <summary>
        /// The devices plugged in now, in the order they were added.
        /// </summary>
        public static readonly List<RenderDevice> Plugged = new List<RenderDevice>();

        public RenderDevice(RenderDeviceKind kind, bool isSupported)
        {
            Id = "{0.0.0.00000000}." + Guid.NewGuid().ToString("B");
            Kind = kind;
            IsSupported = isSupported;
        }

        public string Id { get; private set; }

        public RenderDeviceKind Kind { get; private set; }

        /// <summary>
        /// Whether SoundResearch supports the device.
        /// </summary>
        public bool IsSupported { get; private set; }
    }
}
