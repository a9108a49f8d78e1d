using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WELDEREN.Tests
{
    public class StartTests
    {
        [Fact]
        public void Compile_GoodFile_EchoesAndSucceeds()
        {
            AppRun r = AppRun.Start(new[] { "COMPILE", "PATH:" + AppRun.Example });
            Assert.Null(r.Error);
            Assert.True(r.Ended);
            Assert.Contains("SCENE     MAIN", r.Output);
            Assert.Contains("Successfully finished without errors!", r.Output);
        }
    }
}
