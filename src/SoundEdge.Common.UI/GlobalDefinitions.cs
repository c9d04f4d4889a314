/*
 * Settings shared by the whole program.
 */
namespace SoundEdge.Common.UI
{
    public static class GlobalDefinitions
    {
        /// <summary>
        /// In classic mode every output is driven through the speaker engine handle.
        /// </summary>
        public static bool IsClassicMode { get; set; }
    }
}
