/*
 * Turns the names of the Rebex SSH key-exchange and authentication-method enums into string
 * sequences; both methods use yield, so each enumeration re-reads the enum names.
 */
using System;
using System.Collections.Generic;
using Rebex.Net;

namespace BelveNex.Plugins.Terminal.Core
{
    public class Utilities
    {
        public static IEnumerable<string> GetKeyExchangeAlgorithms()
        {
            foreach (string item in Enum.GetNames(typeof(SshKeyExchangeAlgorithm)))
            {
                yield return item;
            }
        }
        
        public static IEnumerable<string> GeSshAuthenticationMethod()
        {
            foreach (string item in Enum.GetNames(typeof(SshAuthenticationMethod)))
            {
                // Skips the name that matches None's string form, so callers get every
                // authentication method except None.
                if (!item.Equals(SshAuthenticationMethod.None.ToString()))
                {
                    yield return item;
                }
            }
        }
    }
}
