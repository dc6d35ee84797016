/*
 * Names the option sets a terminal plugin works with: emulation kinds, control actions, wait
 * conditions and scopes, text-capture choices, serial-line settings, prompt waiting and time
 * units. All members, except those of EmulatorType, carry an EnumMarkup attribute tying them to
 * the resource class R, and most also give a Parameter string. No member sets an explicit value,
 * so each enum numbers its members from 0 in the order they are declared.
 */
using System;
using BelveNex.Plugins;
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal
{
	/// <summary>
	/// The eight members run from TTY = 0 to TN5250 = 7, so inserting or reordering a member shifts
	/// the numeric value of every later one.
	/// </summary>
	public enum Emulations
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "tty")] TTY,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "ansi")] ANSI,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "vt52")] VT52,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "vt100")] VT100,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "vt220")] VT220,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "vt320")] VT320,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "tn3270")] TN3270,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "tn5250")] TN5250
	}

	/// <summary>
	/// EmulatorType is the only enum here whose members carry no EnumMarkup attribute.
	/// </summary>
	public enum EmulatorType
	{
		Rebex,
		Cybele
	}

	public enum ControlActions
	{
		/// <summary>
		/// ShowTerminal, value 0, is the only control action whose markup sets no Parameter.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R))] ShowTerminal,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "hideterminal")] HideTerminal,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "clearterminal")] ClearTerminal,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "setcursorposition")] SetCursor,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "getcursorposition")] GetCursor
	}

	public enum WaitFors
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "text")] TextAppear,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "notext")] TextDisappear,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "cursorin")] CursorMovedto,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "cursorout")] CursorMovedOutof,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "blankscreen")] BlankScreen,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "noblankscreen")] ScreenContainText,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "defaultprompt")] DefaultPrompt
	}
	/// <summary>
	/// NewTextScreen here and Scopes.NewTextScreen below both use the Parameter "inline", while the
	/// other members of the two enums use different strings.
	/// </summary>
	public enum WaitScopes
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "anywhere")] Anywhere,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "inline")] NewTextScreen
	}

	public enum GetTextTypes
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "currentline")] CurrentLine,
		/// <summary>
		/// EntireScreen is the only GetTextTypes member with no Parameter on its markup.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R))] EntireScreen,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "line")] SpecificLine,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "range")] Range,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "history")] History
	}

	public enum Scopes
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "entire_screen")] EntireScreen,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "inline")] NewTextScreen,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "entire_session")] History
	}
	/// <summary>
	/// The six members line up with Emulations from TTY through VT320, with equal values 0 to 5,
	/// and have no counterpart for TN3270 or TN5250.
	/// </summary>
	public enum TerminalNames
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_tty")] TerminalNameTTY,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_ansi")] TerminalNameANSI,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_vt52")] TerminalNameVT52,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_vt100")] TerminalNameVT100,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_vt220")] TerminalNameVT220,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "terminalname_vt320")] TerminalNameVT320
	}

	/// <summary>
	/// The integer value is a position, not the bit count: five is 0 and eight is 3, so the count
	/// itself appears only in the Parameter text.
	/// </summary>
	public enum DataBits
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "5")] five,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "6")] six,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "7")] seven,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "8")] eight
	}
	/// <summary>
	/// Casting a member to int gives its position, not the rate: n110 is 0 and n9600 is 5, and the
	/// rate exists only as the Parameter string.
	/// </summary>
	public enum BaudRates
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "110")] n110,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "300")] n300,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "1200")] n1200,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "2400")] n2400,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "4800")] n4800,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "9600")] n9600,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "19200")] n19200,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "38400")] n38400,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "57600")] n57600,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "115200")] n115200,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "230400")] n230400,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "460800")] n460800,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "921600")] n921600
	}

	public enum Parities
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "none")] None,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "odd")] Odd,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "even")] Even
	}

	public enum StopBits
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "1")] n1,
		/// <summary>
		/// n1dot5 has the integer value 1, and its Parameter "1.5" holds the fractional stop-bit
		/// count, which an identifier cannot contain.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "1.5")] n1dot5,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "2")] n2
	}

	public enum FlowControls
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "none")] None,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "hardware")] Hardware,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "software")] Software
	}

	public enum PromptWaitTypes
	{
		/// <summary>
		/// DoNotWaitPrompt is 0, so it is the value of an unassigned field of this type, and it
		/// sets no Parameter.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R))] DoNotWaitPrompt,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "before")] BeforeText,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "after")] AfterText,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "both")] BeforeandAfterText,		
	}

	public enum TimeUnits
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "milliseconds")] milliseconds,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "seconds")] seconds,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "minutes")] minutes,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "hours")] hours
	}
}
