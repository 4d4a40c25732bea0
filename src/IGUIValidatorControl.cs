/*
 * Validation calls for Windows Forms controls, by their signatures. GUI text is parsed with an
 * IValueParser, the result is handed to a SetValue delegate, and the control is tied to a model
 * element named by an object plus an Int32 or string handle. The Ex variants also take a GetValue
 * delegate and report valueChanged through an out parameter.
 */
namespace Vector.ValidationFramework
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    ///  Interface description for an IGUIValidatorControl
    /// </summary>
    public interface IGUIValidatorControl 
	{
		/// <summary>
		/// Returns a bool and names the target model element by an object and an Int32 handle; the
		/// next overloads take the same inputs with a string handle.
		/// </summary>
		bool ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, Object modelElementObject, Int32 modelElementPropertyHandle, Control guiElement);
        bool ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod, Object modelElementObject, Int32 modelElementPropertyHandle, Control guiElement, out bool valueChanged);
        bool ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, Object modelElementObject, string modelElementPropertyHandle, Control guiElement);
        bool ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod, Object modelElementObject, string modelElementPropertyHandle, Control guiElement, out bool valueChanged);
        /// <summary>
        /// Takes a flag, so one call can set or clear ignoring for a control.
        /// </summary>
        void IgnoreGUIElement(Control guiElement, bool ignore);
		/// <summary>
		/// With no classes given, all error classes are checked.
		/// </summary>
		bool HasErrors(Control guiElement, params uint[] errorClasses);
		/// <summary>
		/// Links a control to a model element, named by its object and property handle, without
		/// validating anything.
		/// </summary>
		void StoreMapping(Control guiElement, Object modelElementObject, Int32 modelElementPropertyHandle);
        void StoreMapping(Control guiElement, Object modelElementObject, string modelElementPropertyHandle);
		void ResetMapping();
	} // IGUIValidatorControl
}
