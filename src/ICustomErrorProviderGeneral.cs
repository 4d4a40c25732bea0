/*
 * Error-display operations implemented by CustomErrorProvider: show one element's text by class
 * and depth, clear one element, or clear all of them.
 */
namespace Vector.ValidationFramework
{
	internal interface ICustomErrorProviderGeneral
	{
		void SetErrorString(IValidatedGUIElement guiElement, uint validationErrorClass, string errorString, ValidationResultDepth validationResultDepth);
		void ResetErrorString(IValidatedGUIElement guiElement);
		void ResetAllErrors();
	}
}
