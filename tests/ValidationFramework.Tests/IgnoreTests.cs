/*
 * Checks the two ignore lists. An ignored control makes format validation a no-op that returns
 * true without parsing, writing the model or recording an error, and its errors are not shown. An
 * ignored model element hides its recorded errors from display and queries until ResetIgnoreList
 * is called. A model element also counts as ignored once every control mapped to it is ignored,
 * unless the caller sets it explicitly.
 */
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class IgnoreTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();
        private readonly TextBox textBox = new TextBox();
        private readonly ErrorProvider errorProvider = new ErrorProvider();

        public IgnoreTests()
        {
            this.validator.General.RegisterErrorProviderForErrorClass(1, this.errorProvider);
        }

        [Fact]
        public void IgnoredControlIsNeitherParsedNorWrittenNorShown()
        {
            // A preset of 5 lets the test show that neither call below writes the model.
            this.model.Age = 5;
            this.validator.Control.IgnoreGUIElement(this.textBox, true);
            // "abc" would normally be a format error, yet the ignored box makes the call return
            // true.
            Assert.True(this.validator.Control.ValidateFormatAndUpdateModel("abc", StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, this.textBox));
            // Valid text is not written either: Age stays 5.
            Assert.True(this.validator.Control.ValidateFormatAndUpdateModel("9", StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, this.textBox));
            Assert.Equal(5, this.model.Age);
            Assert.False(this.validator.General.HasErrors());

            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal(string.Empty, this.errorProvider.GetError(this.textBox));
            Assert.False(this.validator.Control.HasErrors(this.textBox));
        }

        [Fact]
        public void IgnoredModelElementIsHiddenUntilTheIgnoreListIsReset()
        {
            this.validator.Control.StoreMapping(this.textBox, this.model, TestModel.AgeHandle);
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");
            // The ignore is set after the error is recorded and still hides it; the error itself
            // is kept.
            this.validator.General.IgnoreModelElement(this.model, TestModel.AgeHandle, true);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal(string.Empty, this.errorProvider.GetError(this.textBox));
            Assert.False(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));
            Assert.False(this.validator.Control.HasErrors(this.textBox));

            // After the reset the same recorded error shows again on the next activation, without
            // being recorded anew.
            this.validator.General.ResetIgnoreList();
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal("too old", this.errorProvider.GetError(this.textBox));
        }

        [Fact]
        public void ModelElementIsIgnoredOnlyWhenAllItsControlsAreUnlessSetExplicitly()
        {
            TextBox otherTextBox = new TextBox();
            this.validator.Control.StoreMapping(this.textBox, this.model, TestModel.AgeHandle);
            this.validator.Control.StoreMapping(otherTextBox, this.model, TestModel.AgeHandle);
            this.validator.ResultCollector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");

            // Only one of the two boxes mapped to Age is ignored, so the error still shows on the
            // other box and the element still has errors.
            this.validator.Control.IgnoreGUIElement(this.textBox, true);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal(string.Empty, this.errorProvider.GetError(this.textBox));
            Assert.Equal("too old", this.errorProvider.GetError(otherTextBox));
            Assert.True(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));

            // Now every mapped box is ignored, so the element counts as ignored and reports no
            // errors.
            this.validator.Control.IgnoreGUIElement(otherTextBox, true);
            Assert.False(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));

            // An explicit false for the element overrides the ignore that came from its boxes.
            this.validator.General.IgnoreModelElement(this.model, TestModel.AgeHandle, false);
            Assert.True(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));
        }
    }
}
