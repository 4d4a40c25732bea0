/*
 * Checks the value parsers on their own. ParseValue returns whether the text was accepted and
 * hands the parsed value out. FormatErrorText describes the accepted input, naming the bounds or
 * strings the parser was set up with.
 */
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ValueParserTests
    {
        [Fact]
        public void Int32ParsesTextAndRejectsOutOfRangeWithResourceMessage()
        {
            int value;
            // The standard Int32 parser accepts plain decimal text, here 123.
            Assert.True(StandardValueParsers.Int32.ParseValue("123", out value));
            Assert.Equal(123, value);

            VP_Int32 parser = new VP_Int32(0, 10);
            // 11 is above the maximum of 10, and the message names both bounds.
            Assert.False(parser.ParseValue("11", out value));
            Assert.Equal("Enter a whole number from 0 to 10.", parser.FormatErrorText);
        }

        [Fact]
        public void HexParsersAcceptTextWithAndWithoutPrefixWithinTheirRange()
        {
            // The range is 0 to 127. "0x1F" and "1f" both give 31, so the prefix is optional and
            // lowercase digits are read; "0x80" is 128 and falls outside; a bare "0x" has no
            // digits.
            VP_UInt8_Hex parser = new VP_UInt8_Hex(0, 0x7F);
            byte value;
            Assert.True(parser.ParseValue("0x1F", out value));
            Assert.Equal(31, value);
            Assert.True(parser.ParseValue("1f", out value));
            Assert.Equal(31, value);
            Assert.False(parser.ParseValue("0x80", out value));
            Assert.False(parser.ParseValue("0x", out value));
            Assert.Equal("Enter a hexadecimal number from 0x0 to 0x7F.", parser.FormatErrorText);

            ulong wide;
            // An uppercase "0X" prefix is accepted, and 16 F digits parse to the full 64-bit
            // maximum.
            Assert.True(StandardValueParsers.UInt64_Hex.ParseValue("0XFFFFFFFFFFFFFFFF", out wide));
            Assert.Equal(ulong.MaxValue, wide);
        }

        [Fact]
        public void BooleanAcceptsOnlyItsOwnStringsAndNamesThemInTheMessage()
        {
            VP_Boolean parser = new VP_Boolean();
            // Only the two set strings are accepted, so "True" fails, and the message names "yes"
            // and "no".
            parser.StringForTrue = "yes";
            parser.StringForFalse = "no";
            bool value;
            Assert.True(parser.ParseValue("yes", out value));
            Assert.True(value);
            Assert.True(parser.ParseValue("no", out value));
            Assert.False(value);
            Assert.False(parser.ParseValue("True", out value));
            Assert.Equal("Enter yes or no.", parser.FormatErrorText);
        }

        [Fact]
        public void DoubleWithRangeCheckHonoursExcludedAndUncheckedBounds()
        {
            // With these arguments, 0 is accepted while 10 and -1 are rejected, as the message
            // states.
            VP_DoubleWithRangeCheck parser = new VP_DoubleWithRangeCheck(0, 10, true, false);
            double value;
            Assert.True(parser.ParseValue("0", out value));
            Assert.False(parser.ParseValue("10", out value));
            Assert.False(parser.ParseValue("-1", out value));
            Assert.Equal("Enter a number greater than or equal to 0 and less than 10.", parser.FormatErrorText);

            // With these arguments only the lower bound is checked and it is excluded: 0 fails
            // while 1000 passes.
            VP_DoubleWithRangeCheck minOnly = new VP_DoubleWithRangeCheck(0, 10, false, true, true, false);
            Assert.False(minOnly.ParseValue("0", out value));
            Assert.True(minOnly.ParseValue("1000", out value));
            Assert.Equal("Enter a number greater than 0.", minOnly.FormatErrorText);
        }
    }
}
