/*
 * Lists the active audio render devices and holds the SoundResearch USB device the user chose.
 */
using System.Collections.Generic;

namespace Flow.Core.Client
{
    public class AudioEndpointRepository
    {
        /// <summary>
        /// Outputs a client can switch to; Headphones stands for every output other than the
        /// built-in speakers, line-out and a SoundResearch USB device.
        /// </summary>
        public enum RenderEndpointType
        {
            InternalSpeakers,
            Headphones,
            LineOut,
            SRUSBDevice
        }

        private static readonly AudioEndpointRepository _instance = new AudioEndpointRepository();

        /// <summary>
        /// Filled afresh by GetEndpointList.
        /// </summary>
        public List<AudioEndpoint> mActiveEndpointList = new List<AudioEndpoint>();

        public static AudioEndpointRepository Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Id of the SoundResearch USB device the user chose; empty while none is chosen.
        /// </summary>
        public string SrUsbId { get; set; } = string.Empty;

        public void GetEndpointList()
        {
            mActiveEndpointList = new List<AudioEndpoint>();
            foreach (RenderDevice device in RenderDevice.Plugged)
            {
                mActiveEndpointList.Add(new AudioEndpoint(device));
            }
        }
    }
}
