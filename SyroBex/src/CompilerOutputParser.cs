using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace SyroBex
{
    /// <summary>
    /// this class parses the compiler output of the compile server using CompilerErrorPatterns
    /// </summary>
    public class CompilerOutputParser
    {
        ArrayList patterns;
        Hashtable codeLinesOverhead;

        /// <summary>
        /// patterns must hold only CompilerErrorPattern objects. codeLinesOverhead maps experiment
        /// names to boxed ints.
        /// </summary>
        public CompilerOutputParser(ArrayList patterns, Hashtable codeLinesOverhead)
        {
            this.patterns = patterns;
            this.codeLinesOverhead = codeLinesOverhead;
        }
        /// <summary>
        /// Parse returns a list of CompilerOutputItems from the output of a compilation process.
        /// </summary>
        /// <param name="experiment">name of the experiment the file belongs to</param>
        /// <param name="ticket">the ticket id the job linked to the file had</param>
        /// <param name="output">the output of a compile process</param>
        /// <returns>a list of CompilerOutputItems</returns>
        public CompilerOutputItem[] Parse(String experiment, String ticket, String output)
        {
            ArrayList items = new ArrayList();
            int overhead;
            String[] lines;
            Regex r;
            // get the number of lines the ELLELIA concats to the beginning of sent code 
            try
            {
                // Any failed lookup falls back to 0. A missing key unboxes null, a non-int value
                // fails the cast, and a null experiment is rejected by the Hashtable; each of
                // these is a SystemException.
                overhead = (int)codeLinesOverhead[experiment];
            }
            catch (SystemException)
            {
                overhead = 0;
            }
            // because of compatibility to MS .NET and Unix Compilers the spitlines are used
            if (output == null || output == "")
                return new CompilerOutputItem[0];
            // Splits on "\r\n" only if it occurs somewhere in the output. Otherwise it splits on
            // '\n', and a lone '\r' stays in the line.
            if (output.IndexOf("\r\n") >= 0)
            {
                r = new Regex("\r\n");
                lines = r.Split(output);
            }
            else
                lines = output.Split('\n');

            // cur holds the last matched item for one more line, so the next line can be attached
            // to it as its extra message.
            CompilerErrorPattern cep = null;
            CompilerOutputItem cur = null;
            // compute the lists
            foreach (String it_line in lines)
            {
                // test if there is an extra line to an error/warning the last time
                if (cur != null)
                {
                    String extraLine = null;
                    if (cep != null)
                    {
                        // A line that is itself an error or warning is never taken as an extra
                        // line. The pending item is added, and the line is matched again below.
                        if (cep.Match(it_line) == null)
                            extraLine = cep.MatchExtra(it_line);
                    }
                    if (extraLine != null)
                    {
                        cur.ExtraMessage = extraLine;
                        cur.Line = cur.Line - overhead;
                        cur.Ticket = ticket;
                        items.Add(cur);
                        cep = null;
                        cur = null;
                        // The extra line is used up and is not tested as a new item.
                        continue;
                    }
                    // add the preceeding error/warning to the list
                    cur.Line = cur.Line - overhead;
                    cur.Ticket = ticket;
                    items.Add(cur);
                    cep = null;
                    cur = null;
                }
                // The patterns are tried in the order of ErrorPatterns, and the first one that
                // matches wins.
                foreach (CompilerErrorPattern cep_it in patterns)
                {
                    CompilerOutputItem coi = cep_it.Match(it_line);
                    if (coi != null)
                    {
                        cep = cep_it;
                        // save current line to compare with extra line in the next iteration
                        cur = coi;
                        break;
                    }
                }
            }
            // if there is still a item in cur just add it
            if (cur != null)
            {
                cur.Line = cur.Line - overhead;
                cur.Ticket = ticket;
                items.Add(cur);
            }
            return (CompilerOutputItem[])items.ToArray(typeof(CompilerOutputItem));
        }
    }
}
