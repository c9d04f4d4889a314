/*
 * Operating modes of an audio enhancement client.
 */
namespace Flow.Core
{
    public enum OpModes
    {
        Off,
        Music,
        Voice,
        VoiceMovie,
        Movie
    }
}
