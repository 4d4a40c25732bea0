/*
 * Checks how recorded errors reach ErrorProviders. Every validator gets its own providers for
 * classes 1 and 2 and a text box mapped to Age. An error appears only after activation, and only
 * on the provider of its class. Reset and ResetMapping take it off the box again. When several
 * errors meet on one box, the lowest class wins. Within one class, the result depth decides which
 * text is shown.
 */
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ErrorDisplayTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();
        private readonly TextBox textBox = new TextBox();
        private readonly ErrorProvider classOneProvider = new ErrorProvider();
        private readonly ErrorProvider classTwoProvider = new ErrorProvider();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with a fresh validator,
        /// fresh providers and this same mapping.
        /// </summary>
        public ErrorDisplayTests()
        {
            this.validator.General.RegisterErrorProviderForErrorClass(1, this.classOneProvider);
            this.validator.General.RegisterErrorProviderForErrorClass(2, this.classTwoProvider);
            this.validator.Control.StoreMapping(this.textBox, this.model, TestModel.AgeHandle);
        }

        [Fact]
        public void MappedErrorIsShownOnTheProviderOfItsClassUntilReset()
        {
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal("too old", this.classOneProvider.GetError(this.textBox));
            // The class-two provider stays empty: an error is set only on the provider of its own
            // class.
            Assert.Equal(string.Empty, this.classTwoProvider.GetError(this.textBox));

            // Reset also clears text already set on the provider, not only the recorded result.
            this.validator.General.Reset(true, true);
            Assert.Equal(string.Empty, this.classOneProvider.GetError(this.textBox));
            Assert.False(this.validator.General.HasErrors());
        }

        [Fact]
        public void ResetMappingStopsTheErrorFromReachingTheControl()
        {
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();

            // Without the mapping the box gets no error text on the next activation, although the
            // error itself stays recorded at class 1.
            this.validator.Control.ResetMapping();
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal(string.Empty, this.classOneProvider.GetError(this.textBox));
            Assert.True(this.validator.General.HasErrors(1));
        }

        [Fact]
        public void LowerClassWinsOverHigherClassOnOneControl()
        {
            // Name is mapped to the same control, so the control collects errors of both elements.
            this.validator.Control.StoreMapping(this.textBox, this.model, TestModel.NameHandle);
            // The class-two error is recorded first, so the winner comes from the class order and
            // not from the call order; the class-two provider is then left empty.
            this.validator.ResultCollector.SetErrorText(2, this.model, TestModel.AgeHandle, "class two");
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.NameHandle, "class one");
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();

            Assert.Equal("class one", this.classOneProvider.GetError(this.textBox));
            Assert.Equal(string.Empty, this.classTwoProvider.GetError(this.textBox));
        }

        /// <summary>
        /// Same element and class, two depths in either order: Strong wins over Weak and Unspec
        /// wins over Strong.
        /// </summary>
        [Theory]
        [InlineData(ValidationResultDepth.Weak, ValidationResultDepth.Strong, "Strong")]
        [InlineData(ValidationResultDepth.Strong, ValidationResultDepth.Weak, "Strong")]
        [InlineData(ValidationResultDepth.Strong, ValidationResultDepth.Unspec, "Unspec")]
        [InlineData(ValidationResultDepth.Unspec, ValidationResultDepth.Strong, "Unspec")]
        public void AtOneClassTheDepthDecidesWhichErrorIsShown(ValidationResultDepth first, ValidationResultDepth second, string shown)
        {
            // The text is the depth's name, so the shown text tells which of the two calls won.
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, first.ToString(), first);
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, second.ToString(), second);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();

            Assert.Equal(shown, this.classOneProvider.GetError(this.textBox));
        }
    }
}
