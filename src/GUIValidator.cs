/*
 * Collects validation errors and shows them on Windows Forms controls or on GUI elements known
 * only by string handles. Error texts are stored by error class, then by a long handle built from
 * a model object and a property handle, then by ValidationResultDepth. Two dictionaries link model
 * handles and GUI elements in both directions, and two ignore maps can hide elements. The
 * ValidateFormatAndUpdateModel methods record a mapping, then either write the parsed value into
 * the model or store a format error; model validation adds errors through SetErrorText.
 * ActivateErrorProvidersForFormatAndModelErrors then pushes every stored error that the group
 * rules and ignore lists allow to the CustomErrorProvider. When groups are used,
 * UpdateValidationDisplayDepthAfterValidation must be called between validation and display, and
 * an assertion checks this.
 */
using System.Windows.Forms;
using Vector.ValidationFrameworkResources;
using System.Collections.Generic;
using System;


namespace Vector.ValidationFramework
{
  ///<summary>
  ///  This class provides the implementation for the ValidationFramework's interfaces.
  ///</summary>
  public class GUIValidator : IDisposable,
                              IModelValidationResultCollector,
                              IGUIValidatorGroups,
                              IGUIValidatorGeneral,
                              IGUIValidatorControl,
                              IGUIValidatorUniversal
  {
    /// <summary>
    /// Exclusive upper bound for error classes: every loop runs from 0 to this value minus one, and
    /// the assertions reject classes at or above it. It is 0 until the constructor calls
    /// SetNumberOfErrorClasses(16).
    /// </summary>
    private uint numberOfErrorClasses = 0;
    /// <summary>
    /// Turns a Control or a string handle into the IValidatedGUIElement object that serves as the
    /// key in the mapping and ignore dictionaries.
    /// </summary>
    private GUIElementManager guiElementManager;
    /// <summary>
    /// Shows and clears error texts per GUI element and error class. It is built on
    /// guiElementManager, so it must be created after Init.
    /// </summary>
    private CustomErrorProvider customErrorProvider;
    /// <summary>
    /// Holds the validation groups, the validity state of each group and
    /// LastRequestedValidationDisplayDepth, which the display code checks.
    /// </summary>
    private ValidationGroupManager validationGroupManager;
    /// <summary>
    /// Error class -&gt; internal model handle -&gt; depth -&gt; text. GetErrorDict4ErrorClass
    /// creates the per-class level on first use. For example, SetErrorText(2, obj, 5, "x", Weak)
    /// stores ["x"] at [2][handle of (obj,5)][Weak]. An empty text stays stored but counts as "no
    /// error" in the HasErrors checks.
    /// </summary>
    private IDictionary<uint, IDictionary<long, IDictionary<ValidationResultDepth, string> > > dictErrorClass2Errors;    
    /// <summary>
    /// Model handle -&gt; set of GUI elements that show it. The bool values are always written as
    /// true, so only the keys matter. It is kept in step with dictGUIElement2ModelElements by
    /// StoreMappingModel2GUI.
    /// </summary>
    private IDictionary<long, IDictionary<IValidatedGUIElement, bool> > dictModelElement2GUIElements;
    /// <summary>
    /// Reverse of dictModelElement2GUIElements, used by MustIgnoreGUIElement to find the model
    /// elements behind a control.
    /// </summary>
    private IDictionary<IValidatedGUIElement, IDictionary<long, bool> > dictGUIElement2ModelElements;
    /// <summary>
    /// Explicit ignore flags per model handle. A stored false is an explicit "do not ignore" and
    /// overrides the fallback that is derived from GUI element flags.
    /// </summary>
    private IDictionary<long, bool> dictModelElementsToIgnore;
    /// <summary>
    /// Explicit ignore flags per GUI element. As with model handles, a stored false overrides the
    /// fallback derived from model element flags.
    /// </summary>
    private IDictionary<IValidatedGUIElement, bool> dictGUIElementsToIgnore;    

    /// <summary>
    /// Constructor of the GUIValidator class
    /// </summary>
    public GUIValidator()    
    {
      // Trigger loading of resources
      string errMsg = StringResources.VP_Boolean_FormatError;
      
      // Init must run first: it creates guiElementManager, which the CustomErrorProvider
      // constructor on the next line receives. Without it that constructor would get null.
      Init();

      // Created before SetNumberOfErrorClasses because that method forwards the class count to
      // this provider.
      customErrorProvider = new CustomErrorProvider(guiElementManager);
      // Defaults to 16 error classes, so valid classes are 0 to 15 until a caller changes the
      // count.
      SetNumberOfErrorClasses(16);
    }

    /// <summary>
    /// Creates the empty dictionaries and the two managers. It does not create customErrorProvider,
    /// which the constructor builds afterwards.
    /// </summary>
    private void Init()
    {
      dictModelElement2GUIElements = new Dictionary<long, IDictionary<IValidatedGUIElement, bool> >();
      dictErrorClass2Errors = new Dictionary<uint, IDictionary<long, IDictionary<ValidationResultDepth, string> > >();
      dictModelElementsToIgnore = new Dictionary<long, bool>();
      dictGUIElementsToIgnore = new Dictionary<IValidatedGUIElement, bool>();
      dictGUIElement2ModelElements = new Dictionary<IValidatedGUIElement, IDictionary<long, bool> >();

      guiElementManager = new GUIElementManager();
      validationGroupManager = new ValidationGroupManager();
    }

    /// <summary>
    ///  IGUIValidatorGroups - Property.
    ///  Provides access to the IGUIValidatorGroups interface
    ///  of the validation framework.
    /// </summary>
    public IGUIValidatorGroups Groups
    {
      // All five interface properties return this instance. The interface members are implemented
      // explicitly, so callers reach them only through these typed views.
      get { return this; }
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Property.
    ///  Provides access to the IGUIValidatorGeneral interface
    ///  of the validation framework.
    /// </summary>
    public IGUIValidatorGeneral General
    {
      get { return this; }
    }


    /// <summary>
    ///  IGUIValidatorControl - Property.
    ///  Provides access to the IGUIValidatorControl interface
    ///  of the validation framework.
    /// </summary>
    public IGUIValidatorControl Control
    {
      get { return this; }
    }
       

    /// <summary>
    ///  IGUIValidatorUniversal - Property. 
    ///  Provides access to the IGUIValidatorUniversal interface
    ///  of the validation framework.
    /// </summary>
    public IGUIValidatorUniversal Universal
    {
      get { return this; }
    }


    /// <summary>
    ///  IModelValidationResultCollector - Property. 
    ///  Provides access to the IModelValidationResultCollector interface
    ///  of the validation framework.
    /// </summary>
    public IModelValidationResultCollector ResultCollector
    {
      // The format-validation methods also store their format errors through this view.
      get { return this; }
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Resets the framework and the GUI.
    /// </summary>
    /// <remarks>
    ///  This method must be called to reset the validation framework
    ///  and the corresponding GUI before
    ///  - a new control mapping is defined,
    ///  - a new the validation check is started or
    ///  - a new error text is set.
    ///</remarks>
    void IGUIValidatorGeneral.Reset(bool clearFormatErrors, bool clearModelErrors)
    {
      // This runs while the mapping still exists, because ResetAllErrorProviders walks
      // dictModelElement2GUIElements to clear each mapped control. After InternalResetMapping that
      // walk would find nothing.
      ResetAllErrorProviders();

      if (clearFormatErrors)
      {
        // Clears only the error class cast from ValidationErrorClasses.FormatError.
        ResetAllFormatErrors();
      }
      if (clearModelErrors)
      {
        // Clears classes 1 and up through IModelValidationResultCollector.ResetAllModelErrors.
        ResetAllModelErrors();
      }

      // Drops both mapping directions but keeps guiElementManager and both ignore lists. The
      // ResetMapping interface methods also reset the manager.
      InternalResetMapping();
      // With the mapping now empty, only the final customErrorProvider.ResetAllErrors call in
      // ResetAllErrorProviders has any effect here.
      ResetAllErrorProviders();
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Activates the error providers of all stored format and model errors
    /// </summary>
    /// <remarks>
    ///  The error providers visually indicate the stored errors.
    ///  
    ///  This method checks whether groups are used. If groups are used, 
    ///  the IGUIValidatorGroups::UpdateValidationDisplayDepthAfterValidation method must be called after a model validation.
    ///  
    ///  This method must be called one time after a new validation check
    /// </remarks>
    void IGUIValidatorGeneral.ActivateErrorProvidersForFormatAndModelErrors()
    {
      // Clears everything shown before, so errors removed since the last activation do not stay on
      // screen.
      ResetAllErrorProviders();

      // Walks the error classes in ascending order, then each model handle, then each depth entry,
      // and decides for each entry whether it is shown.
      for (uint currentErrorClass= 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
      {
        IDictionary<long, IDictionary<ValidationResultDepth, string> > dictErrorClass = GetErrorDict4ErrorClass(currentErrorClass);
        foreach (KeyValuePair<long, IDictionary<ValidationResultDepth, string> > kvp2 in dictErrorClass)
        {
          long internalModelElementHandle = kvp2.Key;
          foreach (KeyValuePair<ValidationResultDepth, string> kvp3 in kvp2.Value)
          {
            string errorText = kvp3.Value;
            ValidationResultDepth vrDepth = kvp3.Key;
            
            // The group is looked up again for every depth entry of the handle. If there is no
            // group, the entry is shown without any group rule.
            IValidationGroup validationGroup = validationGroupManager.GetGroupOfModelElement(internalModelElementHandle);
            if(validationGroup != null)
            {
              // If a handle belongs to a group, UpdateValidationDisplayDepthAfterValidation must
              // have run since BeginModelValidationForAllGroups reset the depth to Unspec.
              ApplicationAssert(validationGroupManager.LastRequestedValidationDisplayDepth != ValidationDisplayDepth.Unspec,
                                "You must call IGUIValidatorGroups.UpdateValidationDisplayDepthAfterValidation after validation when using groups!");
            }
            
            // An entry is shown if it has no group, or if the group's display depth is Strong and
            // the group is invalid at Weak or Strong depth (any entry depth then qualifies), or if
            // the display depth is Weak, the group is Weak-invalid and the entry itself is Weak.
            // For example, with Weak display a Strong or Unspec entry is skipped.
            if (validationGroup == null ||
                (validationGroup.ValidationDisplayDepth == ValidationDisplayDepth.Strong &&
                (validationGroup.GetValidityState(ValidationResultDepth.Weak) == ValidityState.Invalid ||
                 validationGroup.GetValidityState(ValidationResultDepth.Strong) == ValidityState.Invalid)) ||
                (validationGroup.ValidationDisplayDepth == ValidationDisplayDepth.Weak &&
                 validationGroup.GetValidityState(ValidationResultDepth.Weak) == ValidityState.Invalid &&
                 vrDepth == ValidationResultDepth.Weak))
            {
              // Errors for handles that were never mapped stay stored but are not shown. An
              // ignored model handle suppresses display on all of its controls.
              if (dictModelElement2GUIElements.ContainsKey(internalModelElementHandle) && !MustIgnoreModelElement(internalModelElementHandle))
              {
                IDictionary<IValidatedGUIElement, bool> mapValidatedGUIElements = dictModelElement2GUIElements[internalModelElementHandle];
                foreach (IValidatedGUIElement validatedGUIElement in mapValidatedGUIElements.Keys)
                {
                  // Ignoring is also checked per control, so one model handle can show its error
                  // on some of its controls and not on others.
                  if (!MustIgnoreGUIElement(validatedGUIElement))
                  {
                    // One call is made for each control, class and depth entry, so a control with
                    // errors in several classes receives several texts.
                    customErrorProvider.SetErrorString(validatedGUIElement, currentErrorClass, errorText, vrDepth);
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Checks whether there are format or model errors stored.
    /// </summary>
    bool IGUIValidatorGeneral.HasErrors(params uint[] errorClasses)
    {
      // The params array is copied into a list so it can be extended. Passing no classes means
      // "check all classes".
      IList<uint> errorClassesToCheck = new List<uint>();
      foreach (uint currentErrorClass in errorClasses)
        errorClassesToCheck.Add(currentErrorClass);

      if (errorClassesToCheck.Count == 0)
      {
        for (uint currentErrorClass = 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
          errorClassesToCheck.Add(currentErrorClass);
      }

      foreach (uint currentErrorClass in errorClassesToCheck)
      {
        // Each requested class must be below numberOfErrorClasses, also when the caller names it
        // explicitly.
        ApplicationAssert(currentErrorClass < numberOfErrorClasses,
                          String.Format("ValidationFramework: IGUIValidatorGeneral.HasErrors - error class {0} must be between 0 and {1}. Use IGUIValidatorGeneral.SetNumberOfErrorClasses if necessary",
                          currentErrorClass, numberOfErrorClasses - 1));
        // ContainsKey is used here instead of GetErrorDict4ErrorClass, so this check creates no
        // empty per-class dictionaries.
        if (dictErrorClass2Errors.ContainsKey(currentErrorClass))
        {
          IDictionary<long, IDictionary<ValidationResultDepth, string> > innerMap = dictErrorClass2Errors[currentErrorClass];
          foreach (KeyValuePair<long, IDictionary<ValidationResultDepth, string> > kvp in innerMap)
          {
            foreach (string s in kvp.Value.Values)
            {
              // Only a non-empty text counts. A stored empty string is treated as no error, and
              // the ignore lists are not consulted in this variant.
              if (!String.IsNullOrEmpty(s))
              {
                return true;
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Gets the error text (the error class and the corresponding text)
    ///  that is currently associated with the GUI element of the specified
    ///  model element.
    /// </summary>
    string IGUIValidatorGeneral.GetCurrentErrorTextForGUIElementAssociatedWithModelElements(
      ModelElementCollection modelElements, out uint errorClassOfErrorText)
    {      
      // The collection is reduced to internal handles, and the first non-empty text found under
      // the group and priority rules is chosen from them.
      IEnumerable<long> modelElementHandles = modelElements.GetInternalModelElementHandles();

      // errorClassOfErrorText is 0 both when class 0 wins and when nothing is found, so the caller
      // must check the returned text for emptiness.
      return GetErrorTextBasedOnPriorityAndGroupRules(modelElementHandles, out errorClassOfErrorText);
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Registers the specified error provider for the specified error class.
    /// </summary>
    void IGUIValidatorGeneral.RegisterErrorProviderForErrorClass(uint validationErrorClass, ErrorProvider errorProvider)
    {
      // Class range and non-null provider are asserted before the provider is forwarded to
      // customErrorProvider.
      ApplicationAssert(validationErrorClass < numberOfErrorClasses, 
                        String.Format("ValidationFramework: IGUIValidatorGeneral.RegisterErrorProviderForErrorClass - error class {0} must be between 0 and {1}. Use IGUIValidatorGeneral.SetNumberOfErrorClasses if necessary", 
                        validationErrorClass, numberOfErrorClasses - 1));
      ApplicationAssert(errorProvider != null, String.Format("ValidationFramework: IGUIValidatorGeneral.RegisterErrorProviderForErrorClass - ErrorProvider mustn't be null!"));
 
      customErrorProvider.RegisterErrorProviderForErrorClass(validationErrorClass, errorProvider);
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Reset the list of model elements and gui elements to ignore.
    /// </summary>
    void IGUIValidatorGeneral.ResetIgnoreList()
    {
      // After clearing, the fallback rules in MustIgnoreGUIElement and MustIgnoreModelElement find
      // no flags, so nothing is ignored until new calls set flags.
      dictModelElementsToIgnore.Clear();
      dictGUIElementsToIgnore.Clear();
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Checks whether the specified model element has errors.
    /// </summary>
    bool IGUIValidatorGeneral.HasErrors(
      object modelElementObject, int modelElementPropertyHandle, params uint[] errorClasses)
    {
      // The object and int property handle are combined into the same long key that SetErrorText
      // uses, so lookups match the stored errors.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      return InternalModelElementHasErrors(modelElementHandle, errorClasses);
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Checks whether the specified model element has errors.
    /// </summary>
    bool IGUIValidatorGeneral.HasErrors(
      object modelElementObject, string modelElementPropertyHandle, params uint[] errorClasses)
    {
      // Same as the int overload, but with a string property handle.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      return InternalModelElementHasErrors(modelElementHandle, errorClasses);
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Registers the specified model element to be ignored by the formatting, validation and error activation methods.
    ///</summary>
    void IGUIValidatorGeneral.IgnoreModelElement(object modelElementObject, int modelElementPropertyHandle, bool ignore)
    {
      // Both true and false are stored. A stored false counts as an explicit "do not ignore" in
      // MustIgnoreModelElement.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      InternalIgnoreModelElement(modelElementHandle, ignore);
    }

    /// <summary>
    ///  IGUIValidatorGeneral - Method. 
    ///  Registers the specified model element to be ignored by the formatting, validation and error activation methods.
    ///</summary>
    void IGUIValidatorGeneral.IgnoreModelElement(object modelElementObject, string modelElementPropertyHandle, bool ignore)
    {
      // Same as the int overload, but with a string property handle.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      InternalIgnoreModelElement(modelElementHandle, ignore);
    }


    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element, and registers it.
    /// </summary>
    bool IGUIValidatorControl.ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod,
                                                              object modelElementObject, int modelElementPropertyHandle, System.Windows.Forms.Control guiElement)
    {
      // Preconditions: input string, parser, setter, model object and control must all be
      // non-null.
      ApplicationAssert(valueAsStringFromGUI != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - valueAsStringFromGUI mustn't be null");
      ApplicationAssert(valueParser != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - valueParser mustn't be null");
      ApplicationAssert(setMethod != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - setMethod mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - modelElementObject mustn't be null");
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - guiElement mustn't be null");

      // Builds the same handle key that SetErrorText and the HasErrors overloads build for this
      // object and property.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElement);

      // The mapping is stored before the ignore check and before parsing, so even ignored or
      // unparsable input leaves the control linked to the model handle. A later activation can
      // then show errors for it.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);

      // An ignored control returns success without parsing or calling setMethod, so the model
      // keeps its old value.
      if (MustIgnoreGUIElement(validatedGuiElement))
        return true;

      T convertedValue;
      // On success the parsed value is written through the caller's delegate. A format error
      // stored earlier for this handle is not removed here; it stays until a Reset with
      // clearFormatErrors.
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        setMethod(convertedValue);
        return true;
      }
      else
      {
        // On failure the parser's FormatErrorText is stored under the FormatError class with depth
        // Unspec through the four-argument SetErrorText, and the model is left unchanged.
        ResultCollector.SetErrorText((uint)ValidationErrorClasses.FormatError, modelElementObject, modelElementPropertyHandle, valueParser.FormatErrorText);
        return false;
      }      
    }

    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element - if the value changed -, and registers it.
    /// </summary>
    bool IGUIValidatorControl.ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod,
                                                              object modelElementObject, int modelElementPropertyHandle, System.Windows.Forms.Control guiElement,
                                                              out bool valueChanged)
    {
      // Only getMethod is asserted here. The other arguments are asserted by the delegated call,
      // but valueParser is used before that call.
      ApplicationAssert(getMethod != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - getMethod mustn't be null");

      T convertedValue;
      // The parser runs here and again inside the delegated call, so it must give the same result
      // both times for valueChanged to match the outcome.
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        // This is a null-aware comparison with Equals against the current model value, and
        // getMethod is called up to three times. For example, current 5 and parsed 5 gives false;
        // current null and parsed 7 gives true.
        valueChanged = (getMethod() == null && convertedValue != null) || (getMethod() != null && !getMethod().Equals(convertedValue));
      }
      else
      {
        // Unparsable input never counts as a change.
        valueChanged = false;
      }

      // valueChanged is computed before the delegated call runs setMethod, so getMethod still
      // returns the old value. It is also computed before the ignore check, so it can be true when
      // the delegated call returns without setting anything.
      return ((IGUIValidatorControl)this).ValidateFormatAndUpdateModel<T>(valueAsStringFromGUI, valueParser, setMethod, modelElementObject,
        modelElementPropertyHandle, guiElement);
    }


    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element, and registers it.
    /// </summary>
    bool IGUIValidatorControl.ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod,
                                                              object modelElementObject, string modelElementPropertyHandle, System.Windows.Forms.Control guiElement)
    {
      // Same preconditions as the int overload, plus a non-null string property handle.
      ApplicationAssert(valueAsStringFromGUI != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - valueAsStringFromGUI mustn't be null");
      ApplicationAssert(valueParser != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - valueParser mustn't be null");
      ApplicationAssert(setMethod != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - setMethod mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - modelElementObject mustn't be null");
      ApplicationAssert(modelElementPropertyHandle != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - modelElementPropertyHandle mustn't be null");
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - guiElement mustn't be null");

      // String property handles produce the handle through the string overload of
      // GenerateInternalModelElementHandle.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElement);

      // As in the int overload, the mapping is stored before the ignore check and before parsing.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);

      // An ignored control skips parsing and leaves the model untouched.
      if (MustIgnoreGUIElement(validatedGuiElement))
        return true;

      T convertedValue;
      // A successful parse writes the value. Any stored format error for this handle remains.
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        setMethod(convertedValue);
        return true;
      }
      else
      {
        // The format error is stored through the string-handle SetErrorText overload, with depth
        // Unspec.
        ResultCollector.SetErrorText((uint)ValidationErrorClasses.FormatError, modelElementObject, modelElementPropertyHandle, valueParser.FormatErrorText);
        return false;
      }
    }

    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element - if the value changed -, and registers it.
    /// </summary>
    bool IGUIValidatorControl.ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod,
                                                              object modelElementObject, string modelElementPropertyHandle, System.Windows.Forms.Control guiElement,
                                                              out bool valueChanged)
    {
      // Same change detection as the int overload; the remaining arguments are asserted by the
      // delegated call.
      ApplicationAssert(getMethod != null, "ValidationFramework: IGUIValidatorControl.ValidateFormatAndUpdateModel<T> - getMethod mustn't be null");

      T convertedValue;
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        // getMethod is called up to three times, and the comparison treats null on both sides as
        // unchanged.
        valueChanged = (getMethod() == null && convertedValue != null) || (getMethod() != null && !getMethod().Equals(convertedValue));
      }
      else
      {
        // A failed parse reports no change.
        valueChanged = false;
      }

      // Delegates to the string-handle ValidateFormatAndUpdateModel after valueChanged has been
      // computed.
      return ((IGUIValidatorControl)this).ValidateFormatAndUpdateModel<T>(valueAsStringFromGUI, valueParser, setMethod, modelElementObject,
        modelElementPropertyHandle, guiElement);
    }


    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Registers the specified GUI element to be ignored by the formatting, validation and error activation methods.
    ///</summary>
    void IGUIValidatorControl.IgnoreGUIElement(System.Windows.Forms.Control guiElement, bool ignore)
    {
      // Stores the flag on the wrapper that guiElementManager returns for this control. false is
      // stored explicitly and overrides the derived rule.
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.IgnoreGUIElement<T> - guiElement mustn't be null");

      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElement);
      InternalIgnoreGUIElement(validatedGuiElement, ignore);
    }


    /// <summary>
    ///  IGUIValidatorControl - Method.
    ///  Checks whether a specified GUI element has errors.
    ///</summary>
    bool IGUIValidatorControl.HasErrors(System.Windows.Forms.Control guiElement, params uint[] errorClasses)
    {
      // The control is looked up through guiElementManager, and the errors of all model handles
      // mapped to it are checked.
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.IgnoreGUIElement<T> - guiElement mustn't be null");

      IValidatedGUIElement guiElementToCheck = guiElementManager.GetGUIElement(guiElement);
      return InternalGUIElementHasErrors(guiElementToCheck, errorClasses);

    }

    /// <summary>
    ///  IGUIValidatorControl - Method. 
    ///  Stores manually the relation between the (GUI, modelElementObject, modelElementPropertyHandle).
    ///</summary>
    void IGUIValidatorControl.StoreMapping(
      System.Windows.Forms.Control guiElement, object modelElementObject, int modelElementPropertyHandle)
    {
      // Records the link between control and model element without parsing or writing a value, so
      // errors set for that model element can appear on the control.
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.StoreMapping - guiElement mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorControl.StoreMapping - modelElementObject mustn't be null");

      // The handle must match the one used when errors for this element are stored.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElement);

      // Repeating the same pairing is harmless, because both directions are dictionary keys.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);
    }


    /// <summary>
    ///  IGUIValidatorControl - Method. 
    ///  Stores manually the relation between the (GUI, modelElementObject, modelElementPropertyHandle).
    ///</summary>
    void IGUIValidatorControl.StoreMapping(
      System.Windows.Forms.Control guiElement, object modelElementObject, string modelElementPropertyHandle)
    {
      // Same as the int overload, with an extra non-null check on the string property handle.
      ApplicationAssert(guiElement != null, "ValidationFramework: IGUIValidatorControl.StoreMapping - guiElement mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorControl.StoreMapping - modelElementObject mustn't be null");
      ApplicationAssert(modelElementPropertyHandle != null, "ValidationFramework: IGUIValidatorControl.StoreMapping - modelElementPropertyHandle mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElement);

      // Stores both mapping directions for the string-handle key.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);
    }

    /// <summary>
    ///  IGUIValidatorControl - Method. 
    ///  Resets the mapping between (GUI element, modelElementObject, modelElementPropertyHandle).
    /// </summary>
    void IGUIValidatorControl.ResetMapping()
    {
      // Unlike the mapping clear inside Reset, this also resets guiElementManager. Stored errors
      // and ignore flags stay.
      InternalResetMappingWithGUIElementManager();
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Registers the specified universal error provider sink for the specified error class.
    /// </summary>
    void IGUIValidatorUniversal.RegisterUniversalErrorProviderSinkForErrorClass(
      uint validationErrorClass, IUniversalErrorProviderSink errorProvider)
    {
      // Only the sink is asserted. The class index is passed on without the range check that
      // RegisterErrorProviderForErrorClass performs.
      ApplicationAssert(errorProvider != null, "ValidationFramework: IGUIValidatorUniversal.RegisterUniversalErrorProviderSinkForErrorClass - errorProvider mustn't be null");
 
      customErrorProvider.RegisterUniversalErrorProviderSinkForErrorClass(validationErrorClass, errorProvider);
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element, and registers it.
    /// </summary>
    bool IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod,
                                                                object modelElementObject, int modelElementPropertyHandle, string guiElementHandle)
    {
      // Same preconditions as the Control variant, with a string GUI handle in place of a Control.
      ApplicationAssert(valueAsStringFromGUI != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - valueAsStringFromGUI mustn't be null");
      ApplicationAssert(valueParser != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - valueParser mustn't be null");
      ApplicationAssert(setMethod != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - setMethod mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - modelElementObject mustn't be null");
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - guiElementHandle mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      // GUI elements named by string are turned into IValidatedGUIElement keys in the same way as
      // Controls, so both kinds share the mapping and ignore dictionaries.
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElementHandle);

      // The mapping is stored before the ignore check and before parsing, as in the Control
      // variant.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);

      // An ignored element returns success with no parse and no model write.
      if (MustIgnoreGUIElement(validatedGuiElement))
        return true;

      T convertedValue;
      // A successful parse writes through setMethod. An earlier format error for this handle is
      // left stored.
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        setMethod(convertedValue);
        return true;
      }
      else
      {
        // Stores the parser's text as a FormatError with depth Unspec.
        ResultCollector.SetErrorText((uint)ValidationErrorClasses.FormatError, modelElementObject, modelElementPropertyHandle, valueParser.FormatErrorText);
        return false;
      }
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element - if the value changed -, and registers it.
    /// </summary>
    bool IGUIValidatorUniversal.ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod,
                                                                object modelElementObject, int modelElementPropertyHandle, string guiElementHandle, out bool valueChanged)
    {
      // Same change detection as the Control variant, ending in the universal
      // ValidateFormatAndUpdateModel.
      ApplicationAssert(getMethod != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - getMethod mustn't be null");

      T convertedValue;
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        // getMethod may be called three times; null on both sides counts as unchanged.
        valueChanged = (getMethod() == null && convertedValue != null) || (getMethod() != null && !getMethod().Equals(convertedValue));
      }
      else
      {
        valueChanged = false;
      }

      // valueChanged is computed before the delegated call can invoke setMethod.
      return ((IGUIValidatorUniversal)this).ValidateFormatAndUpdateModel<T>(valueAsStringFromGUI, valueParser, setMethod, modelElementObject,
        modelElementPropertyHandle, guiElementHandle);
    }


    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element, and registers it.
    /// </summary>
    bool IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod,
                                                                object modelElementObject, string modelElementPropertyHandle, string guiElementHandle)
    {
      // Adds a non-null check on the string property handle to the universal preconditions.
      ApplicationAssert(valueAsStringFromGUI != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - valueAsStringFromGUI mustn't be null");
      ApplicationAssert(valueParser != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - valueParser mustn't be null");
      ApplicationAssert(setMethod != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - setMethod mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - modelElementObject mustn't be null");
      ApplicationAssert(modelElementPropertyHandle != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - modelElementPropertyHandle mustn't be null");
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - guiElementHandle mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      // Looks up the wrapper for the string GUI handle.
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElementHandle);

      // Mapping is recorded even if the element is ignored or the input fails to parse.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);

      // An ignored element returns success without touching the model.
      if (MustIgnoreGUIElement(validatedGuiElement))
        return true;

      T convertedValue;
      // On success the value is written. Stored format errors stay until they are reset.
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        setMethod(convertedValue);
        return true;
      }
      else
      {
        // Failure stores the parser's text under FormatError with depth Unspec.
        ResultCollector.SetErrorText((uint)ValidationErrorClasses.FormatError, modelElementObject, modelElementPropertyHandle, valueParser.FormatErrorText);
        return false;
      }
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Validates the format of the string from a
    ///  GUI control, updates the appropriate model element - if the value changed -, and registers it.
    /// </summary>
    bool IGUIValidatorUniversal.ValidateFormatAndUpdateModelEx<T>(string valueAsStringFromGUI, IValueParser<T> valueParser, SetValue<T> setMethod, GetValue<T> getMethod,
                                                                object modelElementObject, string modelElementPropertyHandle, string guiElementHandle, out bool valueChanged)
    {
      // getMethod is asserted; the delegated call asserts the rest.
      ApplicationAssert(getMethod != null, "ValidationFramework: IGUIValidatorUniversal.ValidateFormatAndUpdateModel<T> - getMethod mustn't be null");

      T convertedValue;
      if (valueParser.ParseValue(valueAsStringFromGUI, out convertedValue))
      {
        // A null-aware Equals comparison between the current model value and the parsed value.
        valueChanged = (getMethod() == null && convertedValue != null) || (getMethod() != null && !getMethod().Equals(convertedValue));
      }
      else
      {
        valueChanged = false;
      }

      // Delegates after valueChanged has been set from the old model value.
      return ((IGUIValidatorUniversal)this).ValidateFormatAndUpdateModel<T>(valueAsStringFromGUI, valueParser, setMethod, modelElementObject,
        modelElementPropertyHandle, guiElementHandle);
    }


    /// <summary>
    ///  IGUIValidatorUniversal - Method. 
    ///  Resets the mapping between (GUI element, modelElementObject, modelElementPropertyHandle).
    /// </summary>
    void IGUIValidatorUniversal.ResetMapping()
    {
      // Clears both mapping directions and resets guiElementManager, as the Control variant does.
      InternalResetMappingWithGUIElementManager();
    }


    /// <summary>
    ///  IGUIValidatorUniversal - Method. 
    ///  Stores manually the relation between the (GUI, modelElementObject, modelElementPropertyHandle).
    /// </summary>
    void IGUIValidatorUniversal.StoreMapping(string guiElementHandle, object modelElementObject, int modelElementPropertyHandle)
    {
      // Both the handle string and the model object must be non-null.
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.StoreMapping - guiElementHandle mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorUniversal.StoreMapping - modelElementObject mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElementHandle);

      // Records the pairing without parsing or writing any value.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method. 
    ///  Stores manually the relation between the (GUI, modelElementObject, modelElementPropertyHandle).
    /// </summary>
    void IGUIValidatorUniversal.StoreMapping(string guiElementHandle, object modelElementObject, string modelElementPropertyHandle)
    {
      // Also requires a non-null string property handle.
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.StoreMapping - guiElementHandle mustn't be null");
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IGUIValidatorUniversal.StoreMapping - modelElementObject mustn't be null");
      ApplicationAssert(modelElementPropertyHandle != null, "ValidationFramework: IGUIValidatorUniversal.StoreMapping - modelElementPropertyHandle mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElementHandle);

      // Records the pairing in both directions.
      StoreMappingModel2GUI(modelElementHandle, validatedGuiElement);
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Registers the specified GUI element to be ignored by the formatting, validation and error activation methods.
    /// </summary>
    void IGUIValidatorUniversal.IgnoreGUIElement(string guiElementHandle, bool ignore)
    {
      // The flag is stored on the wrapper for this string handle, and false is kept explicitly.
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.IgnoreGUIElement<T> - guiElementHandle mustn't be null");

      IValidatedGUIElement validatedGuiElement = guiElementManager.GetGUIElement(guiElementHandle);
      InternalIgnoreGUIElement(validatedGuiElement, ignore);
    }

    /// <summary>
    ///  IGUIValidatorUniversal - Method.
    ///  Checks whether a specified GUI element has errors.
    ///</summary>
    bool IGUIValidatorUniversal.HasErrors(string guiElementHandle, params uint[] errorClasses)
    {
      // Checks the errors of every model handle mapped to this string-handle element.
      ApplicationAssert(guiElementHandle != null, "ValidationFramework: IGUIValidatorUniversal.IgnoreGUIElement<T> - guiElementHandle mustn't be null");

      IValidatedGUIElement guiElementToCheck = guiElementManager.GetGUIElement(guiElementHandle);
      return InternalGUIElementHasErrors(guiElementToCheck, errorClasses);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Resets all model errors, i.e., all errors of
    ///  errorClass 1 or higher.
    /// </summary>
    void IModelValidationResultCollector.ResetAllModelErrors()
    {
      // Starts at class 1, so class 0 is kept.
      for (uint currentErrorClass = 1; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
        ((IModelValidationResultCollector)this).ResetAllErrorsOfClass(currentErrorClass);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Resets all errors of a specified error class.
    /// </summary>
    void IModelValidationResultCollector.ResetAllErrorsOfClass(uint validationErrorClass)
    {
      // The class must be below numberOfErrorClasses.
      ApplicationAssert(validationErrorClass < numberOfErrorClasses, 
                        String.Format("ValidationFramework: IModelValidationResultCollector.ResetAllErrorsOfClass - error class {0} must be between 0 and {1}. Use IGUIValidatorGeneral.SetNumberOfErrorClasses if necessary",
                        validationErrorClass, numberOfErrorClasses - 1));

      // GetErrorDict4ErrorClass creates an empty dictionary if the class has none, so clearing an
      // unused class leaves an empty entry behind.
      IDictionary<long, IDictionary<ValidationResultDepth, string> > currentErrorDictionary = GetErrorDict4ErrorClass(validationErrorClass);
      currentErrorDictionary.Clear();
    }

    /// <summary>
    /// For each error class, removes the entries of every model element the group covers, then
    /// restarts the group's own result tracking. With recursive set, it repeats this for each child
    /// group.
    /// </summary>
    private void InternalResetAllErrorsOfGroup(IValidationGroup validationGroup, bool recursive)
    {
      for (uint currentErrorClass = 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
      {
        IDictionary<long, IDictionary<ValidationResultDepth, string> > currentErrorDictionary = GetErrorDict4ErrorClass(currentErrorClass);
        // Uses the concrete ValidationGroup type, because the assigned objects and elements are
        // read through its methods.
        ValidationGroup vg = validationGroup as ValidationGroup;
        foreach (object modelObject in vg.GetAssignedModelObjects())
        {
          // The keys are copied into a new List first, because removing from a Dictionary while
          // enumerating its Keys throws InvalidOperationException.
          foreach (long errorDictKey in new List<long>(currentErrorDictionary.Keys))
          {
            // Removes every handle that GUIValidatorUtil attributes to an assigned whole object,
            // whatever property handle it was built with.
            if (GUIValidatorUtil.BelongsInternalModelElementHandleToObject(errorDictKey, modelObject))
              currentErrorDictionary.Remove(errorDictKey);
          }
        }

        // Assigned single model elements are removed only on an exact handle match.
        foreach (long modelElement in vg.GetAssignedModelElements())
        {
          foreach (long errorDictKey in new List<long>(currentErrorDictionary.Keys))
          {
            if (modelElement == errorDictKey)
              currentErrorDictionary.Remove(errorDictKey);
          }
        }
      }

      // Called once per group after its errors are removed, so the group starts collecting results
      // again from a clean state.
      validationGroup.BeginModelValidationForThisGroup();

      if (recursive)
      {
        // The child groups are enumerated as ValidationGroup and cleared with the same recursive
        // flag.
        foreach(ValidationGroup vg in validationGroup.ChildGroups)        
          InternalResetAllErrorsOfGroup(vg, recursive);
      }
    }

    /// <summary>
    /// Clears only the given group, not its child groups.
    /// </summary>
    void IModelValidationResultCollector.ResetAllErrorsOfGroup(IValidationGroup validationGroup)
    {
      InternalResetAllErrorsOfGroup(validationGroup, false);
    }

    /// <summary>
    /// Clears the given group and every descendant group.
    /// </summary>
    void IModelValidationResultCollector.ResetAllErrorsOfGroupAndDescendantGroups(IValidationGroup validationGroup)
    {
      InternalResetAllErrorsOfGroup(validationGroup, true);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Checks whether there are format or model errors stored.
    /// </summary>
    bool IModelValidationResultCollector.HasErrors(params uint[] errorClasses)
    {
      // Same rule as the general HasErrors: no classes means all classes, and only non-empty texts
      // count.
      return ((IGUIValidatorGeneral)this).HasErrors(errorClasses);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Stores an error text for the model element specified and
    ///  the specified error class. 
    /// </summary>
    void IModelValidationResultCollector.SetErrorText(
      uint validationErrorClass, object modelElementObject, int modelElementPropertyHandle, string errorText)
    {
      ((IModelValidationResultCollector)this).SetErrorText(validationErrorClass, modelElementObject, modelElementPropertyHandle, errorText, ValidationResultDepth.Unspec);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Stores an error text for the model element specified and
    ///  the specified error class.
    /// </summary>
    void IModelValidationResultCollector.SetErrorText(
      uint validationErrorClass, object modelElementObject, string modelElementPropertyHandle, string errorText)
    {
      ((IModelValidationResultCollector)this).SetErrorText(validationErrorClass, modelElementObject, modelElementPropertyHandle, errorText, ValidationResultDepth.Unspec);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Stores an error text for the model element specified and
    ///  the specified error class.
    /// </summary>
    void IModelValidationResultCollector.SetErrorText(
      uint validationErrorClass, object modelElementObject, int modelElementPropertyHandle, string errorText, ValidationResultDepth validationResultDepth)
    {
      // Preconditions: class in range, and non-null model object and text.
      ApplicationAssert(validationErrorClass < numberOfErrorClasses, 
                        String.Format("ValidationFramework: IModelValidationResultCollector.ResetAllErrorsOfClass - error class {0} must be between 0 and {1}. Use IGUIValidatorGeneral.SetNumberOfErrorClasses if necessary",
                        validationErrorClass, numberOfErrorClasses - 1));
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IModelValidationResultCollector.SetErrorText - modelElementObject mustn't be null");
      ApplicationAssert(errorText != null, "ValidationFramework: IModelValidationResultCollector.SetErrorText - errorText mustn't be null");

      // Builds the handle with the int overload so it matches the mapping and the lookup methods.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      // Depth passed in by the caller, or Unspec from the four-argument overload.
      InternalSetErrorText(validationErrorClass, modelElementObject, modelElementHandle, errorText, validationResultDepth);
    }

    /// <summary>
    ///  IModelValidationResultCollector - Method.
    ///  Stores an error text for the model element specified and
    ///  the specified error class.
    /// </summary>
    void IModelValidationResultCollector.SetErrorText(
      uint validationErrorClass, object modelElementObject, string modelElementPropertyHandle, string errorText, ValidationResultDepth validationResultDepth)
    {
      // The same preconditions, plus a non-null string property handle.
      ApplicationAssert(validationErrorClass < numberOfErrorClasses, 
                        String.Format("ValidationFramework: IModelValidationResultCollector.ResetAllErrorsOfClass - error class {0} must be between 0 and {1}. Use IGUIValidatorGeneral.SetNumberOfErrorClasses if necessary",
                        validationErrorClass, numberOfErrorClasses - 1));
      ApplicationAssert(modelElementObject != null, "ValidationFramework: IModelValidationResultCollector.SetErrorText - modelElementObject mustn't be null");
      ApplicationAssert(modelElementPropertyHandle != null, "ValidationFramework: IModelValidationResultCollector.SetErrorText - modelElementPropertyHandle mustn't be null");
      ApplicationAssert(errorText != null, "ValidationFramework: IModelValidationResultCollector.SetErrorText - errorText mustn't be null");

      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      // Stores the text and registers the result with the group manager.
      InternalSetErrorText(validationErrorClass, modelElementObject, modelElementHandle, errorText, validationResultDepth);
    }

    /// <summary>
    /// Stores the text at [class][handle][depth] and reports the result to the group manager so the
    /// group's validity state can change.
    /// </summary>
    private void InternalSetErrorText(
      uint validationErrorClass, object modelElementObject, long internalModelElementHandle, string errorText, ValidationResultDepth validationResultDepth)
    {
      // Creates the per-class dictionary on first use.
      IDictionary<long, IDictionary<ValidationResultDepth, string> > currentErrorDictionary = GetErrorDict4ErrorClass(validationErrorClass);

      // Creates the per-depth dictionary the first time this handle gets an error in this class.
      if (!currentErrorDictionary.ContainsKey(internalModelElementHandle))
      {
        currentErrorDictionary[internalModelElementHandle] = new Dictionary<ValidationResultDepth, string>();
      }
      // Overwrites any earlier text for the same class, handle and depth: the last call wins.
      // Different depths coexist, for example Weak "a" and Strong "b" both stay stored.
      currentErrorDictionary[internalModelElementHandle][validationResultDepth] = errorText;

      // Every call is registered with the group manager, including calls with an empty text.
      validationGroupManager.RegisterValidationResult(modelElementObject, internalModelElementHandle, validationResultDepth);
    }

    /// <summary>
    /// Clears both directions together so they stay consistent. The GUI element wrappers are kept.
    /// </summary>
    private void InternalResetMapping()
    {
      dictModelElement2GUIElements.Clear();
      dictGUIElement2ModelElements.Clear();
    }

    /// <summary>
    /// Full mapping reset, used by the ResetMapping interface methods.
    /// </summary>
    private void InternalResetMappingWithGUIElementManager()
    {
      InternalResetMapping();
      guiElementManager.Reset();
    }

    /// <summary>
    /// Resets each mapped control one by one, then calls the provider-wide reset. A control mapped
    /// to several handles is reset once per handle.
    /// </summary>
    private void ResetAllErrorProviders()
    {
      foreach (IDictionary<IValidatedGUIElement, bool> mapValidatedGUIElements in dictModelElement2GUIElements.Values)
      {
        foreach (IValidatedGUIElement validatedGUIElement in mapValidatedGUIElements.Keys)
        {
          customErrorProvider.ResetErrorString(validatedGUIElement);
        }
      }
      // Also runs when nothing is mapped, so errors shown on elements that are no longer mapped
      // are cleared as well.
      customErrorProvider.ResetAllErrors();
    }

    /// <summary>
    /// Clears the FormatError class only.
    /// </summary>
    private void ResetAllFormatErrors()
    {
      ((IModelValidationResultCollector)this).ResetAllErrorsOfClass((uint)ValidationErrorClasses.FormatError);
    }

    /// <summary>
    /// Clears classes 1 and up.
    /// </summary>
    private void ResetAllModelErrors()
    {
      ((IModelValidationResultCollector)this).ResetAllModelErrors();
    }

    /// <summary>
    /// Adds the pair to both directions, creating the inner sets on first use. Repeated calls with
    /// the same pair change nothing.
    /// </summary>
    private void StoreMappingModel2GUI(long internalModelElementHandle, IValidatedGUIElement validatedGUIElement)
    {
      if (!dictModelElement2GUIElements.ContainsKey(internalModelElementHandle))
      {
        IDictionary<IValidatedGUIElement, bool> mapGUIElements = new Dictionary<IValidatedGUIElement, bool>();
        dictModelElement2GUIElements[internalModelElementHandle] = mapGUIElements;
      }
      dictModelElement2GUIElements[internalModelElementHandle][validatedGUIElement] = true;

      if (!dictGUIElement2ModelElements.ContainsKey(validatedGUIElement))
      {
        IDictionary<long, bool> mapModelElements = new Dictionary<long, bool>();
        dictGUIElement2ModelElements[validatedGUIElement] = mapModelElements;
      }
      dictGUIElement2ModelElements[validatedGUIElement][internalModelElementHandle] = true;
    }

    /// <summary>
    /// Returns the live per-class dictionary, creating and storing an empty one if missing. Calling
    /// it therefore adds an entry, and Clear or Remove on the result changes the stored errors.
    /// </summary>
    private IDictionary<long, IDictionary<ValidationResultDepth,string>> GetErrorDict4ErrorClass(uint validationErrorClass)
    {

      IDictionary<long, IDictionary<ValidationResultDepth, string> > currentErrorDictionary;
      if (!dictErrorClass2Errors.ContainsKey(validationErrorClass))
      {
        currentErrorDictionary = new Dictionary<long, IDictionary<ValidationResultDepth, string> >();
        dictErrorClass2Errors[validationErrorClass] = currentErrorDictionary;
      }
      else 
      {
        currentErrorDictionary = dictErrorClass2Errors[validationErrorClass];
      }      
  
      return currentErrorDictionary;
    }

    /// <summary>
    /// Returns an empty List for an unmapped element, otherwise the live Keys collection of the
    /// reverse map.
    /// </summary>
    private ICollection<long> GetModelElementsForGUIElement(IValidatedGUIElement guiElement)
    {
      IDictionary<long, bool> modelElementsOfGUIElement;
      dictGUIElement2ModelElements.TryGetValue(guiElement, out modelElementsOfGUIElement);
      if (modelElementsOfGUIElement == null)
        return new List<long>();
      else
        return modelElementsOfGUIElement.Keys;
    }

    /// <summary>
    /// Returns an empty List for an unmapped handle, otherwise the live Keys collection of the
    /// forward map.
    /// </summary>
    private ICollection<IValidatedGUIElement> GetGUIElementsForModelElement(long internalModelElementHandle)
    {
      IDictionary<IValidatedGUIElement, bool> guiElementsOfModelElement;
      dictModelElement2GUIElements.TryGetValue(internalModelElementHandle, out guiElementsOfModelElement);
      if (guiElementsOfModelElement == null)
        return new List<IValidatedGUIElement>();
      else
        return guiElementsOfModelElement.Keys;
    }


    /// <summary>
    /// Stores an explicit flag. It is checked before any derived rule in MustIgnoreGUIElement.
    /// </summary>
    private void InternalIgnoreGUIElement(IValidatedGUIElement guiElement, bool ignore)
    {
      dictGUIElementsToIgnore[guiElement] = ignore;
    }

    /// <summary>
    /// Stores an explicit flag. It is checked before any derived rule in MustIgnoreModelElement.
    /// </summary>
    private void InternalIgnoreModelElement(long internalModelElementHandle, bool ignore)
    {
      dictModelElementsToIgnore[internalModelElementHandle] = ignore;
    }


    /// <summary>
    /// Scans every stored error in the requested classes (all classes if none are given), looking
    /// for a handle mapped to this element. The model element ignore map is not consulted, and the
    /// class range is not asserted.
    /// </summary>
    private bool InternalGUIElementHasErrors(IValidatedGUIElement guiElementToCheck, params uint[] errorClasses)
    {
      IList<uint> errorClassesToCheck = new List<uint>();
      foreach (uint currentErrorClass in errorClasses)
        errorClassesToCheck.Add(currentErrorClass);

      if (errorClassesToCheck.Count == 0)
      {
        for (uint currentErrorClass = 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
          errorClassesToCheck.Add(currentErrorClass);
      }

      foreach (uint currentErrorClass in errorClassesToCheck)
      {
        IDictionary<long, IDictionary<ValidationResultDepth, string> > errorDict = GetErrorDict4ErrorClass(currentErrorClass);
        foreach (KeyValuePair<long, IDictionary<ValidationResultDepth, string> > kvp in errorDict)
        {
          long internalModelElementHandle = kvp.Key;
          foreach (KeyValuePair<ValidationResultDepth, string> kvp2 in kvp.Value)
          {
            string errorText = kvp2.Value;

            if (dictModelElement2GUIElements.ContainsKey(internalModelElementHandle))
            {
              IDictionary<IValidatedGUIElement, bool> mapModelElement2GUIElements = dictModelElement2GUIElements[internalModelElementHandle];
              foreach (IValidatedGUIElement otherGuiElement in mapModelElement2GUIElements.Keys)
              {
                // The first matching entry decides the result: true if its text is non-empty,
                // false if it is empty, with no further search.
                if (guiElementToCheck == otherGuiElement && !MustIgnoreGUIElement(otherGuiElement))
                  return !String.IsNullOrEmpty(errorText);
              }
            }
          }
        }
      }
      // Reached when no stored error belongs to a handle mapped to this element, or when the
      // element is ignored.
      return false;
    }

    /// <summary>
    /// Checks one handle across the requested classes, or across all classes if none are given.
    /// </summary>
    private bool InternalModelElementHasErrors(long internalModelElementHandle, params uint[] errorClasses) 
    {
      IList<uint> errorClassesToCheck = new List<uint>();
      foreach (uint currentErrorClass in errorClasses)
        errorClassesToCheck.Add(currentErrorClass);

      if (errorClassesToCheck.Count == 0)
      {
        for (uint currentErrorClass = 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
          errorClassesToCheck.Add(currentErrorClass);
      }

      foreach (uint currentErrorClass in errorClassesToCheck)
      {
        IDictionary<long, IDictionary<ValidationResultDepth, string> > errorDict = GetErrorDict4ErrorClass(currentErrorClass);

        // GetErrorDict4ErrorClass on the line above may create empty class dictionaries as a side
        // effect of this read.
        if (errorDict.ContainsKey(internalModelElementHandle))
        {
          IDictionary<ValidationResultDepth, string> mapValidationResult = errorDict[internalModelElementHandle];
          // An ignored handle skips this class and moves on to the next, so it ends up false.
          if (!MustIgnoreModelElement(internalModelElementHandle))
          {
            foreach (KeyValuePair<ValidationResultDepth, string> kvp in mapValidationResult)
            {
              string errorText = kvp.Value;

              // Returns on the first depth entry found in the lowest-listed class that has one:
              // true for non-empty text, false for empty text.
              return !String.IsNullOrEmpty(errorText);
            }
          }
        }
      }
      // No entry for this handle in any checked class.
      return false;
    }

    /// <summary>
    /// An explicit flag wins. Otherwise an unmapped element is not ignored, and a mapped element is
    /// ignored only if every one of its model handles is explicitly flagged true.
    /// </summary>
    private bool MustIgnoreGUIElement(IValidatedGUIElement guiElement)
    {
      if (dictGUIElementsToIgnore.ContainsKey(guiElement))
        return dictGUIElementsToIgnore[guiElement];

      ICollection<long> modelElementHandlesOfGUIElement = GetModelElementsForGUIElement(guiElement);

      // GUI is not known to User
      if (modelElementHandlesOfGUIElement.Count == 0)
        return false;

      // For example, a control mapped to handles A and B, with only A flagged, returns false at B.
      foreach (long modelElementHandleOfGUIElement in modelElementHandlesOfGUIElement)
      {
        bool result = false;
        // A handle that is missing from the map counts as not ignored.
        if (dictModelElementsToIgnore.ContainsKey(modelElementHandleOfGUIElement) && dictModelElementsToIgnore[modelElementHandleOfGUIElement])
        {
          result = true;
        }
        if (!result)
          return false;
      }
      // All mapped handles are flagged true.
      return true;
    }

    /// <summary>
    /// The same rule as MustIgnoreGUIElement in reverse: an explicit flag wins, an unmapped handle
    /// is not ignored, and a mapped handle is ignored only if all of its GUI elements are
    /// explicitly flagged true.
    /// </summary>
    private bool MustIgnoreModelElement(long internalModelElementHandle)
    {
      if (dictModelElementsToIgnore.ContainsKey(internalModelElementHandle))
        return dictModelElementsToIgnore[internalModelElementHandle];

      ICollection<IValidatedGUIElement> guiElementsOfModelElement = GetGUIElementsForModelElement(internalModelElementHandle);

      // ModelElement is not known to the GUI
      if (guiElementsOfModelElement.Count == 0)
        return false;

      foreach (IValidatedGUIElement guiElementOfModelElement in guiElementsOfModelElement)
      {
        bool result = false;
        // A GUI element missing from the ignore map counts as not ignored.
        if (dictGUIElementsToIgnore.ContainsKey(guiElementOfModelElement) && dictGUIElementsToIgnore[guiElementOfModelElement])
        {
          result = true;
        }
        if (!result)
          return false;
      }
      // Every mapped GUI element is flagged true.
      return true;
    }

    /// <summary>
    /// Searches the classes in ascending order and the handles in the caller's order. Among the
    /// entries that pass the group rules and the ignore check, it keeps the one with the lowest
    /// depth enum value. After each handle that has entries it returns if the chosen text is
    /// non-empty, so the lowest class with such a text wins.
    /// </summary>
    private string GetErrorTextBasedOnPriorityAndGroupRules(IEnumerable<long> modelElements,
                                                            out uint errorClassToUse)
    {
     
      // Stays 0 when nothing is found, which cannot be told apart from class 0 without looking at
      // the returned text.
      errorClassToUse = 0;


      // Unspec with an empty text is the "nothing chosen yet" marker. A real entry stored with
      // depth Unspec leaves the key at Unspec, so any later accepted entry replaces it.
      KeyValuePair<ValidationResultDepth, string> currentValidationResult = new KeyValuePair<ValidationResultDepth,string>(ValidationResultDepth.Unspec, String.Empty);

      for (uint currentErrorClass = 0; currentErrorClass < numberOfErrorClasses; ++currentErrorClass)
      {
        IDictionary<long, IDictionary<ValidationResultDepth, string> > currentErrorDictionary = GetErrorDict4ErrorClass(currentErrorClass);
        foreach (long internalModelElementHandle in modelElements)
        {
          if (currentErrorDictionary.ContainsKey(internalModelElementHandle))
          {
            IDictionary<ValidationResultDepth, string> mapValidationResult = currentErrorDictionary[internalModelElementHandle];
            foreach (KeyValuePair<ValidationResultDepth, string> kvp in mapValidationResult)
            {
              string newErrorText = kvp.Value;
              ValidationResultDepth newValidationResultDepth = kvp.Key;

              IValidationGroup validationGroup = validationGroupManager.GetGroupOfModelElement(internalModelElementHandle);
              if (validationGroup != null)
              {
                // As in the activation method, groups require a display depth to have been set
                // after validation.
                ApplicationAssert(validationGroupManager.LastRequestedValidationDisplayDepth != ValidationDisplayDepth.Unspec,
                                  "You must call IGUIValidatorGroups.UpdateValidationDisplayDepthAfterValidation after validation when using groups!");
              }

              // The same group display rule as ActivateErrorProvidersForFormatAndModelErrors,
              // applied per depth entry.
              if (validationGroup == null ||
                  (validationGroup.ValidationDisplayDepth == ValidationDisplayDepth.Strong &&
                  (validationGroup.GetValidityState(ValidationResultDepth.Weak) == ValidityState.Invalid || 
                   validationGroup.GetValidityState(ValidationResultDepth.Strong) == ValidityState.Invalid) ) ||
                  (validationGroup.ValidationDisplayDepth == ValidationDisplayDepth.Weak &&
                   validationGroup.GetValidityState(ValidationResultDepth.Weak) == ValidityState.Invalid && newValidationResultDepth == ValidationResultDepth.Weak))
              {

                if (!MustIgnoreModelElement(internalModelElementHandle))
                {
                  // Compares the underlying enum values: a lower value replaces the current choice
                  // and records this class.
                  if (currentValidationResult.Key == ValidationResultDepth.Unspec || newValidationResultDepth < currentValidationResult.Key)
                  {
                    errorClassToUse = currentErrorClass;
                    currentValidationResult = kvp;
                  }
                }
              }
            }
            // The choice carries over between handles and classes. The method returns once the
            // chosen text is non-empty.
            if (!String.IsNullOrEmpty(currentValidationResult.Value))
              return currentValidationResult.Value;
          }
        }
      }
      // No visible error for any of the handles.
      return String.Empty;
    }


    /// <summary>
    /// Forwards to GUIValidatorUtil.ApplicationAssert with the condition and message unchanged.
    /// </summary>
    internal static void ApplicationAssert(bool conditionResult, string assertString)
    {
      GUIValidatorUtil.ApplicationAssert(conditionResult, assertString);
    }
        
    /// <summary>
    ///  IGUIValidatorGeneral - Method.
    ///  Sets the number of error classes.
    /// </summary>
    public void SetNumberOfErrorClasses(uint numOfErrorClasses)
    {
      // Zero is rejected, because every class loop would then be empty.
      ApplicationAssert(numOfErrorClasses != 0, "ValidationFramework: SetNumberOfErrorClasses must be called with a number > 0");

      // Lowering the count does not delete errors stored for higher classes. They stay in
      // dictErrorClass2Errors but are skipped by every loop bounded by this count.
      numberOfErrorClasses = numOfErrorClasses;
      // Keeps the provider's class count equal to this one.
      customErrorProvider.SetNumberOfErrorClasses(numOfErrorClasses);
    }

    /// <summary>
    ///  Dispose method, removes the validation error icons of the standard provider
    /// </summary>
    public void Dispose()
    {
      // The standard providers come from the shared statics instance, so they are cleared inside
      // the RunBlockInCriticalSection scope on that instance.
      using(new RunBlockInCriticalSection(ValidationFrameworkStatics.Instance))
      {
        for (uint errorProviderIndex = 0; errorProviderIndex<numberOfErrorClasses; ++errorProviderIndex)
        {
          // Clears the standard provider for each index from 0 to the current class count minus
          // one.
          ErrorProvider validationErrorProvider = ValidationFrameworkStatics.GetStandardErrorProvider(errorProviderIndex);
          validationErrorProvider.Clear();
        }
      }

      // Disposed after the standard providers are cleared.
      customErrorProvider.Dispose();
    }

    /// <summary>
    /// A group for a whole model object. Errors of any of its properties fall under the group.
    /// </summary>
    IValidationGroup IGUIValidatorGroups.CreateValidationGroup(object modelElementObject, IValidationGroup parentGroup)
    {
      return validationGroupManager.CreateValidationGroup(modelElementObject, parentGroup);
    }

    IValidationGroup IGUIValidatorGroups.CreateValidationGroup(object modelElementObject, int modelElementPropertyHandle, IValidationGroup parentGroup)
    {
      // A group for a single property, built from the same handle key that errors use.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      return validationGroupManager.CreateValidationGroup(modelElementHandle, parentGroup);
    }

    IValidationGroup IGUIValidatorGroups.CreateValidationGroup(object modelElementObject, string modelElementPropertyHandle, IValidationGroup parentGroup)
    {
      // Single-property group with a string property handle.
      long modelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
      return validationGroupManager.CreateValidationGroup(modelElementHandle, parentGroup);
    }

    void IGUIValidatorGroups.DeleteAllGroups()
    {
      // Removes the top-level groups through validationGroupManager.RemoveAllTopLevelGroups.
      validationGroupManager.RemoveAllTopLevelGroups();
    }

    void IGUIValidatorGroups.BeginModelValidationForAllGroups()
    {
      // Resetting the depth to Unspec makes the display methods assert until
      // UpdateValidationDisplayDepthAfterValidation is called again.
      validationGroupManager.LastRequestedValidationDisplayDepth = ValidationDisplayDepth.Unspec;
      // Clears the validity results of the groups so the new validation pass starts from nothing.
      validationGroupManager.ResetAllValidationResultsOfGroups();
    }

    void IGUIValidatorGroups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth validationDisplayDepth)
    {
      // Only Weak or Strong is accepted; Unspec is rejected by an assertion.
      ApplicationAssert(validationDisplayDepth != ValidationDisplayDepth.Unspec, "ValidationDisplayDepth.Unspec is not valid. Specify Weak or Strong!");
      // Recording the depth here satisfies the assertion in the display methods.
      validationGroupManager.LastRequestedValidationDisplayDepth = validationDisplayDepth;
      // Applies the chosen depth to the groups, which is what the display rules then read through
      // ValidationDisplayDepth.
      validationGroupManager.UpdateValidationDisplayDepthAfterValidation(validationDisplayDepth);
    }    
  }
}
