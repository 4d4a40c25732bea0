/*
 * Checks how many error classes a validator accepts and how the process-wide standard providers in
 * ValidationFrameworkStatics are used. A fresh validator rejects class 16 (its last class is 15),
 * and SetNumberOfErrorClasses widens the range or rejects zero. The static tests change shared
 * state. Each first saves the provider returned for a class no test registers and restores it in a
 * finally block, so the remaining tests see the default again.
 */
using System;
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ErrorClassConfigurationTests
    {
        // Classes that no other test uses, since ValidationFrameworkStatics is process-wide.
        private const uint StaticClass = 14;
        /// <summary>
        /// Matches the default class count: the all-classes test expects classes 0 and 15 to get
        /// the new provider and class 16 to keep the default.
        /// </summary>
        private const uint NumberOfStaticClasses = 16;

        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();
        private readonly TextBox textBox = new TextBox();

        [Fact]
        public void SetNumberOfErrorClassesWidensTheClassRange()
        {
            // Class 16 is one past the default last class 15, so recording at it throws.
            Assert.Throws<ApplicationException>(() => this.validator.ResultCollector.SetErrorText(16, this.model, TestModel.AgeHandle, "out of range"));
            Assert.Throws<ApplicationException>(() => this.validator.General.SetNumberOfErrorClasses(0));

            // With 20 classes, 19 becomes the last valid class; 20 is rejected both by queries and
            // by provider registration.
            this.validator.General.SetNumberOfErrorClasses(20);
            this.validator.ResultCollector.SetErrorText(19, this.model, TestModel.AgeHandle, "last class");
            Assert.True(this.validator.General.HasErrors(19));
            Assert.Throws<ApplicationException>(() => this.validator.General.HasErrors(20));
            Assert.Throws<ApplicationException>(() => this.validator.General.RegisterErrorProviderForErrorClass(20, new ErrorProvider()));
        }

        [Fact]
        public void StandardProviderServesClassesWithoutOwnProviderAndDisposeClearsIt()
        {
            // uint.MaxValue is a class that no registration touches, so this returns the provider
            // to restore afterwards.
            ErrorProvider defaultProvider = ValidationFrameworkStatics.GetStandardErrorProvider(uint.MaxValue);
            ErrorProvider standardProvider = new ErrorProvider();
            try
            {
                ValidationFrameworkStatics.RegisterErrorProviderForErrorClass(StaticClass, standardProvider);
                Assert.Same(standardProvider, ValidationFrameworkStatics.GetStandardErrorProvider(StaticClass));

                // Maps the box to Age so the error has a control to show on; this validator
                // registers no provider for class 14, so the static one serves it.
                this.validator.Control.StoreMapping(this.textBox, this.model, TestModel.AgeHandle);
                this.validator.ResultCollector.SetErrorText(StaticClass, this.model, TestModel.AgeHandle, "from statics");
                this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
                Assert.Equal("from statics", standardProvider.GetError(this.textBox));

                // Disposing the validator is expected to remove the text it set on the standard
                // provider.
                this.validator.Dispose();
                Assert.Equal(string.Empty, standardProvider.GetError(this.textBox));
            }
            finally
            {
                ValidationFrameworkStatics.RegisterErrorProviderForErrorClass(StaticClass, defaultProvider);
            }
        }

        [Fact]
        public void ProviderRegisteredForAllClassesServesEachClassInItsRange()
        {
            ErrorProvider defaultProvider = ValidationFrameworkStatics.GetStandardErrorProvider(uint.MaxValue);
            ErrorProvider standardProvider = new ErrorProvider();
            try
            {
                // Registers the provider for classes 0 through NumberOfStaticClasses - 1.
                ValidationFrameworkStatics.RegisterErrorProviderForAllErrorClasses(standardProvider, NumberOfStaticClasses);
                Assert.Same(standardProvider, ValidationFrameworkStatics.GetStandardErrorProvider(0));
                Assert.Same(standardProvider, ValidationFrameworkStatics.GetStandardErrorProvider(NumberOfStaticClasses - 1));
                Assert.Same(defaultProvider, ValidationFrameworkStatics.GetStandardErrorProvider(NumberOfStaticClasses));
            }
            finally
            {
                // Re-registers the saved default over the same range that was replaced above.
                ValidationFrameworkStatics.RegisterErrorProviderForAllErrorClasses(defaultProvider, NumberOfStaticClasses);
            }
        }
    }
}
