/*
 * Builds the program's folder and file paths from the directory of the running module. Each folder
 * string ends in a backslash, so the next name can be appended directly. For example, the
 * metronome files sit under Media\Sounds\Metronome beside the program.
 */
using System.Reflection;
using System.IO;

namespace Caxixi.Utility
{
    public class Path
    {
        /// <summary>
        /// GetDirectoryName drops the module's file name and leaves its folder, to which a
        /// backslash is added.
        /// </summary>
        public static string ProgramFolder() { return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\"; }
        public static string MediaFolder() { return ProgramFolder() + @"Media\"; }
        public static string SoundsFolder() { return MediaFolder() + @"Sounds\"; }
        public static string MetronomeFolder() { return SoundsFolder() + @"Metronome\"; }
        public static string StudioFolder() { return SoundsFolder() + @"Studio\"; }
        public static string ResourcesFolder() { return ProgramFolder() + @"Resources\"; }
        public static string CountInTrackFilename() { return MetronomeFolder() + @"CountIn.wav"; }
        public static string ClickTrackFilename() { return MetronomeFolder() + @"click.wav"; }
        public static string LoopTrackFilename() { return MetronomeFolder() + @"Loop.wav"; }
        public static string BackingTrackFilename() { return MetronomeFolder() + @"Backing.wav"; }
        public static string RecordingFilename() { return MetronomeFolder() + @"Recording.wav"; }
        /// <summary>
        /// The configuration file sits directly in the program folder, not under User.
        /// </summary>
        public static string ConfigFilename() { return ProgramFolder() + @"caxcfg.cfg"; } 
        public static string UserFolder() { return ProgramFolder() + @"User\"; }
        public static string CaxFolder() { return UserFolder() + @"Cax\"; }
        public static string WavFolder() { return UserFolder() + @"Wav\"; }
    }
}
