/*
 * Tests the plugin's static helpers. The BaseConstruct converters turn designer settings into
 * millisecond timeouts, serial port values, terminal type names and text-matching options.
 * HandleException raises error codes as ActivityException messages. The EnumAIDExtensions lookups
 * read enum markup, and the Utilities lists supply SSH choices. No state is shared between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using BelveNex.Plugins.Terminal.Constructs;
using BelveNex.Plugins.Terminal.Core;
using BelveNex.Resources.Plugins.Terminal;
using Xunit;

namespace BelveNex.Plugins.Terminal.Tests
{
    public class BaseConstructTests
    {
        [Theory]
        [InlineData("250", TimeUnits.milliseconds, 250)]
        [InlineData("5", TimeUnits.seconds, 5000)]
        [InlineData("2", TimeUnits.minutes, 120000)]
        [InlineData("1", TimeUnits.hours, 3600000)]
        public void ConvertMeasureGivesMilliseconds(string timeout, TimeUnits unit, int expected)
        {
            // The timeout string is parsed and scaled by its unit; for example "2" minutes is 2 ×
            // 60 × 1000 = 120000. The third argument is null in every case.
            Assert.Equal(expected, BaseConstruct.ConvertMeasure(timeout, unit, null));
        }

        [Fact]
        public void ATimeoutThatIsNotANumberIsRefused()
        {
            // A non-numeric timeout fails with FormatException rather than falling back to a
            // default.
            Assert.Throws<FormatException>(() => BaseConstruct.ConvertMeasure("ten", TimeUnits.seconds, null));
        }

        [Fact]
        public void SerialSettingsBecomeTheirPortValues()
        {
            // Each baud rate and data-bit member converts to the integer its parameter text
            // spells; for example the parameter "19200" becomes 19200.
            foreach (BaudRates rate in Enum.GetValues(typeof(BaudRates)))
                Assert.Equal(int.Parse(rate.GetParameter()), BaseConstruct.ConvertBaudRate(rate));
            foreach (DataBits bits in Enum.GetValues(typeof(DataBits)))
                Assert.Equal(int.Parse(bits.GetParameter()), BaseConstruct.ConvertDataBit(bits));
            // Parity, stop bits and flow control map one-to-one onto System.IO.Ports values;
            // Hardware flow control becomes RequestToSend and Software becomes XOnXOff.
            Assert.Equal(new[] { Parity.None, Parity.Odd, Parity.Even },
                new[] { Parities.None, Parities.Odd, Parities.Even }.Select(BaseConstruct.ConvertParity).ToArray());
            Assert.Equal(new[] { System.IO.Ports.StopBits.One, System.IO.Ports.StopBits.OnePointFive, System.IO.Ports.StopBits.Two },
                new[] { StopBits.n1, StopBits.n1dot5, StopBits.n2 }.Select(BaseConstruct.ConvertStopBit).ToArray());
            Assert.Equal(new[] { Handshake.None, Handshake.RequestToSend, Handshake.XOnXOff },
                new[] { FlowControls.None, FlowControls.Hardware, FlowControls.Software }.Select(BaseConstruct.ConvertFlowControl).ToArray());
        }

        [Fact]
        public void EachCharacterEmulationNamesItsTerminalType()
        {
            // TTY maps to "dumb" and the other character emulations to their lower-case names.
            // TN3270 has no terminal name and gives null.
            Assert.Equal(new[] { "dumb", "ansi", "vt52", "vt100", "vt220", "vt320" },
                new[] { Emulations.TTY, Emulations.ANSI, Emulations.VT52, Emulations.VT100, Emulations.VT220, Emulations.VT320 }
                    .Select(BaseConstruct.ConvertTerminalName).ToArray());
            Assert.Null(BaseConstruct.ConvertTerminalName(Emulations.TN3270));
        }

        [Fact]
        public void CaseSensitivityChoosesTheMatchingRules()
        {
            // When matching is case-sensitive (true), the result is RegexOptions.None and Ordinal;
            // when it is not (false), the result is IgnoreCase and OrdinalIgnoreCase.
            Assert.Equal(RegexOptions.None, BaseConstruct.ConvertRegEx(true));
            Assert.Equal(RegexOptions.IgnoreCase, BaseConstruct.ConvertRegEx(false));
            Assert.Equal(StringComparison.Ordinal, BaseConstruct.ConvertCaseSensitive(true));
            Assert.Equal(StringComparison.OrdinalIgnoreCase, BaseConstruct.ConvertCaseSensitive(false));
        }
    }

    public class HandleExceptionTests
    {
        /// <summary>
        /// Pairs each handled error code with the resource string expected as its exception
        /// message.
        /// </summary>
        public static IEnumerable<object[]> Raised()
        {
            yield return new object[] { TerminalErrors.ActionNotSupported, R.ErrorActionNotSupported };
            yield return new object[] { TerminalErrors.InvalidRange, R.ErrorInvalidRange };
            yield return new object[] { TerminalErrors.InvalidSessoinName, R.ErrorInvalidSessoinName };
            yield return new object[] { TerminalErrors.MissingDefaultPrompt, R.ErrorMissingDefaultPrompt };
            yield return new object[] { TerminalErrors.PortNotOpen, R.ErrorPortNotOpen };
            yield return new object[] { TerminalErrors.SetConnection, R.ErrorSetConnection };
            yield return new object[] { TerminalErrors.SessionNameUse, R.ErrorSessionNameUse };
            yield return new object[] { TerminalErrors.SessionNotFound, R.ErrorSessionNotFound };
            yield return new object[] { TerminalErrors.TerminalNotOpen, R.ErrorTerminalNotOpen };
            yield return new object[] { TerminalErrors.TextArrive, R.ErrorTextArrive };
            yield return new object[] { TerminalErrors.TextTerminal, R.ErrorTextTerminal };
            yield return new object[] { TerminalErrors.DefaultPrompt, R.ErrorDefaultPrompt };
            yield return new object[] { TerminalErrors.UnknownWrite, R.ErrorUnknownWrite };
            yield return new object[] { TerminalErrors.NullValue, R.ErrorNullValue };
        }

        [Theory]
        [MemberData(nameof(Raised))]
        public void EachHandledCodeIsRaisedWithItsMessage(TerminalErrors code, string message)
        {
            // The raised ActivityException's Code casts back to the same TerminalErrors value.
            var error = Assert.Throws<ActivityException>(() => new HandleException(code).ThrowException());
            Assert.Equal(code, (TerminalErrors)error.Code);
            Assert.Equal(message, error.Message);
        }

        [Theory]
        [InlineData(TerminalErrors.NoError)]
        [InlineData(TerminalErrors.FileAlreadyExists)]
        public void ACodeWithoutACaseRaisesNothing(TerminalErrors code)
        {
            // For these codes ThrowException returns normally, and the test passes simply by not
            // throwing.
            new HandleException(code).ThrowException();
        }
    }

    public class EnumAIDExtensionsTests
    {
        [Fact]
        public void ParametersAndLabelsComeFromTheMarkup()
        {
            // A member without markup for a parameter or label gives null, as ShowTerminal's
            // parameter and NoError's label do. GetAIDLabel gives a label for AID.Enter but null
            // for ASCII.Enter.
            Assert.Equal("hideterminal", ControlActions.HideTerminal.GetParameter());
            Assert.Null(ControlActions.ShowTerminal.GetParameter());
            Assert.Equal("1.5", StopBits.n1dot5.GetLabel());
            Assert.Equal("Entire screen", GetTextTypes.EntireScreen.GetLabel());
            Assert.Null(TerminalErrors.NoError.GetLabel());
            Assert.Equal("Enter", AID.Enter.GetAIDLabel());
            Assert.Null(ASCII.Enter.GetAIDLabel());
        }

        [Fact]
        public void LookupsFallBackToTheFirstMember()
        {
            // Ordinal 3 is the fourth member, VT100, and an out-of-range ordinal such as 42 falls
            // back to the first member, TTY. "VT220" matches under the default comparison but not
            // under Ordinal, which falls back to TTY. A null parameter yields ShowTerminal.
            Assert.Equal(Emulations.VT100, EnumAIDExtensions.GetFromOrdinal<Emulations>(3));
            Assert.Equal(Emulations.TTY, EnumAIDExtensions.GetFromOrdinal<Emulations>(42));
            Assert.Equal(Emulations.VT220, EnumAIDExtensions.GetFromParameter<Emulations>("VT220"));
            Assert.Equal(Emulations.TTY, EnumAIDExtensions.GetFromParameter<Emulations>("VT220", StringComparison.Ordinal));
            Assert.Equal(ControlActions.ShowTerminal, EnumAIDExtensions.GetFromParameter<ControlActions>(null));
            Assert.Equal(SSLTLSVersion.SSL3, EnumAIDExtensions.GetDefault<SSLTLSVersion>());
            Assert.True(Scopes.EntireScreen.IsFirst());
            Assert.False(Scopes.History.IsFirst());
        }

        [Fact]
        public void TheDictionaryHoldsTheSelectedValuesWithTheirLabels()
        {
            // Without a member list every Parities value is included with its label; with a list,
            // only the given members appear, in the order passed.
            IDictionary all = EnumAIDExtensions.ExtractAsDictionary(typeof(Parities));
            IDictionary some = EnumAIDExtensions.ExtractAsDictionary(typeof(TimeUnits), TimeUnits.seconds, TimeUnits.hours);

            Assert.Equal(3, all.Count);
            Assert.Equal("Even", all[Parities.Even]);
            Assert.Equal(new object[] { TimeUnits.seconds, TimeUnits.hours }, some.Keys.Cast<object>().ToArray());
        }

        [Fact]
        public void TheWalksStopWhereTheCallbackSays()
        {
            var seen = new List<object>();
            // The callback returns true to continue. Once two values are collected it returns
            // false, so the walk stops after TextAppear and TextDisappear.
            EnumAIDExtensions.EnumEnums(typeof(WaitFors), (value, field) => { seen.Add(value); return seen.Count < 2; });

            Assert.Equal(new object[] { WaitFors.TextAppear, WaitFors.TextDisappear }, seen.ToArray());
            // FindEnum returns the first member whose field satisfies the predicate and null when
            // none does; EnumerateEnum yields all seven WaitFors members.
            Assert.Equal(WaitFors.BlankScreen, EnumAIDExtensions.FindEnum(typeof(WaitFors), (value, field) => field.Name == "BlankScreen"));
            Assert.Null(EnumAIDExtensions.FindEnum(typeof(WaitFors), (value, field) => false));
            Assert.Equal(7, EnumAIDExtensions.EnumerateEnum(typeof(WaitFors)).Count());
        }
    }

    public class UtilitiesTests
    {
        [Fact]
        public void SshChoicesListEveryNameButNone()
        {
            // The authentication list gives the four method names without None, while the key
            // exchange list equals every name of the SshKeyExchangeAlgorithm enum in the same
            // order.
            Assert.Equal(new[] { "Password", "Gssapi", "Interactive", "PublicKey" }, Utilities.GeSshAuthenticationMethod().ToArray());
            Assert.Equal(Enum.GetNames(typeof(Rebex.Net.SshKeyExchangeAlgorithm)), Utilities.GetKeyExchangeAlgorithms().ToArray());
        }
    }
}
