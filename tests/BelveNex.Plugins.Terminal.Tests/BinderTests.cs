/*
 * Round-trips the terminal plugin's step binders through the Designer helper. Each test either
 * parses an AMTERMINAL element into a binder with Designer.Load, or fills a binder's properties
 * and turns it back into an element with Designer.Save, then checks properties or attributes. Each
 * test class holds one static activity instance, which is passed to the step context on every load
 * and save in that class. Together the tests fix which attributes are written for which mode, the
 * defaults applied on load, how secrets are encrypted, and the derived flags that follow the
 * chosen type.
 */
using System.Linq;
using System.Xml.Linq;
using BelveNex.Plugins.Terminal.Activities.Terminal;
using BelveNex.Plugins.Terminal.Binders.Terminal;
using Xunit;

namespace BelveNex.Plugins.Terminal.Tests
{
    public class ConnectBinderTests
    {
        /// <summary>
        /// Shared by the class's tests and handed to every StepContext that Designer creates; no
        /// test here changes it.
        /// </summary>
        private static readonly ConnectActivity Activity = new ConnectActivity();

        [Fact]
        public void LoadsAnSshStepFromItsAmlElement()
        {
            // Loading copies each attribute into its binder property: PORT stays the string "22",
            // and the EMULATION text "vt100" is looked up to Emulations.VT100.
            var binder = Designer.Load<ConnectBinder>(Activity,
                "<AMTERMINAL ACTIVITY=\"connect\" SESSION=\"s1\" TYPE=\"SSH\" HOST=\"example.test\" PORT=\"22\" USERNAME=\"ann\" EMULATION=\"vt100\" />");

            Assert.Equal("SSH", binder.ConnectionType);
            Assert.Equal("example.test", binder.HostName);
            Assert.Equal("22", binder.Port);
            Assert.Equal("ann", binder.UserName);
            Assert.Equal(Emulations.VT100, binder.Emulation);
            Assert.Equal("s1", binder.SessionName);
            // IsSSH follows the connection type, while IsTN follows the emulation; it is false for
            // VT100 here and true for TN3270 in the fallback test below.
            Assert.True(binder.IsSSH);
            Assert.False(binder.IsTN);
        }

        [Fact]
        public void TheDefaultPortFollowsTheConnectionTypeUnlessTheUserChoseOne()
        {
            // Starts from port 23 and traces the default-port rule. Switching to SSH while the
            // port still holds the TCP/IP default replaces it with 22, and switching back restores
            // 23. A port set by hand, 2323, survives a later type change.
            var binder = new ConnectBinder { Port = "23" };

            binder.ConnectionType = "SSH";
            Assert.Equal("22", binder.Port);
            binder.ConnectionType = "TCP/IP";
            Assert.Equal("23", binder.Port);
            binder.Port = "2323";
            binder.ConnectionType = "SSH";
            Assert.Equal("2323", binder.Port);
            // The COM3 type sets IsCOMvisible and clears IsNotCOM, the opposite of the network
            // types.
            binder.ConnectionType = "COM3";
            Assert.True(binder.IsCOMvisible);
            Assert.False(binder.IsNotCOM);
        }

        [Fact]
        public void SerialSettingsAreSavedOnlyForASerialType()
        {
            // HostName is set even though the type is serial, so the test can show that HOST is
            // dropped for a serial save and kept for a network one.
            var binder = new ConnectBinder
            {
                ConnectionType = "COM3",
                HostName = "example.test",
                DataBit = DataBits.seven,
                StopBit = StopBits.n2,
                Parity = Parities.Even,
                BaudRate = BaudRates.n19200,
                FlowControl = FlowControls.Hardware,
                SessionName = "s1"
            };

            // The same binder is saved twice, before and after switching to TCP/IP, so any
            // difference between the two elements comes from the connection type alone.
            XElement serial = Designer.Save(Activity, binder);
            binder.ConnectionType = "TCP/IP";
            XElement network = Designer.Save(Activity, binder);

            // In the serial save, TYPE holds the port name, HOST is left out, and each serial enum
            // is written as its parameter text; for example DataBits.seven becomes "7",
            // StopBits.n2 becomes "2" and FlowControls.Hardware becomes "hardware".
            Assert.Equal("COM3", (string)serial.Attribute("TYPE"));
            Assert.Null(serial.Attribute("HOST"));
            Assert.Equal("7", (string)serial.Attribute("DATABITS"));
            Assert.Equal("2", (string)serial.Attribute("STOPBITS"));
            Assert.Equal("even", (string)serial.Attribute("PARITY"));
            Assert.Equal("19200", (string)serial.Attribute("BAUDRATE"));
            Assert.Equal("hardware", (string)serial.Attribute("FLOWCONTROL"));
            // In the network save, HOST is written, while TYPE and every serial attribute are left
            // out; a TCP/IP step therefore carries no TYPE attribute.
            Assert.Equal("example.test", (string)network.Attribute("HOST"));
            foreach (string name in new[] { "TYPE", "DATABITS", "STOPBITS", "PARITY", "BAUDRATE", "FLOWCONTROL" })
                Assert.Null(network.Attribute(name));
        }

