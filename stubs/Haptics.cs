// Stand-in for the haptics part of the Quavilor device SDK wrapper, which is not here: the members
// Vibe.Engine calls. Open gives a handle as a present device does. The haptics licence check stays
// in force: no key is accepted, so PlayNotes always refuses with HapticsInvalidKey and nothing
// vibrates.
using System.Diagnostics;

namespace QuavilorMobileSdk.NET
{
    public static class Haptics
    {
        public enum NoteStyle
        {
            NOTE_STYLE_SMOOTH,
        }

        public struct Note
        {
            public int magnitude;
            public int startingMagnitude;
            public int endingMagnitude;
            public int duration;
            public int endTimeDuration;
            public int startTimeDuration;
            public NoteStyle style;
            public int period;
        }

        public delegate void Notification(int handle, Note[] note);

        private static int _lastHandle;

        public static SmiResultCode SetKey(string key)
        {
            return SmiResultCode.HapticsInvalidKey;
        }

        public static SmiResultCode Open(ref int handle)
        {
            handle = ++_lastHandle;
            return SmiResultCode.Success;
        }

        public static SmiResultCode PlayNotes(int handle, int count, Note[] notes, bool repeat, Notification notification)
        {
            Trace.WriteLine("Haptics.PlayNotes: " + SmiResultCode.HapticsInvalidKey);
            return SmiResultCode.HapticsInvalidKey;
        }

        public static SmiResultCode Stop(int handle)
        {
            return SmiResultCode.Success;
        }

        public static SmiResultCode Close(int handle)
        {
            return SmiResultCode.Success;
        }
    }
}
