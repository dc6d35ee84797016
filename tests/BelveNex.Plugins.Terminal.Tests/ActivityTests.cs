/*
 * Tests, with xUnit, what the terminal plug-in shows at design time: the plug-in's group name and
 * the order of its six activities, the one-sentence description each activity gives for a step,
 * and the errors each activity declares. Most description tests read a binder from an AMTERMINAL
 * element with Designer.Load and compare Designer.Describe's output with an exact sentence, so any
 * change of wording, punctuation or default breaks them. The serial Connect test sets the binder's
 * properties directly instead. The SendText test saves a binder and loads it back to check that
 * protected text stays masked. The error tests compare the declared codes in order and require a
 * message for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Plugins.Terminal.Actions;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using Xunit;

namespace BelveNex.Plugins.Terminal.Tests
{
    public class ActivityTests
    {
        [Fact]
        public void ThePluginGroupAndTheActivityOrder()
        {
            // Assert.Equal on two sequences compares them position by position, so the same six
            // types in another order fail this test.
            Assert.Equal("Terminal", new TerminalPlugin().Group);
            Assert.Equal(new[] { typeof(ConnectActivity), typeof(DisconnectActivity), typeof(SendTextActivity),
                                 typeof(GetTextActivity), typeof(WaitForActivity), typeof(ControlActivity) },
                new TerminalAction().ActivityOrder);
        }

        /// <summary>
        /// The first case has no TYPE attribute and is described as a plain network connection that
        /// names its port; the second, with TYPE="SSH" and no PORT, names the user instead and
        /// leaves the port out.
        /// </summary>
        [Theory]
        [InlineData("<AMTERMINAL SESSION=\"s1\" HOST=\"h.test\" PORT=\"2323\" />", "Connect to h.test on port 2323 as session 's1'.")]
        [InlineData("<AMTERMINAL SESSION=\"s1\" TYPE=\"SSH\" HOST=\"h.test\" USERNAME=\"ann\" />", "Connect over SSH to h.test as user 'ann', session 's1'.")]
        public void ConnectDescribesANetworkStep(string aml, string expected)
        {
            var activity = new ConnectActivity();
            // The binder is read from the AML text and described by the same activity, so each
            // case covers both reading the attributes and wording the sentence.
            Assert.Equal(expected, Designer.Describe(activity, Designer.Load<ConnectBinder>(activity, aml)));
        }

        [Fact]
        public void ConnectDescribesASerialStepWithTheLabelsOfItsSettings()
        {
            var activity = new ConnectActivity();
            // The serial settings are enum values that must come out as their labels:
            // BaudRates.n19200 as 19200 baud, Parities.None as no parity, DataBits.seven as 7 data
            // bits and StopBits.n1dot5 as 1.5 stop bits; ConnectionType holds the port name COM3.
            var binder = new ConnectBinder { ConnectionType = "COM3", BaudRate = BaudRates.n19200, Parity = Parities.None, DataBit = DataBits.seven, StopBit = StopBits.n1dot5, FlowControl = FlowControls.Software, SessionName = "s1" };

            Assert.Equal("Connect to serial port COM3 at 19200 baud, no parity, 7 data bits, 1.5 stop bits and Software flow control as session 's1'.",
                Designer.Describe(activity, binder));
        }

        [Fact]
        public void DisconnectAndSendTextDescribeTheirStep()
        {
            var disconnect = new DisconnectActivity();
            var send = new SendTextActivity();
            var protectedText = new SendTextBinder { SessionName = "s1", Text = "secret" };
            protectedText.IsTextProtected = true;
            // The description is built from the binder read back from the saved AML, not from the
            // one in memory, so the mask only appears if IsTextProtected survives Save and Load.
            var loaded = Designer.Load<SendTextBinder>(send, Designer.Save(send, protectedText).ToString());

            Assert.Equal("Disconnect session 's1'.", Designer.Describe(disconnect, Designer.Load<DisconnectBinder>(disconnect, "<AMTERMINAL SESSION=\"s1\" />")));
            // The mask is eight asterisks for the six-character 'secret', so in this case its
            // length does not follow the text.
            Assert.Equal("Send '********' to session 's1'.", Designer.Describe(send, loaded));
        }

        /// <summary>
        /// An empty attributes string means no ACTION attribute, and the sentence expected for it
        /// covers the entire screen; each other case adds ACTION and the attributes that action
        /// reads.
        /// </summary>
        [Theory]
        [InlineData("", "Get the entire screen of session 's1' into variable 'v'.")]
        [InlineData("ACTION=\"currentline\"", "Get the current line of session 's1' into variable 'v'.")]
        [InlineData("ACTION=\"line\" LINE=\"4\"", "Get line 4 of session 's1' into variable 'v'.")]
        [InlineData("ACTION=\"range\" BEGINROW=\"1\" BEGINCOL=\"2\" ENDROW=\"3\" ENDCOL=\"4\"", "Get the text of session 's1' from row 1, column 2 to row 3, column 4 into variable 'v'.")]
        [InlineData("ACTION=\"history\"", "Get the history of session 's1' into variable 'v'.")]
        public void GetTextDescribesEachType(string attributes, string expected)
        {
            var activity = new GetTextActivity();
            var binder = Designer.Load<GetTextBinder>(activity, "<AMTERMINAL SESSION=\"s1\" RESULTVARIABLE=\"v\" " + attributes + " />");
            Assert.Equal(expected, Designer.Describe(activity, binder));
        }

        /// <summary>
        /// Cases without TIMEOUT and MEASURE expect 'for at most 5000 milliseconds' as the default;
        /// the cursorout case gives TIMEOUT="2" with MEASURE="seconds" and expects the unit kept as
        /// seconds. USERE and USECASE set to YES add 'as a regular expression, case sensitive'.
        /// </summary>
        [Theory]
        [InlineData("TYPE=\"text\" Text=\"ok\" USERE=\"YES\" USECASE=\"YES\"", "Wait for 'ok' to appear in session 's1', as a regular expression, case sensitive, for at most 5000 milliseconds.")]
        [InlineData("TYPE=\"notext\" Text=\"ok\"", "Wait for 'ok' to disappear from session 's1', for at most 5000 milliseconds.")]
        [InlineData("TYPE=\"cursorout\" ROW=\"2\" COLUMN=\"3\" TIMEOUT=\"2\" MEASURE=\"seconds\"", "Wait for the cursor to move out of row 2, column 3 in session 's1', for at most 2 seconds.")]
        [InlineData("TYPE=\"noblankscreen\"", "Wait for the screen of session 's1' to contain text, for at most 5000 milliseconds.")]
        public void WaitForDescribesItsCondition(string attributes, string expected)
        {
            var activity = new WaitForActivity();
            var binder = Designer.Load<WaitForBinder>(activity, "<AMTERMINAL SESSION=\"s1\" " + attributes + " />");
            Assert.Equal(expected, Designer.Describe(activity, binder));
        }

        /// <summary>
        /// setcursorposition gives numbers and the sentence names the column first, CURSORCOL="6"
        /// before CURSORROW="5"; getcursorposition gives variable names in the same attributes, and
        /// its sentence mentions neither.
        /// </summary>
        [Theory]
        [InlineData("ACTION=\"hideterminal\"", "Hide the terminal of session 's1'.")]
        [InlineData("ACTION=\"setcursorposition\" CURSORROW=\"5\" CURSORCOL=\"6\"", "Move the cursor to column 6, row 5 in session 's1'.")]
        [InlineData("ACTION=\"getcursorposition\" CURSORROW=\"r\" CURSORCOL=\"c\"", "Get the cursor position in session 's1'.")]
        public void ControlDescribesItsAction(string attributes, string expected)
        {
            var activity = new ControlActivity();
            var binder = Designer.Load<ControlBinder>(activity, "<AMTERMINAL SESSION=\"s1\" " + attributes + " />");
            Assert.Equal(expected, Designer.Describe(activity, binder));
        }

        /// <summary>
        /// Each row pairs an activity with the exact codes it must declare, in the order of
        /// declaration; every list here begins with ActionNotSupported.
        /// </summary>
        public static IEnumerable<object[]> DeclaredErrors()
        {
            // Connect's list also holds codes such as GetText, CursorMoveTo and CursorMoveOut;
            // their order counts as much as their presence.
            yield return new object[] { new ConnectActivity(), new[] {
                TerminalErrors.ActionNotSupported, TerminalErrors.SessionNameUse, TerminalErrors.InvalidSessoinName, TerminalErrors.PortNotOpen,
                TerminalErrors.MissingDefaultPrompt, TerminalErrors.SetConnection, TerminalErrors.TerminalNotOpen, TerminalErrors.SessionNotFound,
                TerminalErrors.NullValue, TerminalErrors.GetText, TerminalErrors.CursorMoveTo, TerminalErrors.CursorMoveOut,
                TerminalErrors.LicenseLimitReached, TerminalErrors.TNConfiguration, TerminalErrors.InvalidHostName,
                TerminalErrors.AuthenticationFail, TerminalErrors.FileAlreadyExists } };
            yield return new object[] { new DisconnectActivity(), new[] {
                TerminalErrors.ActionNotSupported, TerminalErrors.SessionNotFound, TerminalErrors.TextTerminal,
                TerminalErrors.UnknownWrite, TerminalErrors.FileAlreadyExists } };
            yield return new object[] { new SendTextActivity(), new[] {
                TerminalErrors.ActionNotSupported, TerminalErrors.SessionNotFound, TerminalErrors.TextTerminal, TerminalErrors.UnknownWrite } };
            yield return new object[] { new GetTextActivity(), new[] { TerminalErrors.ActionNotSupported } };
            yield return new object[] { new WaitForActivity(), new[] { TerminalErrors.ActionNotSupported, TerminalErrors.TextArrive } };
            yield return new object[] { new ControlActivity(), new[] { TerminalErrors.ActionNotSupported, TerminalErrors.GetCursor } };
        }

        /// <summary>
        /// MemberData passes each row of DeclaredErrors as the two arguments, so every activity
        /// class listed there must be assignable to ActivityInfo.
        /// </summary>
        [Theory]
        [MemberData(nameof(DeclaredErrors))]
        public void EachActivityDeclaresItsErrorsWithMessages(ActivityInfo activity, TerminalErrors[] expected)
        {
            var exceptions = new List<BelveNexException>();
            // DeclareExceptions adds to the list it is given; the list starts empty, so it ends up
            // holding only this activity's declarations.
            activity.DeclareExceptions(exceptions);

            // Cast throws InvalidCastException if any declared exception is not an
            // ActivityException; each Code is then cast to TerminalErrors, and the two arrays must
            // match in length and order.
            Assert.Equal(expected, exceptions.Cast<ActivityException>().Select(e => (TerminalErrors)e.Code).ToArray());
            // Besides its code, each declared exception must carry a message that is neither null
            // nor empty.
            Assert.All(exceptions, e => Assert.False(string.IsNullOrEmpty(e.Message)));
        }
    }
}
