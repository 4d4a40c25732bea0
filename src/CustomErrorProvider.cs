/*
 * Routes the validation error text of each GUI element to a display provider chosen by error
 * class. Elements that wrap a Control go to Windows Forms ErrorProvider objects, and elements
 * named by a string key go to registered IUniversalErrorProviderSink objects. SetErrorString keeps
 * at most one recorded error per element and replaces it only when the new error wins the class
 * and depth checks. It then clears the element from the providers before it shows the new text.
 * Clearing a Control walks the error classes 0 to numberOfErrorClasses-1, so
 * SetNumberOfErrorClasses decides which providers get cleared.
 */
namespace Vector.ValidationFramework
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// <summary>
	/// The one error recorded per element: its text, its class number and its depth, which
	/// SetErrorString compares against the next error that arrives.
	/// </summary>
	internal struct ErrorString2ErrorClass
	{
		public string errorString;
		public UInt32 validationErrorClass;
		public ValidationResultDepth validationResultDepth;
	}

	internal class CustomErrorProvider : IDisposable, ICustomErrorProviderGeneral
	{
		// .NET-ErrorProvider objects related to one error class
		IDictionary<uint, ErrorProvider> dictErrorClass2ErrorProvider;

        // Non .NET-ErrorProvider objects related to one error class
        IDictionary<uint, IUniversalErrorProviderSink> dictErrorClass2UniversalErrorProviderSink;

		// Association between errors and GUIElements
		IDictionary<IValidatedGUIElement, ErrorString2ErrorClass> dictGUIElement2ErrorString;

		GUIElementManager guiElementManager;

		// Number of errors classes that exist
		UInt32 numberOfErrorClasses;

		// Display error icon in active editor
		internal bool ShowErrorIconInActiveEditor { get; set; }

		// Constructing
		public CustomErrorProvider(GUIElementManager guiElementManager)
		{
			this.guiElementManager = guiElementManager;
			this.dictGUIElement2ErrorString = new Dictionary<IValidatedGUIElement, ErrorString2ErrorClass>();
			this.dictErrorClass2ErrorProvider = new Dictionary<UInt32, ErrorProvider>();
            this.dictErrorClass2UniversalErrorProviderSink = new Dictionary<UInt32, IUniversalErrorProviderSink>();
			// per default
			this.ShowErrorIconInActiveEditor = true;
		}

		/// <summary>
		/// Registering a second provider for the same class replaces the first, because the indexer
		/// assignment overwrites and does not throw on an existing key.
		/// </summary>
		public void RegisterErrorProviderForErrorClass(UInt32 validationErrorClass, ErrorProvider errorProvider)
		{
			this.dictErrorClass2ErrorProvider[validationErrorClass] = errorProvider;
		}

		/// <summary>
		/// Returns null when no provider is registered for the class, because TryGetValue leaves
		/// the out value at its default; unlike GetStandardErrorProvider, it does not fall back to
		/// the static provider.
		/// </summary>
		public ErrorProvider GetErrorProviderForErrorClass(UInt32 validationErrorClass)
		{
			ErrorProvider errorProvider;
			this.dictErrorClass2ErrorProvider.TryGetValue(validationErrorClass, out errorProvider);
			return errorProvider;
		}

        /// <summary>
        /// Like the ErrorProvider registration, a second sink for the same class replaces the
        /// first.
        /// </summary>
        public void RegisterUniversalErrorProviderSinkForErrorClass(uint validationErrorClass, IUniversalErrorProviderSink errorProvider)
        {
            this.dictErrorClass2UniversalErrorProviderSink[validationErrorClass] = errorProvider;
        }

		/// <summary>
		/// A lower class number wins, and a lower depth value wins. For example, with class 1
		/// Strong stored: class 2 is ignored, class 0 Strong replaces it, and class 1 Weak is
		/// ignored because Strong (1) &lt; Weak (2).
		/// </summary>
		public void SetErrorString(IValidatedGUIElement guiElement, UInt32 validationErrorClass, string errorString, ValidationResultDepth validationResultDepth)
		{
			if (this.dictGUIElement2ErrorString.ContainsKey(guiElement))
			{
				// Priorities:
				// 1. Error class first
				// 2. Validation depth second
				ErrorString2ErrorClass errStr2ErrClass = this.dictGUIElement2ErrorString[guiElement];
				// Equal classes fall through to the depth test, which also runs when the new class
				// is lower.
				if (errStr2ErrClass.validationErrorClass < validationErrorClass)
					return;
				// Only a new depth other than Unspec can be rejected here. An element stored with
				// depth Unspec (0) rejects every later Strong or Weak error, because 0 is below
				// both, while a new Unspec error skips this test.
				if (validationResultDepth != ValidationResultDepth.Unspec &&
					errStr2ErrClass.validationResultDepth < validationResultDepth)
					return;
			}
			ErrorString2ErrorClass errStr2ErrCl = new ErrorString2ErrorClass();
			errStr2ErrCl.errorString = errorString;
			errStr2ErrCl.validationErrorClass = validationErrorClass;
			errStr2ErrCl.validationResultDepth = validationResultDepth;
			// The record is a struct, so the dictionary keeps its own copy, and this assignment
			// replaces any earlier record for the element.
			this.dictGUIElement2ErrorString[guiElement] = errStr2ErrCl;

            GUIElement_Control guiElement_Control = guiElement as GUIElement_Control;
            // Falls back to ValidationFrameworkStatics when no provider is registered for the
            // class, so a Control element always gets some ErrorProvider.
            ErrorProvider errorProvider = this.GetStandardErrorProvider(validationErrorClass);
            if (guiElement_Control != null)
            {
                // Clears every class first, so an icon left from a different class does not stay
                // next to the new one.
                ResetErrorProvidersForGUIElement(guiElement);
                // set alignment
                errorProvider.SetIconAlignment(guiElement_Control.Control, ValidationFrameworkStatics.ErrorIconAlignment);
                // set error text
                errorProvider.SetError(guiElement_Control.Control, errorString);
            }

            GUIElement_StringKey guiElement_ControlKey = guiElement as GUIElement_StringKey;
            if (guiElement_ControlKey != null)
            {
                // Throws ApplicationException when no sink is registered for the class; by then
                // the new record is already stored in the dictionary.
                IUniversalErrorProviderSink universalErrorProviderSink = this.GetUniversalErrorProviderSink(validationErrorClass);
                ResetErrorProvidersForGUIElement(guiElement);
                universalErrorProviderSink.SetError(guiElement_ControlKey.StringKey, validationErrorClass, errorString);
            }
		}

		/// <summary>
		/// Removing an element that has no record is harmless, and the providers are still cleared
		/// for it.
		/// </summary>
		public void ResetErrorString(IValidatedGUIElement guiElement)
		{
			this.dictGUIElement2ErrorString.Remove(guiElement);

			ResetErrorProvidersForGUIElement(guiElement);			
		}

		public void ResetAllErrors()
		{
			// Copies the keys first, because ResetErrorString removes entries and a Dictionary
			// throws if it changes while its Keys are being enumerated.
			List<IValidatedGUIElement> guiElementList = new List<IValidatedGUIElement>(this.dictGUIElement2ErrorString.Keys);
			foreach (IValidatedGUIElement guiElement in guiElementList)
			{
				ResetErrorString(guiElement);
			}		
		}

		// Saved ErrorProviders functions

		ErrorProvider GetStandardErrorProvider(UInt32 validationErrorClass)
		{
			// if no error provider for this error class available, use the standard error provider
			if (!this.dictErrorClass2ErrorProvider.ContainsKey(validationErrorClass))
			{
				// The static fallback is keyed by the same class number.
				return ValidationFrameworkStatics.GetStandardErrorProvider(validationErrorClass);
			}

			return this.dictErrorClass2ErrorProvider[validationErrorClass];
		}

        /// <summary>
        /// Unlike the ErrorProvider lookup, there is no fallback for sinks: a missing registration
        /// is an error.
        /// </summary>
        IUniversalErrorProviderSink GetUniversalErrorProviderSink(uint validationErrorClass)
        {
            if (!this.dictErrorClass2UniversalErrorProviderSink.ContainsKey(validationErrorClass))
            {
                throw new ApplicationException(
                    string.Format("No IUniversalErrorProviderSink instance provided for error class {0}.\n\nUse GUIValidator.RegisterUniversalErrorProviderSinkForErrorClass to register one!", validationErrorClass)
                    );
            }

            return this.dictErrorClass2UniversalErrorProviderSink[validationErrorClass];
        }

		/// <summary>
		/// Control elements are cleared class by class up to the configured count. String-key
		/// elements are cleared in every registered sink, whatever that count is.
		/// </summary>
		private void ResetErrorProvidersForGUIElement(IValidatedGUIElement guiElement)
		{
            GUIElement_Control guiElement_Control = guiElement as GUIElement_Control;
			if (guiElement_Control != null)
			{
				// With numberOfErrorClasses at 0 (its default until SetNumberOfErrorClasses runs),
				// the loop body never executes and no ErrorProvider is cleared.
				for (UInt32 errorClass = 0; errorClass < this.numberOfErrorClasses; ++errorClass)
				{
					ErrorProvider errorProvider = this.GetStandardErrorProvider(errorClass);
					errorProvider.SetError(guiElement_Control.Control, string.Empty);
				}
			}

            GUIElement_StringKey guiElement_ControlKey = guiElement as GUIElement_StringKey;
            if (guiElement_ControlKey != null)
            {
                foreach (IUniversalErrorProviderSink universalErrorProviderSink in this.dictErrorClass2UniversalErrorProviderSink.Values)
                {
                    universalErrorProviderSink.ResetError(guiElement_ControlKey.StringKey);
                }
            }
		}

		/// <summary>
		/// Clears a single class, and only when a provider or sink is registered for that class;
		/// unlike the loop above, it does not touch the static fallback provider.
		/// </summary>
		private void ResetStandardErrorProvidersForGUIElement(IValidatedGUIElement guiElement, UInt32 errorClass)
        {
            GUIElement_Control guiElement_Control = guiElement as GUIElement_Control;
			if (guiElement_Control != null)
			{
				if (this.dictErrorClass2ErrorProvider.ContainsKey(errorClass))
				{
					ErrorProvider errorProvider = this.GetStandardErrorProvider(errorClass);
                    errorProvider.SetError(guiElement_Control.Control, string.Empty);
				}
			}

            GUIElement_StringKey guiElement_ControlKey = guiElement as GUIElement_StringKey;
            if (guiElement_ControlKey != null)
            {
                if (this.dictErrorClass2UniversalErrorProviderSink.ContainsKey(errorClass))
                {
                    this.dictErrorClass2UniversalErrorProviderSink[errorClass].ResetError(guiElement_ControlKey.StringKey);
                }
            }
		}

		#region IDisposable Members

		/// <summary>
		/// Releases nothing; the registered providers and sinks are left to their owners.
		/// </summary>
		public void Dispose()
		{
		}

        /// <summary>
        /// Sets the bound that ResetErrorProvidersForGUIElement loops to for Control elements.
        /// </summary>
        public void SetNumberOfErrorClasses(uint numberOfErrorClasses)
        {
            this.numberOfErrorClasses = numberOfErrorClasses;
        }

		#endregion
	}
}
