/*
 * Gives each terminal error condition a fixed integer code.
 */
namespace BelveNex.Plugins.Terminal
{
	public enum TerminalErrors
	{
		/// <summary>
		/// NoError is 0, so default(TerminalErrors) equals NoError, and every other value is set
		/// explicitly, so reordering members keeps each code.
		/// </summary>
		NoError = 0,
		ActionNotSupported = 18999,
		SessionNameUse = 15879,
		InvalidSessoinName = 15885,
		PortNotOpen	= 15886,
		MissingDefaultPrompt = 16240,
		DefaultPrompt = 200000,
		InvalidRange = 300000,
		SetConnection	= 16241,
		TerminalNotOpen = 16242,
		SessionNotFound			= 15900,		
		TextTerminal				= 15901,
		UnknownWrite					= 15903,
		TextArrive				= 15917,
		NullValue				= 15918,
		GetText			= 15919,
		CursorMoveTo			= 15920,
		CursorMoveOut		= 15921,
		TNConfiguration		=15922,
		LicenseLimitReached = 15923,
		InvalidHostName = 15924,
		AuthenticationFail = 15925,
		FileAlreadyExists = 15926,
		FailCreateLog = 15927,
		GetCursor= 15928
	}
}
