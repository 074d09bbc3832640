/*
 * Each test feeds compiler output text to a CompilerOutputParser built from a new Configuration's
 * default error patterns and per-experiment line overheads, as the job view builds it. The tests
 * check the items that come back. The experiment name selects how many lines are subtracted from
 * each reported line number, and the first pattern in the list that matches a line decides how the
 * line is read.
 */
using System;
using System.Collections;
using SyroBex;
using Xunit;

namespace ELLELIA.Tests
{
    /// <summary>
    /// The parser as the job view builds it: Configuration's default patterns and line overheads.
    /// </summary>
    public class CompilerOutputParserTests
    {
        static CompilerOutputItem[] Parse(string experiment, string output)
        {
            Configuration config = new Configuration("unused");
            return new CompilerOutputParser(config.ErrorPatterns, config.CodeLinesOverhead).Parse(experiment, "T1", output);
        }

        [Fact]
        public void MsNetErrorGivesFileLineColumnAndTicket()
        {
            CompilerOutputItem[] items = Parse("Hau den Lukas - Perform API", "a.cs(5,10): error CS1002: ; expected\n");
            Assert.Single(items);
            Assert.Equal(CompilerOutputItem.Type.Error, items[0].Kind);
            Assert.Equal("a.cs", items[0].Filename);
            Assert.Equal(5, items[0].Line);
            Assert.Equal(10, items[0].Column);
            Assert.Equal("error CS1002: ; expected", items[0].Message);
            Assert.Equal("T1", items[0].Ticket);
            Assert.Null(items[0].ExtraMessage);
        }

        [Fact]
        public void VisualCppErrorTakesTheIndentedNextLineAsExtra()
        {
            // With a null experiment the line numbers are kept. The message drops the "error C2664
            // :" prefix, and the indented line after it becomes ExtraMessage with its leading
            // spaces trimmed.
            CompilerOutputItem[] items = Parse(null,
                "foo.cpp(12) : error C2664: 'f' : cannot convert parameter 1\r\n        Types pointed to are unrelated\r\nfoo.cpp(20) : warning C4101: 'x' : unreferenced local variable\r\n");
            Assert.Equal(2, items.Length);
            Assert.Equal(CompilerOutputItem.Type.Error, items[0].Kind);
            Assert.Equal(12, items[0].Line);
            Assert.Equal("'f' : cannot convert parameter 1", items[0].Message);
            Assert.Equal("Types pointed to are unrelated", items[0].ExtraMessage);
            Assert.Equal(CompilerOutputItem.Type.Warning, items[1].Kind);
            Assert.Equal(20, items[1].Line);
        }

        [Fact]
        public void GccAndJavacStyleWithWarningAndSymbolLine()
        {
            // Lego Simulator subtracts one line: Test.java:4 gives 3 and main.c:8 gives 7. The
            // "symbol" line becomes the extra message, and the "location:" line yields no item of
            // its own, so there are two items.
            CompilerOutputItem[] items = Parse("Lego Simulator",
                "Test.java:4: cannot find symbol\nsymbol  : variable x\nlocation: class Test\nmain.c:8: warning: unused variable 'y'\n");
            Assert.Equal(2, items.Length);
            Assert.Equal(CompilerOutputItem.Type.Error, items[0].Kind);
            Assert.Equal("Test.java", items[0].Filename);
            Assert.Equal(3, items[0].Line);
            Assert.Equal("symbol  : variable x", items[0].ExtraMessage);
            Assert.Equal(CompilerOutputItem.Type.Warning, items[1].Kind);
            Assert.Equal("main.c", items[1].Filename);
            Assert.Equal(7, items[1].Line);
            Assert.Equal("unused variable 'y'", items[1].Message);
        }

        [Fact]
        public void ExperimentOverheadIsSubtractedAndUnknownExperimentsUseNone()
        {
            Assert.Equal(2, Parse("Pendulum", "a.cs(100,5): error CS0103: x")[0].Line);
            Assert.Equal(100, Parse("No such experiment", "a.cs(100,5): error CS0103: x")[0].Line);
        }

        [Fact]
        public void PatternMovedToTheTopWinsOverALaterMatch()
        {
            Configuration config = new Configuration("unused");
            // Inserted at index 0, this pattern is tried first. Its message group begins after
            // "error ", so the message loses that word, which the default pattern keeps.
            config.ErrorPatterns.Insert(0, new CompilerErrorPattern("Mine", "^(?<filename>[^(]+)\\((?<line>\\d+),(?<column>\\d+)\\): error (?<message>.+)$", "", ""));
            CompilerOutputItem[] items = new CompilerOutputParser(config.ErrorPatterns, config.CodeLinesOverhead).Parse(null, "T1", "a.cs(5,10): error CS1002: ; expected");
            Assert.Equal("CS1002: ; expected", items[0].Message);
        }

        [Fact]
        public void PatternEditedAfterItsExpressionWasBuiltMatchesTheNewExpression()
        {
            Configuration config = new Configuration("unused");
            ((CompilerErrorPattern)config.ErrorPatterns[0]).ErrorRegexp = "^(?<filename>\\w+)!(?<line>\\d+)$";
            CompilerOutputItem[] items = new CompilerOutputParser(config.ErrorPatterns, config.CodeLinesOverhead).Parse(null, "T1", "main!9");
            Assert.Single(items);
            Assert.Equal("main", items[0].Filename);
        }

        [Fact]
        public void UnmatchedLinesBadLineNumbersAndEmptyOutputGiveNoItems()
        {
            Assert.Empty(Parse("Pendulum", "Compilation failed: 1 error(s), 0 warnings\n"));
            // A line number too large for an int gives no item instead of an exception.
            Assert.Empty(Parse("Pendulum", "a.cs(99999999999,1): error CS1002: ; expected"));
            Assert.Empty(Parse("Pendulum", ""));
            // Null output is treated like empty output.
            Assert.Empty(Parse("Pendulum", null));
        }
    }
}
