/*
 * Holds up to three regular expressions that turn one line of compiler output into a
 * CompilerOutputItem. Match tries the warning expression first and then the error expression, and
 * builds the item from the named groups filename, line, column and message. MatchExtra takes the
 * "extra" group from a follow-up line. Only the expression strings are serialized state. The
 * compiled Regex objects are a cache: CompileRegexps fills it lazily and is called first by both
 * match methods, and each setter empties it.
 */
using System;
using System.Text.RegularExpressions;

namespace SyroBex
{
    /// <summary>
    /// represents a pattern for parsing compiler output
    /// </summary>
    [Serializable]
    public class CompilerErrorPattern
    {
        private String name;
        private String errorRegexp;
        private String warningRegexp;
        private String extraLineRegexp;

        public String Name 
        {
            get { return name; }
            set { name = value; }
        }
        public String ErrorRegexp
        {
            get { return errorRegexp; }
            // An invalid new expression is not rejected here; it throws only when the next Match
            // or MatchExtra compiles it.
            set { errorRegexp = value; error = null; }
        }
        public String WarningRegexp
        {
            get { return warningRegexp; }
            set { warningRegexp = value; warning = null; }
        }
        public String ExtraLineRegexp
        {
            get { return extraLineRegexp; }
            set { extraLineRegexp = value; extraLine = null; }
        }

        /// <summary>
        /// Not serialized, so after deserialization these are null and are rebuilt from the strings
        /// on first use.
        /// </summary>
        [NonSerialized]
        private Regex error = null;
        [NonSerialized]
        private Regex warning = null;
        [NonSerialized]
        private Regex extraLine = null;

        /// <summary>
        /// Copies only the strings. The Regex cache stays null until the first Match or MatchExtra
        /// call.
        /// </summary>
        public CompilerErrorPattern(CompilerErrorPattern cep)
        {
            this.name = cep.name;
            this.errorRegexp = cep.errorRegexp;
            this.warningRegexp = cep.warningRegexp;
            this.extraLineRegexp = cep.extraLineRegexp;
        }

        public CompilerErrorPattern(String name, String errorRegexp, String warningRegexp, String extraLineRegexp)
        {
            this.name = name;
            this.errorRegexp = errorRegexp;
            this.warningRegexp = warningRegexp;
            this.extraLineRegexp = extraLineRegexp;
            // Compiling right away means an invalid expression throws from this constructor.
            CompileRegexps();
        }
        /// <summary>
        /// A null or empty string leaves that expression null, which turns off that kind of match.
        /// Each expression is built once; setting its string drops it, so it is built anew.
        /// </summary>
        private void CompileRegexps()
        {
            if (error == null)
                if (errorRegexp != null && errorRegexp != "")
                    error = new Regex(errorRegexp);
            if (warning == null)
                if (warningRegexp != null && warningRegexp != "")
                    warning = new Regex(warningRegexp);
            if (extraLine == null)
                if (extraLineRegexp != null && extraLineRegexp != "")
                    extraLine = new Regex(extraLineRegexp);
        }
        public CompilerOutputItem Match(String line)
        {
            CompileRegexps();
            Match match = null;
            Boolean matched = false;

            // Warning is tested before error, so a line that both accept becomes a warning. Under
            // the Generic pattern, for example, "a.c:3: warning: x" matches both expressions.
            if (warning != null)
            {
                match = warning.Match(line);
                matched = match.Success;
            }
            if (matched)
                return createItemFromMatch(match, CompilerOutputItem.Type.Warning);
            if (error != null)
            {
                match = error.Match(line);
                matched = match.Success;
            }
            if (matched)
                return createItemFromMatch(match, CompilerOutputItem.Type.Error);

            // Null when neither expression matches, or when createItemFromMatch rejects the match.
            return null;
        }
        private CompilerOutputItem createItemFromMatch(Match match, CompilerOutputItem.Type itemType)
        {
            // A group that the expression lacks, or that took no part in the match, yields an
            // empty string.
            String filename = match.Groups["filename"].Value;
            String strLine = match.Groups["line"].Value;
            String strColumn = match.Groups["column"].Value;
            String message = match.Groups["message"].Value;

            int line = 0;
            int column = 0;
            try
            {
                // The line group is mandatory. If it is empty, non-numeric or beyond Int32 range,
                // the whole match is dropped and Match returns null.
                line = System.Convert.ToInt32(strLine);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
            // Column is optional. If it is missing or unreadable, it stays 0 and the item is still
            // built.
            if (strColumn != "")
            {
                try
                {
                    column = System.Convert.ToInt32(strColumn);
                }
                catch (FormatException)
                {
                    column = 0;
                }
                catch (OverflowException)
                {
                    column = 0;
                }
            }
            return new CompilerOutputItem(itemType, filename, line, column, message);
        }
        public String MatchExtra(String line)
        {
            CompileRegexps();
            if (extraLine != null)
            {
                Match match = extraLine.Match(line);
                if (match.Success)
                    return match.Groups["extra"].Value;
                else
                    return null;
            }
            return null;
        }
    }
}
