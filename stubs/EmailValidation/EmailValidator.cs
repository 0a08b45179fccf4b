// Stand-in for the EmailValidation package: checks an e-mail address's form (RFC 5321/5322 local part and
// domain rules); it does not look the domain up.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace EmailValidation
{
    public static class EmailValidator
    {
        private const string AtomSymbols = "!#$%&'*+-/=?^_`{|}~";

        /// <summary>
        /// A domain of one label ("user@localhost") needs allowTopLevelDomains; letters beyond ASCII need
        /// allowInternational.
        /// </summary>
        public static bool Validate(string email, bool allowTopLevelDomains = false, bool allowInternational = false)
        {
            if (email == null)
                throw new ArgumentNullException(nameof(email));

            // A domain never holds '@', so the last one splits the address even when a quoted local part has one.
            int at = email.LastIndexOf('@');
            if (at <= 0 || at > 64)
                return false;

            return IsLocalPart(email.Substring(0, at), allowInternational)
                && IsDomain(email.Substring(at + 1), allowTopLevelDomains, allowInternational);
        }

        /// <summary>
        /// Dot-separated atoms, or a quoted string where '\' escapes the next character.
        /// </summary>
        private static bool IsLocalPart(string local, bool international)
        {
            if (local.Length > 1 && local[0] == '"' && local[local.Length - 1] == '"')
            {
                for (int i = 1; i < local.Length - 1; i++)
                {
                    char c = local[i];
                    if (c == '\\')
                    {
                        if (++i == local.Length - 1)
                            return false;
                    }
                    else if (c == '"' || c < ' ' || c == 127 || (c > 127 && !international))
                    {
                        return false;
                    }
                }
                return true;
            }

            return local.Split('.').All(atom => atom.Length > 0
                && atom.All(c => c < 128 ? char.IsLetterOrDigit(c) || AtomSymbols.IndexOf(c) >= 0 : international));
        }

        /// <summary>
        /// Host name labels of letters, digits and inner hyphens (the last not all digits), or an address
        /// literal: [1.2.3.4] or [IPv6:...].
        /// </summary>
        private static bool IsDomain(string domain, bool allowTopLevelDomains, bool international)
        {
            if (domain.Length > 2 && domain[0] == '[' && domain[domain.Length - 1] == ']')
            {
                var literal = domain.Substring(1, domain.Length - 2);
                if (literal.StartsWith("IPv6:"))
                    return IPAddress.TryParse(literal.Substring(5), out var v6) && v6.AddressFamily == AddressFamily.InterNetworkV6;

                return literal.Split('.').Length == 4 && IPAddress.TryParse(literal, out var v4) && v4.AddressFamily == AddressFamily.InterNetwork;
            }

            var labels = domain.Split('.');
            return domain.Length <= 255
                && (labels.Length > 1 || allowTopLevelDomains)
                && !labels.Last().All(char.IsDigit)
                && labels.All(label => label.Length > 0 && label.Length <= 63 && label[0] != '-' && label[label.Length - 1] != '-'
                    && label.All(c => c < 128 ? char.IsLetterOrDigit(c) || c == '-' : international));
        }
    }
}
