using System.IO;
using System.Text;
using RiskMan.DataClass;
using RiskMan.Providers.QuikIO;
using Xunit;

namespace Enterprise.Tests
{
    public class TerminalTests
    {
        [Fact]
        public void SlotConnectsToExistingFolderAndRefusesMissingOne()
        {
            var data = (Data)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Data));
            var terminal = new QuikTerminal_8("T", data);
            object status = null;
            terminal.OnStatusChanged += (m, n, c, s) => status = s;
            terminal.Connect(Path.Combine(Path.GetTempPath(), "no-such-quik-folder"));
            Assert.False(terminal.IsConnected);
            Assert.Equal("QUIK_TERMINAL_NOT_FOUND", status.ToString());
            terminal.Connect(Path.GetTempPath());
            Assert.True(terminal.IsConnected);
            terminal.Disconnect();
        }
    }
}
