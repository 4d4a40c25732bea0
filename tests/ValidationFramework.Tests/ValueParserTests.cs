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
            Assert.True(StandardValueParsers.Int32.ParseValue("123", out value));
            Assert.Equal(123, value);

            VP_Int32 parser = new VP_Int32(0, 10);
            Assert.False(parser.ParseValue("11", out value));
            Assert.Equal("Enter a whole number from 0 to 10.", parser.FormatErrorText);
        }
    }
}
