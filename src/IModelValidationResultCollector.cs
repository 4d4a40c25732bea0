namespace Vector.ValidationFramework
{
    using System;

    // model result collector interface
    public interface IModelValidationResultCollector
    {
        // resets all stored model errors
        void ResetAllModelErrors();

        // Resets all errors of a certain error class
        void ResetAllErrorsOfClass(uint validationErrorClass);

        // Resets all errors belonging to an error class and belonging to a certain validation group
        // For a general description of validation groups please refer to chm doc
        void ResetAllErrorsOfGroup(IValidationGroup validationGroup);

        // Resets all errors belonging to an error class and belonging to a certain validation group and to their child groups
        // For a general description of validation groups please refer to chm doc
        void ResetAllErrorsOfGroupAndDescendantGroups(IValidationGroup validationGroup);

        // checks if there exist model validation errors at all
        bool HasErrors(params uint[] errorClasses);

        // model error setting
        void SetErrorText(uint validationErrorClass, Object modelElementObject, Int32 modelElementPropertyHandle, string errorText);
        /// <summary>
        /// The string handle overload is equivalent to the Int32 one.
        /// </summary>
        void SetErrorText(uint validationErrorClass, Object modelElementObject, string modelElementPropertyHandle, string errorText);
        /// <summary>
        /// Overloads without a depth leave the depth unspecified; an Unspec depth replaces an
        /// existing error of a class that passes the class check.
        /// </summary>
        void SetErrorText(uint validationErrorClass, Object modelElementObject, Int32 modelElementPropertyHandle, string errorText, ValidationResultDepth validationResultDepth);
        void SetErrorText(uint validationErrorClass, Object modelElementObject, string modelElementPropertyHandle, string errorText, ValidationResultDepth validationResultDepth);
    }
}
