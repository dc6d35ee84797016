/*
 * Lists two protocol versions with explicit values 2 and 3, each tagged with EnumMarkup pointing
 * at R.
 */
using BelveNex.Resources.Plugins.Terminal;

namespace BelveNex.Plugins.Terminal
{
    public enum SSLTLSVersion
    {
        [EnumMarkup(Parameter = nameof(SSL3), ResourceClass = typeof(R))]
        SSL3 = 2,

        [EnumMarkup(Parameter = nameof(TLS), ResourceClass = typeof(R))]
        TLS = 3
    }
}
