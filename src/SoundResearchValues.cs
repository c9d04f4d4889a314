/*
 * Holds the text values SoundResearchClient passes to the engine: content types for Music, Voice
 * and Movie modes, and output IO configurations.
 */
using System.Windows;

using Flow.Core;

namespace Flow.Enhancements.SoundResearch
{
    public class SoundResearchValues
    {
        public const string OpModeMusic = "AnyContent";
        public const string OpModeVoice = "Voice";
        public const string OpModeMovie = "Movie";

        public const string IoTypeInternal = "AnyOutput";
        public const string IoTypeExternal = "Headphones";
        public const string IoTypeLineOut = "LineOut";
    }
}
