// Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms, which is not on this
// machine: the screen orientation setting, with the members the program calls. It keeps the
// orientation it is given.
namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0,
    }

    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}
