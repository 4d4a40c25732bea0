/*
 * A node in a tree of validation groups. Each group holds model objects and model element handles
 * of type long, plus a validity state for each result depth. Every construction, child change and
 * assignment change calls InvalidateAssignmentCache on the ValidationGroupManager, so the manager
 * rebuilds whatever it derives from assignments. BeginModelValidationForThisGroup marks both
 * depths Valid, and later SetValidityState calls can mark a depth Invalid. Queries over a subtree
 * treat Invalid anywhere as stronger than Valid anywhere; with neither present, the result is
 * Unspec.
 */
namespace Vector.ValidationFramework
{
    using System.Collections.Generic;

    internal class ValidationGroup : IValidationGroup
    {
        /// <summary>
        /// Null for a root group.
        /// </summary>
        private IValidationGroup parentGroup;
        private List<IValidationGroup> childGroups = new List<IValidationGroup>();

        private ValidationDisplayDepth validationDisplayDepth;

        private ValidationGroupManager validationGroupManager;

        /// <summary>
        /// A depth with no entry reads as Unspec.
        /// </summary>
        private Dictionary<ValidationResultDepth, ValidityState> dictValidationResultDepth2ValidityState = new Dictionary<ValidationResultDepth, ValidityState>();

        private List<object> assignedModelObjects = new List<object>();
        /// <summary>
        /// Handles built by GUIValidatorUtil from an object with an Int32 or a string property
        /// handle, so both overload families share this list.
        /// </summary>
        private List<long> assignedModelElements = new List<long>();

        /// <summary>
        /// parentGroup must be null or a ValidationGroup, because the cast with as yields null for
        /// any other implementation.
        /// </summary>
        internal ValidationGroup(ValidationGroupManager mgr, IValidationGroup parentGroup)
        {
            this.validationGroupManager = mgr;
            mgr.InvalidateAssignmentCache();

            this.parentGroup = parentGroup;
            if (parentGroup != null)
            {
                (parentGroup as ValidationGroup).AddChildGroup(this);
            }
        }

        #region IValidationGroup Members

        public IValidationGroup ParentGroup
        {
            get { return this.parentGroup; }
        }

        /// <summary>
        /// Returns the live list, so callers see children that are added or removed later.
        /// </summary>
        public IEnumerable<IValidationGroup> ChildGroups
        {
            get { return this.childGroups; }
        }

        /// <summary>
        /// Starts at Unspec (the default enum value); the setter exists only on this class, not on
        /// the interface.
        /// </summary>
        public ValidationDisplayDepth ValidationDisplayDepth
        {
            get { return this.validationDisplayDepth; }
            set { this.validationDisplayDepth = value; }
        }

        /// <summary>
        /// For example, before any validation both depths read Unspec; after
        /// BeginModelValidationForThisGroup they read Valid.
        /// </summary>
        public ValidityState GetValidityState(ValidationResultDepth validationResultDepth)
        {
            if (!this.dictValidationResultDepth2ValidityState.ContainsKey(validationResultDepth))
            {
                return ValidityState.Unspec;
            }

            return this.dictValidationResultDepth2ValidityState[validationResultDepth];
        }

        /// <summary>
        /// For example, a Valid parent with one Invalid grandchild gives Invalid; an Unspec parent
        /// with one Valid child gives Valid.
        /// </summary>
        public ValidityState GetValidityStateIncludingChildGroups(ValidationResultDepth validationResultDepth)
        {
            if (IsInvalidStateOfGroupOrDescendantGroup(this, validationResultDepth))
            {
                return ValidityState.Invalid;
            }
            else if (IsValidStateOfGroupOrDescendantGroup(this, validationResultDepth))
            {
                return ValidityState.Valid;
            }
            else
            {
                return ValidityState.Unspec;
            }            
        }

