namespace Vector.ValidationFramework
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A group collects model objects and elements so that validity can be queried per group and
    /// per subtree.
    /// </summary>
    public interface IValidationGroup
    {
        // model assignment functions for validation groups
        void AddAssignedModelObject(Object modelElementObject);
        /// <summary>
        /// Removing something that was not assigned has no effect.
        /// </summary>
        void RemoveAssignedModelObject(Object modelElementObject);
        /// <summary>
        /// Adding the same element again has no effect, because assignments are kept unique.
        /// </summary>
        void AddAssignedModelElement(Object modelElementObject, Int32 modelElementPropertyHandle);
        void RemoveAssignedModelElement(Object modelElementObject, Int32 modelElementPropertyHandle);
        void AddAssignedModelElement(Object modelElementObject, string modelElementPropertyHandle);
        void RemoveAssignedModelElement(Object modelElementObject, string modelElementPropertyHandle);

        // Removes this group from its parent group
        void RemoveFromParent();

        // returns parent group of this group
        // if this group is a root group null is returned
        IValidationGroup ParentGroup { get; }

        // returns all child groups of this group
        // the child groups are implicitly defined by the parent groups
        // if this group does not have any child groups, an empty list is returned
        IEnumerable<IValidationGroup> ChildGroups { get; }

        // returns validation display depth of this group
        // whereas Strong >>corresponds<< to Strong and Weak to Strong & Weak
        ValidationDisplayDepth ValidationDisplayDepth { get; }

        // queries the validation state of this group for a certain validation result depth
        ValidityState GetValidityState(ValidationResultDepth validationResultDepth);

        // queries the validation state of this group and all child groups for a certain validation result depth
        ValidityState GetValidityStateIncludingChildGroups(ValidationResultDepth validationResultDepth);

        // this function is called by the validation manager, when a new model validation is to be performed
        // all validation results stored for this group are set to valid
        void BeginModelValidationForThisGroup();
    }
}
