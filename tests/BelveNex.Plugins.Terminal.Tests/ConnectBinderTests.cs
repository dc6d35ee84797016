using System.Xml.Linq;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using Xunit;

namespace BelveNex.Plugins.Terminal.Tests
{
    public class ConnectBinderTests
    {
        [Fact]
        public void LoadsAnSshStepFromItsAmlElement()
        {
            var context = new StepContext(new ConnectActivity());
            var p = new AmlParam(XElement.Parse(
                "<AMTERMINAL ACTIVITY=\"connect\" SESSION=\"s1\" TYPE=\"SSH\" HOST=\"example.test\" USERNAME=\"ann\" EMULATION=\"vt100\" />"));
            var binder = new ConnectBinder();

            binder.Load(p, context);

            Assert.Equal("SSH", binder.ConnectionType);
            Assert.Equal("example.test", binder.HostName);
            Assert.Equal("23", binder.Port);
            Assert.Equal("ann", binder.UserName);
            Assert.Equal(Emulations.VT100, binder.Emulation);
            Assert.Equal("s1", binder.SessionName);
            Assert.True(binder.IsSSH);
        }
    }
}