        [Fact]
        public void TheSshPasswordIsStoredEncryptedAndReadBack()
        {
            // Every field an SSH step uses is set, so the save produces a complete element that
            // can be loaded back.
            var binder = new ConnectBinder { ConnectionType = "SSH", HostName = "h", Port = "22", UserName = "ann", Password = "pa55", SessionName = "s1" };

            XElement saved = Designer.Save(Activity, binder);
            // Loads from the saved element's text, so the round trip goes through the same XML a
            // stored step would hold.
            var loaded = Designer.Load<ConnectBinder>(Activity, saved.ToString());

            string stored = (string)saved.Attribute("PASSWORD");
            // The stored PASSWORD differs from the plain value and the step context recognises it
            // as encrypted; loading decrypts it back to the original.
            Assert.NotEqual("pa55", stored);
            Assert.True(new StepContext(Activity).IsEncrypted(stored));
            Assert.Equal("pa55", loaded.Password);
        }

        [Fact]
        public void APasswordThatDoesNotDecryptLoadsEmpty()
        {
            // PASSWORD holds text that the context cannot decrypt, so the binder loads an empty
            // password instead of the raw attribute value.
            var binder = Designer.Load<ConnectBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" TYPE=\"SSH\" PASSWORD=\"plain\" />");

            Assert.Equal("", binder.Password);
        }

        [Fact]
        public void FlagsAndThePromptWaitRoundTrip()
        {
            // TCP/IP with port 23, its default, sets up the check that a default port is not
            // written. The prompt is a regular expression for a dollar sign and a space at the end
            // of the text, and it is stored unchanged.
            var binder = new ConnectBinder
            {
                ConnectionType = "TCP/IP",
                Port = "23",
                SessionName = "s1",
                bchbShowTerminal = true,
                Prompt = "\\$ $",
                bchbPromptisre = true,
                bchbWaitforprompt = true,
                Timeout = "5",
                Measure = TimeUnits.seconds
            };

            XElement saved = Designer.Save(Activity, binder);
            var loaded = Designer.Load<ConnectBinder>(Activity, saved.ToString());

            // Boolean flags are written as "YES". EMULATION is "tty" although no emulation was
            // set, which shows the default a new binder saves.
            Assert.Equal("YES", (string)saved.Attribute("SHOWTERMINALWINDOW"));
            Assert.Equal("YES", (string)saved.Attribute("PROMPTISRE"));
            Assert.Equal("YES", (string)saved.Attribute("WAITFORPROMPT"));
            Assert.Equal("tty", (string)saved.Attribute("EMULATION"));
            // PORT is omitted because 23 equals the TCP/IP default.
            Assert.Null(saved.Attribute("PORT"));
            Assert.True(loaded.bchbShowTerminal);
            Assert.True(loaded.bchbPromptisre);
            Assert.True(loaded.bchbWaitforprompt);
            Assert.Equal("\\$ $", loaded.Prompt);
            // Timeout and Measure come back because the wait flag is on; the next test shows they
            // are dropped when it is off.
            Assert.Equal("5", loaded.Timeout);
            Assert.Equal(TimeUnits.seconds, loaded.Measure);
        }

        [Fact]
        public void ThePromptTimeoutIsSavedOnlyWhileWaitingForThePrompt()
        {
            // Timeout and Measure are set but the wait-for-prompt flag stays false, so
            // WAITFORPROMPT, PROMPTTIMEOUT and MEASURE are all left out.
            var binder = new ConnectBinder { ConnectionType = "TCP/IP", SessionName = "s1", Timeout = "5", Measure = TimeUnits.seconds };

            XElement saved = Designer.Save(Activity, binder);

            Assert.Null(saved.Attribute("WAITFORPROMPT"));
            Assert.Null(saved.Attribute("PROMPTTIMEOUT"));
            Assert.Null(saved.Attribute("MEASURE"));
        }

