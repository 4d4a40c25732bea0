namespace Vector.ValidationFramework 
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Validator operations that do not depend on whether GUI elements are controls or string keys.
    /// </summary>
    public interface IGUIValidatorGeneral 
    {
		// Forced reset of the validator (incl. clear functions)
		void Reset(bool clearFormatErrors, bool clearModelErrors);

		// Error gathering
		bool HasErrors(params uint[] errorClasses);

		// Error provider activation
		void ActivateErrorProvidersForFormatAndModelErrors();
		void RegisterErrorProviderForErrorClass(uint validationErrorClass, ErrorProvider errorProvider);
		void SetNumberOfErrorClasses(uint numOfErrorClasses);

		// ----------------
		// global functions
		
        // reset the list of ignored model elements
        void ResetIgnoreList();

        // error collection
        bool HasErrors(Object modelElementObject, Int32 modelElementPropertyHandle, params uint[] errorClasses);
        bool HasErrors(Object modelElementObject, string modelElementPropertyHandle, params uint[] errorClasses);
        /// <summary>
        /// Returns one error text for the GUI element mapped to the given model elements; the out
        /// parameter gives the class of that text.
        /// </summary>
        string GetCurrentErrorTextForGUIElementAssociatedWithModelElements(ModelElementCollection modelElements, out uint errorClassOfErrorText);
        
        // ignore functions
        void IgnoreModelElement(Object modelElementObject, Int32 modelElementPropertyHandle, bool ignore);
        /// <summary>
        /// The string handle overload works like the Int32 one; a string handle and an Int32 handle
        /// name different model elements.
        /// </summary>
        void IgnoreModelElement(Object modelElementObject, string modelElementPropertyHandle, bool ignore);
    } // IGUIValidatorGeneral
}