        /// <summary>
        /// Depth-first over the whole subtree, children before the group itself, stopping at the
        /// first Invalid found.
        /// </summary>
        private static bool IsInvalidStateOfGroupOrDescendantGroup(IValidationGroup group, ValidationResultDepth validationResultDepth)
        {
            foreach (IValidationGroup childGroup in group.ChildGroups)
            {
                if (IsInvalidStateOfGroupOrDescendantGroup(childGroup, validationResultDepth))
                {
                    return true;
                }
            }

            if (group.GetValidityState(validationResultDepth) == ValidityState.Invalid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the Invalid search: true as soon as any group in the subtree reads Valid at this
        /// depth.
        /// </summary>
        private bool IsValidStateOfGroupOrDescendantGroup(IValidationGroup group, ValidationResultDepth validationResultDepth)
        {
            foreach (IValidationGroup childGroup in group.ChildGroups)
            {
                if (IsValidStateOfGroupOrDescendantGroup(childGroup, validationResultDepth))
                {
                    return true;
                }
            }

            if (group.GetValidityState(validationResultDepth) == ValidityState.Valid)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A root group is removed through the manager; a child is removed from its parent's list.
        /// </summary>
        public void RemoveFromParent()
        {
            if (this.parentGroup != null)
            {
                (this.parentGroup as ValidationGroup).RemoveChildGroup(this);
            }
            else
            {
                this.validationGroupManager.RemoveTopLevelGroup(this);
            }

            this.validationGroupManager.InvalidateAssignmentCache();
        }

        /// <summary>
        /// Only this group's states are set; child groups keep their own.
        /// </summary>
        public void BeginModelValidationForThisGroup()
        {
            SetValidityState(ValidationResultDepth.Weak, ValidityState.Valid);
            SetValidityState(ValidationResultDepth.Strong, ValidityState.Valid);

            // Resets the manager's last requested display depth to Unspec.
            this.validationGroupManager.LastRequestedValidationDisplayDepth = Vector.ValidationFramework.ValidationDisplayDepth.Unspec;
        }

        public void AddAssignedModelObject(object modelElementObject)
        {
            InternalAddAssignedModelObject(modelElementObject);
        }

        public void RemoveAssignedModelObject(object modelElementObject)
        {
            InternalRemoveAssignedModelObject(modelElementObject);
        }

        public void AddAssignedModelElement(object modelElementObject, int modelElementPropertyHandle)
        {
            // Folds the object and its property handle into one long, the form in which
            // assignments are stored and compared.
            long internalModelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
            InternalAddAssignedModelElement(internalModelElementHandle);
        }

        public void RemoveAssignedModelElement(object modelElementObject, int modelElementPropertyHandle)
        {
            long internalModelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
            InternalRemoveAssignedModelElement(internalModelElementHandle);
        }

        public void AddAssignedModelElement(object modelElementObject, string modelElementPropertyHandle)
        {
            long internalModelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
            InternalAddAssignedModelElement(internalModelElementHandle);
        }

        public void RemoveAssignedModelElement(object modelElementObject, string modelElementPropertyHandle)
        {
            long internalModelElementHandle = GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, modelElementPropertyHandle);
            InternalRemoveAssignedModelElement(internalModelElementHandle);
        }

        #endregion

        #region Private functions

        private void RemoveChildGroup(IValidationGroup group)
        {
            this.childGroups.Remove(group);

            this.validationGroupManager.InvalidateAssignmentCache();
        }

        private void AddChildGroup(IValidationGroup group)
        {
            this.childGroups.Add(group);

            this.validationGroupManager.InvalidateAssignmentCache();
        }

        #endregion Private functions

        #region Internal functions

        /// <summary>
        /// Overwrites any earlier state for the depth.
        /// </summary>
        internal void SetValidityState(ValidationResultDepth validationResultDepth, ValidityState validityState)
        {
            this.dictValidationResultDepth2ValidityState[validationResultDepth] = validityState;
        }

        /// <summary>
        /// Returns the live list, not a snapshot.
        /// </summary>
        internal IEnumerable<object> GetAssignedModelObjects()
        {
            return this.assignedModelObjects;
        }

        internal void InternalAddAssignedModelObject(object modelObject)
        {
            // Duplicates are skipped according to List.Contains, which uses Equals.
            if (!this.assignedModelObjects.Contains(modelObject))
            {
                this.assignedModelObjects.Add(modelObject);
            }

            // Invalidates the cache even when nothing was added.
            this.validationGroupManager.InvalidateAssignmentCache();
        }

        internal void InternalRemoveAssignedModelObject(object modelObject)
        {
            if (this.assignedModelObjects.Contains(modelObject))
            {
                this.assignedModelObjects.Remove(modelObject);
            }

            this.validationGroupManager.InvalidateAssignmentCache();
        }

        internal IEnumerable<long> GetAssignedModelElements()
        {
            return this.assignedModelElements;
        }

        internal void InternalAddAssignedModelElement(long internalModelElementHandle)
        {
            // Duplicate handles are skipped.
            if (!this.assignedModelElements.Contains(internalModelElementHandle))
            {
                this.assignedModelElements.Add(internalModelElementHandle);
            }

            this.validationGroupManager.InvalidateAssignmentCache();
        }

        internal void InternalRemoveAssignedModelElement(long internalModelElementHandle)
        {
            if (this.assignedModelElements.Contains(internalModelElementHandle))
            {
                this.assignedModelElements.Remove(internalModelElementHandle);
            }

            // Invalidates the cache even when the handle was not present.
            this.validationGroupManager.InvalidateAssignmentCache();
        }

        #endregion Internal functions
    }
}