        [Fact]
        public void TheOverwriteFlagGoesWithTheLogFile()
        {
            // IsOverwriteLog is false, so the saved flag reads "NO". Clearing LogFile afterwards
            // removes LOGFILE and OVERWRITELOG together.
            var binder = new ConnectBinder { ConnectionType = "TCP/IP", SessionName = "s1", LogFile = "/tmp/s1.log", IsOverwriteLog = false };

            XElement withLog = Designer.Save(Activity, binder);
            binder.LogFile = "";
            XElement withoutLog = Designer.Save(Activity, binder);
            // Loading a LOGFILE without an OVERWRITELOG attribute turns IsLog on and sets
            // overwriting to true.
            var loaded = Designer.Load<ConnectBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" LOGFILE=\"/tmp/s1.log\" />");

            Assert.Equal("/tmp/s1.log", (string)withLog.Attribute("LOGFILE"));
            Assert.Equal("NO", (string)withLog.Attribute("OVERWRITELOG"));
            Assert.Null(withoutLog.Attribute("LOGFILE"));
            Assert.Null(withoutLog.Attribute("OVERWRITELOG"));
            Assert.True(loaded.IsLog);
            Assert.True(loaded.IsOverwriteLog);
        }

        [Fact]
        public void ATypeThatIsNotOfferedFallsBackToTcpIp()
        {
            // COM99 is not among the offered types, so the loaded type falls back to TCP/IP, the
            // first entry of ConnectionTypes, which lists SSH second. The TN3270 emulation sets
            // IsTN.
            var binder = Designer.Load<ConnectBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" TYPE=\"COM99\" EMULATION=\"TN3270\" />");

            Assert.Equal("TCP/IP", binder.ConnectionType);
            Assert.Equal(new[] { "TCP/IP", "SSH" }, new[] { binder.ConnectionTypes[0], binder.ConnectionTypes[1] });
            Assert.True(binder.IsTN);
        }
    }

    public class SendTextBinderTests
    {
        private static readonly SendTextActivity Activity = new SendTextActivity();

        [Fact]
        public void ProtectedTextIsMaskedInTheDesignerAndStoredEncrypted()
        {
            // The binder starts from plain text; turning on protection is what makes the save
            // encrypt it.
            var binder = new SendTextBinder { SessionName = "s1", Text = "secret" };
            binder.IsTextProtected = true;

            // The test saves, loads and saves again, following the secret through a full designer
            // cycle.
            XElement saved = Designer.Save(Activity, binder);
            var loaded = Designer.Load<SendTextBinder>(Activity, saved.ToString());
            XElement resaved = Designer.Save(Activity, loaded);

            Assert.Equal("YES", (string)saved.Attribute("PROTECTTEXT"));
            Assert.True(new StepContext(Activity).IsEncrypted((string)saved.Attribute("TEXT")));
            // After load, Text shows a mask of eight asterisks and RTempProtectedText gives the
            // decrypted secret. Re-saving encrypts that secret, not the mask.
            Assert.Equal("********", loaded.Text);
            Assert.Equal("secret", loaded.RTempProtectedText);
            Assert.Equal("secret", new StepContext(Activity).Decrypt((string)resaved.Attribute("TEXT")));

            // A protected step whose text was stored plain keeps that text and encrypts it on save.
            var plain = Designer.Load<SendTextBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" PROTECTTEXT=\"YES\" TEXT=\"secret\" />");
            Assert.Equal("secret", plain.RTempProtectedText);
            Assert.Equal("secret", new StepContext(Activity).Decrypt((string)Designer.Save(Activity, plain).Attribute("TEXT")));
        }

        [Fact]
        public void PlainTextIsSentAsWritten()
        {
            // With no PROTECTTEXT attribute, Text and RTempProtectedText both give the text
            // unchanged, the prompt wait defaults to DoNotWaitPrompt, and saving writes
            // PROTECTTEXT as "NO".
            var binder = Designer.Load<SendTextBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" TEXT=\"ls -l\" />");

            Assert.Equal("ls -l", binder.Text);
            Assert.Equal("ls -l", binder.RTempProtectedText);
            Assert.Equal(PromptWaitTypes.DoNotWaitPrompt, binder.PromptWaitType);
            Assert.Equal("NO", (string)Designer.Save(Activity, binder).Attribute("PROTECTTEXT"));
        }

        [Fact]
        public void AStepWithoutTextCannotBeSent()
        {
            var binder = Designer.Load<SendTextBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" />");

            // Loading succeeds even without TEXT. The error is raised only when RTempProtectedText
            // is read, and its Parameter names the missing TEXT attribute.
            var error = Assert.Throws<MissingRequiredParameterException>(() => binder.RTempProtectedText);
            Assert.Equal("TEXT", error.Parameter);
        }

        [Fact]
        public void ScopeAndTimeoutAreSavedOnlyWhileWaitingForThePrompt()
        {
            // Saved twice: first with the default prompt wait, which drops scope and timeout, then
            // with AfterText. Scopes.History is written as "entire_session", so the attribute text
            // comes from each member's parameter.
            var binder = new SendTextBinder { SessionName = "s1", Text = "ls", Scope = Scopes.History, Timeout = "20", Measure = TimeUnits.seconds };

            XElement notWaiting = Designer.Save(Activity, binder);
            binder.PromptWaitType = PromptWaitTypes.AfterText;
            XElement waiting = Designer.Save(Activity, binder);

            Assert.Null(notWaiting.Attribute("WAITFORDEFAULTPROMPT"));
            Assert.Null(notWaiting.Attribute("SCOPE"));
            Assert.Null(notWaiting.Attribute("PROMPTTIMEOUT"));
            Assert.Equal("after", (string)waiting.Attribute("WAITFORDEFAULTPROMPT"));
            Assert.Equal("entire_session", (string)waiting.Attribute("SCOPE"));
            Assert.Equal("20", (string)waiting.Attribute("PROMPTTIMEOUT"));
            Assert.Equal("seconds", (string)waiting.Attribute("MEASURE"));
        }
    }

    public class GetTextBinderTests
    {
        private static readonly GetTextActivity Activity = new GetTextActivity();

        [Fact]
        public void LoadsARangeAndSavesOnlyTheFieldsOfItsType()
        {
            // Loads a range step, then saves it under three types in turn. Each save writes only
            // the attributes of the current GetTextType, and EntireScreen writes no ACTION at all.
            var binder = Designer.Load<GetTextBinder>(Activity,
                "<AMTERMINAL SESSION=\"s1\" RESULTVARIABLE=\"v\" ACTION=\"range\" BEGINROW=\"2\" BEGINCOL=\"3\" ENDROW=\"4\" ENDCOL=\"5\" />");
            XElement range = Designer.Save(Activity, binder);
            binder.GetTextType = GetTextTypes.SpecificLine;
            binder.Line = "7";
            XElement line = Designer.Save(Activity, binder);
            binder.GetTextType = GetTextTypes.EntireScreen;
            XElement screen = Designer.Save(Activity, binder);

            // A step without LINE loads Line as "0".
            Assert.Equal("0", Designer.Load<GetTextBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" />").Line);
            // The range save gives back ACTION "range", the four coordinates as loaded, and the
            // result variable.
            Assert.Equal(new[] { "range", "2", "3", "4", "5", "v" },
                new[] { "ACTION", "BEGINROW", "BEGINCOL", "ENDROW", "ENDCOL", "RESULTVARIABLE" }.Select(n => (string)range.Attribute(n)));
            Assert.Null(range.Attribute("LINE"));
            Assert.Equal("line", (string)line.Attribute("ACTION"));
            Assert.Equal("7", (string)line.Attribute("LINE"));
            // Switching to SpecificLine drops the range coordinates from the save, although the
            // binder still holds them.
            Assert.Null(line.Attribute("BEGINROW"));
            Assert.Null(screen.Attribute("ACTION"));
        }

        [Fact]
        public void TheTypeSelectsWhichInputsTheDesignerShows()
        {
            // IsRange and IsSpecificLine follow GetTextType, and for these two types exactly one
            // of them is true.
            var binder = new GetTextBinder { GetTextType = GetTextTypes.Range };
            Assert.True(binder.IsRange);
            Assert.False(binder.IsSpecificLine);
            binder.GetTextType = GetTextTypes.SpecificLine;
            Assert.False(binder.IsRange);
            Assert.True(binder.IsSpecificLine);
        }
    }

    public class WaitForBinderTests
    {
        private static readonly WaitForActivity Activity = new WaitForActivity();

        [Fact]
        public void LoadsATextConditionAndSavesOnlyItsFields()
        {
            // The text attribute here is named "Text" in mixed case. TYPE "notext" loads as
            // TextDisappear, SCOPE "inline" as NewTextScreen, and USERE/USECASE fill the two
            // flags.
            var binder = Designer.Load<WaitForBinder>(Activity,
                "<AMTERMINAL SESSION=\"s1\" TYPE=\"notext\" Text=\"busy\" USERE=\"YES\" USECASE=\"NO\" SCOPE=\"inline\" FOUNDTEXTVARIABLE=\"found\" />");

            Assert.Equal(WaitFors.TextDisappear, binder.WaitFor);
            Assert.True(binder.IsText);
            Assert.Equal("busy", binder.Text);
            Assert.True(binder.bchbTextisre);
            Assert.False(binder.bchbCaseSensitive);
            Assert.Equal(WaitScopes.NewTextScreen, binder.Scope);
            Assert.Equal("found", binder.Variable);
            // The markup has no TIMEOUT, so "5000" is the binder's default.
            Assert.Equal("5000", binder.Timeout);

            // Switching to a cursor condition and saving writes TYPE "cursorin" with ROW and
            // COLUMN and keeps SCOPE. The text attributes and TIMEOUT are dropped.
            binder.WaitFor = WaitFors.CursorMovedto;
            binder.CursorRow = "3";
            binder.CursorColumn = "4";
            XElement saved = Designer.Save(Activity, binder);

            Assert.Equal("cursorin", (string)saved.Attribute("TYPE"));
            Assert.Equal("3", (string)saved.Attribute("ROW"));
            Assert.Equal("4", (string)saved.Attribute("COLUMN"));
            Assert.Equal("inline", (string)saved.Attribute("SCOPE"));
            Assert.Null(saved.Attribute("Text"));
            Assert.Null(saved.Attribute("USERE"));
            Assert.Null(saved.Attribute("TIMEOUT"));
        }

        [Fact]
        public void AnUnknownScopeLoadsAsAnywhere()
        {
            // An unrecognised SCOPE loads as Anywhere, and a blank-screen condition sets neither
            // IsText nor IsCursor.
            var binder = Designer.Load<WaitForBinder>(Activity, "<AMTERMINAL SESSION=\"s1\" TYPE=\"blankscreen\" SCOPE=\"elsewhere\" />");

            Assert.Equal(WaitScopes.Anywhere, binder.Scope);
            Assert.False(binder.IsText);
            Assert.False(binder.IsCursor);
        }
    }

    public class ControlBinderTests
    {
        private static readonly ControlActivity Activity = new ControlActivity();

        [Fact]
        public void SetCursorDefaultsItsCoordinatesAndTheDefaultSessionIsUsed()
        {
            // With no SESSION and no coordinates, both cursor coordinates default to "0" and the
            // session to the action's DefaultSessionName.
            var binder = Designer.Load<ControlBinder>(Activity, "<AMTERMINAL ACTION=\"setcursorposition\" />");

            Assert.Equal(ControlActions.SetCursor, binder.ControlAction);
            Assert.True(binder.IsCursor);
            Assert.Equal("0", binder.CursorRow);
            Assert.Equal("0", binder.CursorCol);
            Assert.Equal(Activity.Action.DefaultSessionName, binder.SessionName);
        }

        [Fact]
        public void CoordinatesAreSavedOnlyForTheCursorActions()
        {
            // The coordinates are free text and are stored as given. GetCursor writes ACTION
            // "getcursorposition" with both coordinates. ShowTerminal writes no ACTION, since its
            // parameter is null, and no coordinates, but it still writes SESSION.
            var binder = new ControlBinder { SessionName = "s1", ControlAction = ControlActions.GetCursor, CursorRow = "row", CursorCol = "col" };

            XElement get = Designer.Save(Activity, binder);
            binder.ControlAction = ControlActions.ShowTerminal;
            XElement show = Designer.Save(Activity, binder);

            Assert.Equal("getcursorposition", (string)get.Attribute("ACTION"));
            Assert.Equal("row", (string)get.Attribute("CURSORROW"));
            Assert.Equal("col", (string)get.Attribute("CURSORCOL"));
            Assert.Null(show.Attribute("ACTION"));
            Assert.Null(show.Attribute("CURSORROW"));
            Assert.Equal("s1", (string)show.Attribute("SESSION"));
        }
    }

    public class DisconnectBinderTests
    {
        private static readonly DisconnectActivity Activity = new DisconnectActivity();

        [Fact]
        public void AStepWithoutASessionUsesTheDefaultAndSavesIt()
        {
            // A missing SESSION loads the action's default name, and that name is then written out
            // on save; an explicit SESSION such as "s2" is kept.
            var binder = Designer.Load<DisconnectBinder>(Activity, "<AMTERMINAL ACTIVITY=\"disconnect\" />");

            Assert.Equal(Activity.Action.DefaultSessionName, binder.SessionName);
            Assert.Equal(Activity.Action.DefaultSessionName, (string)Designer.Save(Activity, binder).Attribute("SESSION"));
            Assert.Equal("s2", Designer.Load<DisconnectBinder>(Activity, "<AMTERMINAL SESSION=\"s2\" />").SessionName);
        }
    }
}
