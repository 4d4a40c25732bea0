namespace Vector.ValidationFramework
{
    using System;
    using System.Windows.Forms;

	/// <summary>
	/// Creation and lifetime of validation groups; the parent argument is null for a top-level
	/// group.
	/// </summary>
	public interface IGUIValidatorGroups
	{
        // Create a root group with a specific model object
        IValidationGroup CreateValidationGroup(object modelElementObject, IValidationGroup parentGroup);
        // Create a root group with a specific model element
        IValidationGroup CreateValidationGroup(object modelElementObject, Int32 modelElementPropertyHandle, IValidationGroup parentGroup);
        /// <summary>
        /// The model element overloads assign a single property of the object rather than the whole
        /// object.
        /// </summary>
        IValidationGroup CreateValidationGroup(object modelElementObject, string modelElementPropertyHandle, IValidationGroup parentGroup);

        // remove all groups, basically brings the validator into the same state as directly after its construction
        void DeleteAllGroups();

        // sets all validity states of all groups to unspec
        void BeginModelValidationForAllGroups();

        // this function will be called by the GroupManager, when a model validation finished
        void UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth validationDisplayDepth);
	}
}
