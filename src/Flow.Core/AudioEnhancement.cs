/*
 * Base class of the audio enhancement clients: the on/off state, the operating mode flags and the
 * calls that each client carries out on its own engine.
 */
using System;
using Flow.Core.Client;

namespace Flow.Core
{
    public abstract class AudioEnhancement
    {
        /// <summary>
        /// Whether the client may drive more than one output at once.
        /// </summary>
        protected bool _multipleEndpointsAllowed;

        #region Properties
        public virtual bool IsEnhancementsEnabled { get; set; }

        public abstract bool IsMusicMode { get; }

        public abstract bool IsVoiceMode { get; }

        public abstract bool IsMovieMode { get; }

        /// <summary>
        /// True only on Windows 7, which is Windows NT 6.1.
        /// </summary>
        protected static bool IsWindows7
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 1;
            }
        }
        #endregion // Properties

        public abstract OpModes GetCurrentOpMode();

        public abstract void ToggleEnhancements(bool isEnabled);

        public abstract OpModes ChangeOperatingMode(OpModes newMode);

        public abstract void ChangeCurrentEndpoint(AudioEndpointRepository.RenderEndpointType epType);
    }
}
