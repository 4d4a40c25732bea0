/*
 * Checks ValidateFormatAndUpdateModel for controls and for string keys. Valid text is parsed and
 * handed to the setter. Invalid text leaves the model unchanged, records a format error at class 0
 * and makes the call return false. The Ex variant also takes a getter and reports whether the
 * model value changed. A string-keyed error reaches the sink registered for its class only on
 * activation, and activation throws when no sink is registered.
 */
using System;
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ValidateFormatTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();

        [Fact]
        public void ControlTextUpdatesTheModelOrRecordsAFormatError()
        {
            TextBox textBox = new TextBox();
            // Valid text returns true and the setter stores the parsed 42.
            Assert.True(this.validator.Control.ValidateFormatAndUpdateModel("42", StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, textBox));
            Assert.Equal(42, this.model.Age);
            Assert.False(this.validator.General.HasErrors());

            // The failed parse leaves 42 in place; the error is recorded only at class 0, so class
            // 1 stays clear.
            Assert.False(this.validator.Control.ValidateFormatAndUpdateModel("abc", StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, textBox));
            Assert.Equal(42, this.model.Age);
            Assert.True(this.validator.General.HasErrors(this.model, TestModel.AgeHandle, (uint)ValidationErrorClasses.FormatError));
            Assert.False(this.validator.General.HasErrors(1));
        }

        [Fact]
        public void ExReportsWhetherTheModelValueChanged()
        {
            TextBox textBox = new TextBox();
            bool valueChanged;
            // Name starts as null, so storing "Ann" counts as a change.
            Assert.True(this.validator.Control.ValidateFormatAndUpdateModelEx("Ann", StandardValueParsers.String, v => this.model.Name = v, () => this.model.Name, this.model, TestModel.NameHandle, textBox, out valueChanged));
            Assert.True(valueChanged);
            Assert.Equal("Ann", this.model.Name);

            // The getter already returns "Ann", so the same text parses fine but valueChanged is
            // false.
            Assert.True(this.validator.Control.ValidateFormatAndUpdateModelEx("Ann", StandardValueParsers.String, v => this.model.Name = v, () => this.model.Name, this.model, TestModel.NameHandle, textBox, out valueChanged));
            Assert.False(valueChanged);
        }

        [Fact]
        public void StringKeyedFormatErrorReachesTheSinkOfItsClass()
        {
            RecordingSink sink = new RecordingSink();
            // Format errors are class 0, so the sink is registered for that class.
            this.validator.Universal.RegisterUniversalErrorProviderSinkForErrorClass((uint)ValidationErrorClasses.FormatError, sink);
            VP_Int32 parser = new VP_Int32(0, 150);

            Assert.False(this.validator.Universal.ValidateFormatAndUpdateModel("abc", parser, v => this.model.Age = v, this.model, TestModel.AgeHandle, "ageCell"));
            // The sink gets nothing before activation, even though the error is already recorded.
            Assert.Empty(sink.Errors);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            // The sink receives class 0 and the parser's FormatErrorText, which RecordingSink
            // stores as "0:" plus the text.
            Assert.Equal("0:" + parser.FormatErrorText, sink.Errors["ageCell"]);

            // After the reset, valid text writes 7 and leaves no entry in the sink.
            this.validator.General.Reset(true, true);
            Assert.True(this.validator.Universal.ValidateFormatAndUpdateModel("7", parser, v => this.model.Age = v, this.model, TestModel.AgeHandle, "ageCell"));
            Assert.Equal(7, this.model.Age);
            Assert.Empty(sink.Errors);
        }

        [Fact]
        public void StringKeyedErrorWithoutASinkThrowsOnActivation()
        {
            // Recording the string-keyed error works without a sink; only the later activation
            // throws, with a message naming the registration method.
            this.validator.Universal.ValidateFormatAndUpdateModel("abc", StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, "ageCell");
            ApplicationException e = Assert.Throws<ApplicationException>(() => this.validator.General.ActivateErrorProvidersForFormatAndModelErrors());
            Assert.Contains("RegisterUniversalErrorProviderSinkForErrorClass", e.Message);
        }

        [Fact]
        public void NullTextIsRejected()
        {
            // Null text is rejected with a message naming the parameter, unlike an unparsable
            // text, which only records a format error.
            ApplicationException e = Assert.Throws<ApplicationException>(() => this.validator.Control.ValidateFormatAndUpdateModel(null, StandardValueParsers.Int32, v => this.model.Age = v, this.model, TestModel.AgeHandle, new TextBox()));
            Assert.Contains("valueAsStringFromGUI mustn't be null", e.Message);
        }
    }
}
