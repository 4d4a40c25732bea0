/*
 * Checks the error queries. HasErrors finds errors by model element (optionally limited to one
 * class), by mapped control and by string key. The current error text for a set of model elements
 * comes from the lowest class among their errors, and the method also returns that class through
 * an out parameter.
 */
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ErrorQueryTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel model = new TestModel();

        [Fact]
        public void ErrorsAreFoundByModelElementControlAndKey()
        {
            TextBox textBox = new TextBox();
            this.validator.Control.StoreMapping(textBox, this.model, TestModel.AgeHandle);
            // A string key stands in for a control, so errors can be mapped to GUI elements that
            // are not WinForms controls.
            this.validator.Universal.StoreMapping("nameCell", this.model, TestModel.NameHandle);
            this.validator.ResultCollector.SetErrorText(3, this.model, TestModel.AgeHandle, "too old");

            Assert.True(this.validator.General.HasErrors(this.model, TestModel.AgeHandle));
            // The error sits at class 3, so a query limited to class 1 misses it.
            Assert.False(this.validator.General.HasErrors(this.model, TestModel.AgeHandle, 1));
            Assert.False(this.validator.General.HasErrors(this.model, TestModel.NameHandle));
            Assert.True(this.validator.Control.HasErrors(textBox));
            // A box that was never mapped reports no errors.
            Assert.False(this.validator.Control.HasErrors(new TextBox()));
            // The key maps to Name, which has no error until the class-4 error below is recorded.
            Assert.False(this.validator.Universal.HasErrors("nameCell"));

            this.validator.ResultCollector.SetErrorText(4, this.model, TestModel.NameHandle, "missing");
            Assert.True(this.validator.Universal.HasErrors("nameCell"));
        }

        [Fact]
        public void CurrentErrorTextIsTheOneOfTheLowestClass()
        {
            this.validator.ResultCollector.SetErrorText(5, this.model, TestModel.AgeHandle, "class five");
            this.validator.ResultCollector.SetErrorText(2, this.model, TestModel.NameHandle, "class two");
            // The collection holds Age, with its class-5 error, and Name, with its class-2 error.
            ModelElementCollection elements = ModelElementCollection.Create(this.model, TestModel.AgeHandle);
            elements.AddModelElement(this.model, TestModel.NameHandle);

            uint errorClass;
            Assert.Equal("class two", this.validator.General.GetCurrentErrorTextForGUIElementAssociatedWithModelElements(elements, out errorClass));
            Assert.Equal(2u, errorClass);

            // With no error the class comes back as 0, which is also the format-error class, so
            // only the empty text shows that nothing was found.
            Assert.Equal(string.Empty, this.validator.General.GetCurrentErrorTextForGUIElementAssociatedWithModelElements(ModelElementCollection.Create(new TestModel(), TestModel.AgeHandle), out errorClass));
            Assert.Equal(0u, errorClass);
        }
    }
}
