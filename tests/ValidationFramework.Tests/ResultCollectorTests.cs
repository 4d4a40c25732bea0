/*
 * Uses the result collector interface on its own. Errors are recorded and reset per class.
 * ResetAllModelErrors clears classes from 1 up but keeps class-0 format errors. An empty text
 * records no error, while a null text throws.
 */
using System;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ResultCollectorTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();

        [Fact]
        public void ErrorsAreCollectedAndResetByClass()
        {
            IModelValidationResultCollector collector = this.validator.ResultCollector;
            collector.SetErrorText(1, this.model, TestModel.AgeHandle, "too old");
            // No validation groups exist here, so the depth argument may be omitted, as in the
            // call above.
            collector.SetErrorText(2, this.model, TestModel.NameHandle, "missing", ValidationResultDepth.Strong);
            Assert.True(collector.HasErrors(1));
            Assert.True(collector.HasErrors(2));
            Assert.False(collector.HasErrors(3));

            // Only class 1 is cleared; the class-2 error stays.
            collector.ResetAllErrorsOfClass(1);
            Assert.False(collector.HasErrors(1));
            Assert.True(collector.HasErrors(2));
        }

        [Fact]
        public void ResetAllModelErrorsKeepsFormatErrors()
        {
            IModelValidationResultCollector collector = this.validator.ResultCollector;
            collector.SetErrorText((uint)ValidationErrorClasses.FormatError, this.model, TestModel.AgeHandle, "not a number");
            collector.SetErrorText(1, this.model, TestModel.NameHandle, "missing");
            // Class 15 is the last class in the default range, so this tests the top edge of the
            // model-error classes.
            collector.SetErrorText(15, this.model, TestModel.NameHandle, "last class");

            collector.ResetAllModelErrors();
            // The format error survives the reset, so the collector as a whole still has errors.
            Assert.True(collector.HasErrors());
            Assert.True(collector.HasErrors((uint)ValidationErrorClasses.FormatError));
            Assert.False(collector.HasErrors(1, 15));
        }

        [Fact]
        public void EmptyTextIsNoErrorAndNullTextIsRejected()
        {
            IModelValidationResultCollector collector = this.validator.ResultCollector;
            // An empty text counts as no error, both for its class and for the model element.
            collector.SetErrorText(1, this.model, TestModel.AgeHandle, string.Empty);
            Assert.False(collector.HasErrors(1));
            Assert.False(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));

            // Null is rejected with an exception rather than treated like an empty text.
            Assert.Throws<ApplicationException>(() => collector.SetErrorText(1, this.model, TestModel.AgeHandle, null));
        }
    }
}
