/*
 * Defines the terminal choices for 5250 and 3270 sessions. Each member carries EnumMarkup with
 * Parameter set through nameof to the member's own name and ResourceClass set to R, so renaming a
 * member also changes its Parameter string.
 */
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal
{
    /// <summary>
    /// No member has an explicit value, so members are numbered from 0 in declaration order;
    /// reordering or inserting members changes the numbers of existing ones.
    /// </summary>
    public enum TerminalTypes5250
    {
        [EnumMarkup(Parameter = nameof(IBM3179m2), ResourceClass = typeof(R))]
        IBM3179m2,
        [EnumMarkup(Parameter = nameof(IBM3477mFC), ResourceClass = typeof(R))]
        IBM3477mFC,
        [EnumMarkup(Parameter = nameof(IBM3180m2), ResourceClass = typeof(R))]
        IBM3180m2,
        [EnumMarkup(Parameter = nameof(IBM3477mFG), ResourceClass = typeof(R))]
        IBM3477mFG,
        [EnumMarkup(Parameter = nameof(IBM3196mA1), ResourceClass = typeof(R))]
        IBM3196mA1,
        [EnumMarkup(Parameter = nameof(IBM5292m2), ResourceClass = typeof(R))]
        IBM5292m2,
        [EnumMarkup(Parameter = nameof(IBM5291m1), ResourceClass = typeof(R))]
        IBM5291m1,
        [EnumMarkup(Parameter = nameof(IBM5251m11), ResourceClass = typeof(R))]
        IBM5251m11,
    }

    /// <summary>
    /// Eight members take implicit values 0 to 7 by position, each name followed by the same name
    /// with an E suffix.
    /// </summary>
    public enum TerminalTypes3270
    {
        [EnumMarkup(Parameter = nameof(IBM3278m2), ResourceClass = typeof(R))]
        IBM3278m2,
        [EnumMarkup(Parameter = nameof(IBM3278m2E), ResourceClass = typeof(R))]
        IBM3278m2E,
        [EnumMarkup(Parameter = nameof(IBM3278m3), ResourceClass = typeof(R))]
        IBM3278m3,
        [EnumMarkup(Parameter = nameof(IBM3278m3E), ResourceClass = typeof(R))]
        IBM3278m3E,
        [EnumMarkup(Parameter = nameof(IBM3278m4), ResourceClass = typeof(R))]
        IBM3278m4,
        [EnumMarkup(Parameter = nameof(IBM3278m4E), ResourceClass = typeof(R))]
        IBM3278m4E,
        [EnumMarkup(Parameter = nameof(IBM3278m5), ResourceClass = typeof(R))]
        IBM3278m5,
        [EnumMarkup(Parameter = nameof(IBM3278m5E), ResourceClass = typeof(R))]
        IBM3278m5E
    }
}
