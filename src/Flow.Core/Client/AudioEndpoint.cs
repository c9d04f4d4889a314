/*
 * One active audio render device, as AudioEndpointRepository lists it.
 */
namespace Flow.Core.Client
{
    public class AudioEndpoint
    {
        public AudioEndpoint(RenderDevice device)
        {
            Id = device.Id;
            IsSpeaker = device.Kind == RenderDeviceKind.Speakers;
            IsHeadphone = device.Kind == RenderDeviceKind.Headphones;
            IsUnsupported = !device.IsSupported;
        }

        public string Id { get; private set; }

        public bool IsSpeaker { get; private set; }

        public bool IsHeadphone { get; private set; }

        /// <summary>
        /// True when SoundResearch does not support the device.
        /// </summary>
        public bool IsUnsupported { get; private set; }
    }
}
