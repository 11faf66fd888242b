using System.IO;
using Gooey;
using Xunit;

namespace PuddleUI2.Tests
{
    public class StartTests
    {
        [Fact]
        public void EveryScreenOpensFromTheNavigationBarAndItsButtons()
        {
            using (App app = new App())
            {
                Assert.Equal("Home", App.PageName);
                var nav = App.Get<NavigationBar>(App.Root, "_navigationBar");
                app.Tap(App.Get<ToggleButton>(nav, "_btnInstr"));
                Assert.Equal("InstrumentEditor", App.PageName);
                app.Tap(App.Get<ToggleButton>(nav, "_btnStudio"));
                Assert.Equal("Studio", App.PageName);
                app.Tap(App.Get<ToggleButton>(nav, "_btnSettings"));
                Assert.Equal("Settings", App.PageName);
            }
        }
    }
}
