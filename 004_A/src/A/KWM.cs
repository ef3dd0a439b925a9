/*
 * Holds read-only strings, each computed once at type initialization by passing a literal through
 * Shift, plus two double constants. Many literals are empty and so yield empty strings, IL is null
 * because Shift passes null through, and FL, YL and KL are stored exactly as written. M(string)
 * has an empty body and does nothing with its argument.
 */
namespace A
{
    using System.Text;

    internal static class KWM
    {
        /// <summary>
        /// Field initializers run in textual order, but each only calls the static Shift, so that
        /// order does not affect any value.
        /// </summary>
        internal readonly static string O = Shift("");
        internal readonly static string T = Shift("");
        internal readonly static string S = Shift("");
        internal readonly static string U = Shift("");
        internal readonly static string J = Shift("");
        internal readonly static string Z = Shift("");
        internal readonly static string Q = Shift("");
        internal readonly static string F = Shift("");
        internal readonly static string K = Shift("");
        internal readonly static string I = Shift("Mn khbdmrd ehkd entmc!");
        internal readonly static string D = Shift("");
        internal readonly static string G = Shift("");
        internal readonly static string P = Shift("Xntq khbdmrd hr mns uzkhc enq sgd cnlzhm {9}. Zkknvdc cnlzhm(r): {0}.");
        internal readonly static string V = Shift("");
        internal readonly static string R = Shift("xEhkdr.MDS {9} Cdudknodq Khbdmrd");
        internal readonly static string H = Shift("Xntq xEhkdr.MDS khbdmrd gzr dwohqdc.");
        internal readonly static string W = Shift("Khbdmrd hr uzkhc. {9} {0} qdlzhmhmf.");
        internal readonly static string NM = Shift("");
        internal readonly static string MM = Shift("Khbdmrd hr mns uzkhc enq sghr udqrhnm ne xEhkdr.MDS. Rtarbqhoshnm dwohqdc");
        internal readonly static string LM = Shift("");
        internal readonly static string OM = Shift("");
        internal readonly static string EM = Shift("");
        internal readonly static string TM = Shift("xEhkdr.MDS");
        internal readonly static string SM = Shift("");
        internal readonly static string UM = Shift("");
        internal readonly static string JM = Shift("");
        internal readonly static string ZM = Shift("");
        internal readonly static string QM = Shift("jdx");
        internal readonly static string FM = Shift("");
        internal readonly static string YM = Shift("");
        internal readonly static string KM = Shift("dwohqdr");
        internal readonly static string IM = Shift("czxr");
        internal readonly static string DM = Shift("czx");
        internal readonly static string GM = Shift("");
        internal readonly static string AM = Shift("czsd");
        internal readonly static string PM = Shift("rtarbqhoshnm");
        internal readonly static string VM = Shift("sxod");
        internal readonly static string BM = Shift("");
        internal readonly static string CM = Shift("");
        internal readonly static string RM = Shift("");
        internal readonly static string XM = Shift("oqnidbs");
        internal readonly static string HM = Shift("");
        internal readonly static string WM = Shift("duzk");
        internal readonly static string NL = Shift("rhsd");
        internal readonly static string ML = Shift("");
        internal readonly static string LL = Shift("");
        internal readonly static string OL = Shift("");
        internal readonly static string EL = Shift("");
        internal readonly static string TL = Shift("xVnqjr.xEhkdrMDS.CdudknoldmsKhbdmrd.wlk");
        internal readonly static string SL = Shift("");
        internal readonly static string UL = Shift("sgqnv mdv Dqqnq(\"{9}\");");
        internal readonly static string JL = Shift("");
        internal readonly static string ZL = Shift("");
        internal readonly static string QL = Shift("");
        /// <summary>
        /// These three are assigned verbatim, so Shift's substitution does not apply to them.
        /// </summary>
        internal readonly static string FL = "I|l:Bg4CC6H\'*,ins\"o-&<{aB)[*ov";
        internal readonly static string YL = "AQAB";
        internal readonly static string KL = "zbSvDaKxF4UjMG+Dzb6lcakDs3uWzrB3pVwb640BqXXZH+enrAocqE4oW4rQR5YGd9Ld3OTjDGkGjF7WEeyzcw==";
        /// <summary>
        /// Shift(null) returns null, so IL is null rather than an empty string.
        /// </summary>
        internal readonly static string IL = Shift(null);
        internal readonly static string DL = Shift("");
        internal readonly static string GL = Shift("91/19/1904");
        internal const double ss = 1.1;
        internal const double st = 4.4;
        /// <summary>
        /// Replaces each ASCII letter and digit with the next one in its range, wrapping 9 to 0, Z
        /// to A and z to a; all other characters, including spaces, punctuation and braces, are
        /// copied unchanged, so the length is preserved. For example "az9" becomes "ba0". Null
        /// input returns null.
        /// </summary>
        private static string Shift(string text)
        {
            if (text != null)
            {
                // Capacity equals the input length because exactly one character is written per
                // input character.
                StringBuilder result = new StringBuilder(text.Length);
                int index = 0;
                while (index < text.Length)
                {
                    char c = text[index];
                    // The range tests below exclude the wrap characters 9, Z and z, so each
                    // character matches exactly one branch.
                    if (c == '9')
                    {
                        result.Append('0');
                    }
                    else if (c >= '0' && c < '9')
                    {
                        result.Append((char)(c + 1));
                    }
                    else if (c == 'Z')
                    {
                        result.Append('A');
                    }
                    else if (c == 'z')
                    {
                        result.Append('a');
                    }
                    else if (c >= 'A' && c < 'Z')
                    {
                        result.Append((char)(c + 1));
                    }
                    else if (c >= 'a' && c < 'z')
                    {
                        result.Append((char)(c + 1));
                    }
                    else
                    {
                        result.Append(c);
                    }
                    index++;
                }
                return result.ToString();
            }
            return null;
        }
    

        /// <summary>
        /// Empty body: calls have no effect.
        /// </summary>
        internal static void M(string M)
        {
        }
    }
}
