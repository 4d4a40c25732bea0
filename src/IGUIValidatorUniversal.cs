/*
 * Gives the same validation calls as the Control interface for elements named by a string handle
 * instead of a Control. To show errors for such elements, a sink must be registered for each error
 * class in use. Without one, CustomErrorProvider throws ApplicationException when it reports an
 * error of that class.
 */
namespace Vector.ValidationFramework
{
    using System;

    public interface IGUIValidatorUniversal
    {
        /// <summary>
        /// Registering again for the same class replaces the earlier sink.
        /// </summary>
        void RegisterUniversalErrorProviderSinkForErrorClass(UInt32 validationErrorClass, IUniversalErrorProviderSink errorProvider);

        bool ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, Object modelElementObject, Int32 modelElementPropertyHandle, string guiElementHandle);
        bool ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod, Object modelElementObject, Int32 modelElementPropertyHandle, string guiElementHandle, out bool valueChanged);
        bool ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, Object modelElementObject, string modelElementPropertyHandle, string guiElementHandle);
        bool ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod, Object modelElementObject, string modelElementPropertyHandle, string guiElementHandle, out bool valueChanged);

		/// <summary>
		/// Links a string handle to a model element; it parallels the Control overload of
		/// StoreMapping.
		/// </summary>
		void StoreMapping(string guiElementHandle, Object modelElementObject, Int32 modelElementPropertyHandle);

        void StoreMapping(string guiElementHandle, Object modelElementObject, string modelElementPropertyHandle);

		void ResetMapping();

        /// <summary>
        /// Takes a flag, so one call can set or clear ignoring for a string handle.
        /// </summary>
        void IgnoreGUIElement(string guiElementHandle, bool ignore);

		/// <summary>
		/// Checks errors for a string handle; the errorClasses parameter is a params array.
		/// </summary>
		bool HasErrors(string guiElementHandle, params uint[] errorClasses);
    }
}
