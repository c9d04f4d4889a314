/*
 * Audio settings of the machine that decide how enhancement clients open their engines.
 */
namespace Flow.Core.Client
{
    public class SmartAudioConfiguration
    {
        private static readonly SmartAudioConfiguration _instance = new SmartAudioConfiguration();

        public static SmartAudioConfiguration Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool DisabledHardwareAcceleration { get; set; }

        /// <summary>
        /// True on machines whose enhancement engines are opened by device id.
        /// </summary>
        public bool IsISST { get; set; }

        public bool EnabledHeadPhoneOffload { get; set; }
    }
}
