using System.Collections.Generic;

namespace Vector.ValidationFramework
{
   /// <summary>
   /// Keeps the tree of validation groups and maps model objects and model element handles to the
   /// group they are assigned to, so that validation results can mark the right group invalid.
   /// </summary>
   internal class ValidationGroupManager
   {
      #region Constructor

      internal ValidationGroupManager()
      {
         // no validation requested yet
         LastRequestedValidationDisplayDepth = ValidationDisplayDepth.Unspec;
      }

      #endregion

      #region Properties and Members

      // internal
      internal ValidationDisplayDepth LastRequestedValidationDisplayDepth { get; set; }

      // top level groups, each holding its child groups
      private List<ValidationGroup> topLevelGroups = new List<ValidationGroup>();

      #endregion

      #region IGUIValidatorGroups

      /// <summary>
      /// Removes a top level group
      /// </summary>
      internal void RemoveTopLevelGroup(IValidationGroup group)
      {
         // Does not call InvalidateAssignmentCache, so assignments of the removed group stay in
         // the cache until something else invalidates it.
         topLevelGroups.Remove(group as ValidationGroup);
      }

      /// <summary>
      /// Removes all top level groups
      /// </summary>
      internal void RemoveAllTopLevelGroups()
      {
         topLevelGroups.Clear();
         // The cached assignments refer to the cleared groups, so the cache must be rebuilt on
         // next use.
         InvalidateAssignmentCache();
      }

      #endregion

      #region IGUIValidatorGroup

      // internal
      // creates a new validation group below the optional parent group
      private ValidationGroup InternalCreateValidationGroup(IValidationGroup parentGroup)
      {
         // Only top level groups go into the list; a child is found through its parent's
         // ChildGroups.
         ValidationGroup newGroup = new ValidationGroup(this, parentGroup);

         if (parentGroup == null)
         {
            // we add this one as a top level node
            topLevelGroups.Add(newGroup);
         }

         return (newGroup);
      }

      #endregion

      #region Other methods

      /// <summary>
      /// The new group and its assignment both invalidate the assignment cache, so the next lookup
      /// sees the new group.
      /// </summary>
      internal IValidationGroup CreateValidationGroup(object modelObject, IValidationGroup parentGroup)
      {
         ValidationGroup newGroup = InternalCreateValidationGroup(parentGroup);

         newGroup.AddAssignedModelObject(modelObject);

         return (newGroup);
      }

      internal IValidationGroup CreateValidationGroup(long internalModelElementHandle, IValidationGroup parentGroup)
      {
         ValidationGroup newGroup = InternalCreateValidationGroup(parentGroup);

         newGroup.InternalAddAssignedModelElement(internalModelElementHandle);

         return (newGroup);
      }

      /// <summary>
      /// The element handle is looked up before the model object, so a handle assignment wins when
      /// both match. Results for elements that belong to no group are ignored.
      /// </summary>
      internal void RegisterValidationResult(object modelObject, long internalModelElementHandle, ValidationResultDepth validationResultDepth)
      {
         EnsureAssignmentCacheValid();

         // firstly try using the internalModelElementHandle
         ValidationGroup assignedGroup;
         if (!dictAssignmentCacheModelElementsToGroups.TryGetValue(internalModelElementHandle, out assignedGroup))
         {
            // if not found, then try the modelObject
            dictAssignmentCacheModelObjectsToGroups.TryGetValue(modelObject, out assignedGroup);
         }

         // since modelObject and modelElementHandle may also occurr in non-assigned controls, we must check for null.
         if (assignedGroup != null)
         {
            // This throws when LastRequestedValidationDisplayDepth is Weak or Strong, i.e. when
            // UpdateValidationDisplayDepthAfterValidation has run since the last validation begin.
            GUIValidator.ApplicationAssert(LastRequestedValidationDisplayDepth == ValidationDisplayDepth.Unspec,
               "You must call IGUIValidatorGroups.BeginModelValidationForAllGroups or IValidationGroup.BeginModelValidationForThisGroup before validation when using groups!");
            // Groups keep separate Weak and Strong states, so a result without a depth cannot be
            // recorded.
            GUIValidator.ApplicationAssert(validationResultDepth != ValidationResultDepth.Unspec,
               "You must specify a ValidationResultDepth (Strong/Weak) for each validation result when using the group feature. Use the appropriate IModelValidationResultCollector.SetErrorText method!");

            // Only ever sets Invalid; the states go back to Valid only in
            // ResetAllValidationResultsOfGroups, which must therefore run before a new validation
            // pass.
            assignedGroup.SetValidityState(validationResultDepth, ValidityState.Invalid);
         }
      }

      // Resets all validation results of all groups for a context-sensitive validation
      // (IGUIvalidatorGroups.BeginModelValidationForAllGroups).
      internal void ResetAllValidationResultsOfGroups()
      {
         // hierarchical loop through all top level groups and set the weak and strong validity states to valid
         // WITHOUT physically removing existing groups
         foreach (IValidationGroup group in topLevelGroups)
         {
            ResetValidationResultsForGroupAndChildGroups(group);
         }
      }

      // recursively resets all validation results of all groups and child groups
      private void ResetValidationResultsForGroupAndChildGroups(IValidationGroup group)
      {
         (group as ValidationGroup).SetValidityState(ValidationResultDepth.Weak, ValidityState.Valid);
         (group as ValidationGroup).SetValidityState(ValidationResultDepth.Strong, ValidityState.Valid);

         // Recursion depth equals the depth of the group tree.
         foreach (IValidationGroup childgroup in group.ChildGroups)
         {
            ResetValidationResultsForGroupAndChildGroups(childgroup);
         }
      }

      // Update the Validation Display Depth according to the current validation
      internal void UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth validationDisplayDepth)
      {
         // Unspec and any other value leave every display depth unchanged.
         switch (validationDisplayDepth)
         {
            case ValidationDisplayDepth.Strong:
               foreach (IValidationGroup group in topLevelGroups)
               {
                  SetGroupAndChildGroupsToStrong(group);
               }
               break;
            case ValidationDisplayDepth.Weak:
               foreach (IValidationGroup group in topLevelGroups)
               {
                  // requires bottom-up evaluation
                  ConditionallySetGroupAndChildGroupsToWeak(group);
               }
               break;
         }
      }

      /// <summary>
      /// Returns true when this group and all its descendants could be switched to Weak. A group
      /// that is Strong-invalid and already displayed as Strong stays Strong, and so does every
      /// ancestor, because the false result is ANDed upward.
      /// </summary>
      private static bool ConditionallySetGroupAndChildGroupsToWeak(IValidationGroup group)
      {
         // valid until we find one invalid element
         bool isValid = true;

         // child groups
         foreach (IValidationGroup childgroup in group.ChildGroups)
         {
            // Every child is visited even after one has returned false, because &= does not
            // short-circuit, so each subtree is still updated.
            isValid &= ConditionallySetGroupAndChildGroupsToWeak(childgroup);
         }

         // this group
         if (group.GetValidityState(ValidationResultDepth.Strong) == ValidityState.Invalid)
         {
            if (group.ValidationDisplayDepth == ValidationDisplayDepth.Strong)
            {
               isValid = false;  // do not change display depth, consider as invalid
            }
         }

         if (isValid)
         {
            (group as ValidationGroup).ValidationDisplayDepth = ValidationDisplayDepth.Weak;
         }
         return (isValid);
      }

      // recursively sets Validation Display Depth of all child groups to strong
      private static void SetGroupAndChildGroupsToStrong(IValidationGroup group)
      {
         // child groups
         foreach (IValidationGroup childgroup in group.ChildGroups)
         {
            // Children are updated before their parent; the order has no effect because every
            // group ends up Strong.
            SetGroupAndChildGroupsToStrong(childgroup);
         }

         // this group
         (group as ValidationGroup).ValidationDisplayDepth = ValidationDisplayDepth.Strong;
      }

      internal IValidationGroup GetGroupOfModelElement(long internalModelElementHandle)
      {
         EnsureAssignmentCacheValid();

         // firstly try using the internalModelElementHandle
         ValidationGroup assignedGroup;
         // The handle itself is not in the cache, so fall back to comparing its low 32 bits with
         // the identity hash of each assigned model object. When several objects match, the last
         // one enumerated wins. Returns null when nothing matches.
         if (!dictAssignmentCacheModelElementsToGroups.TryGetValue(internalModelElementHandle, out assignedGroup))
         {
            // and if nothing has been found , then try to resolve the internal handle to the belonging model object
            foreach (KeyValuePair<object, ValidationGroup> kvp in dictAssignmentCacheModelObjectsToGroups)
            {
               if (GUIValidatorUtil.BelongsInternalModelElementHandleToObject(internalModelElementHandle, kvp.Key))
               {
                  assignedGroup = kvp.Value;
               }
            }
         }
         return (assignedGroup);
      }

      internal void InvalidateAssignmentCache()
      {
         dictAssignmentCacheModelObjectsToGroups = null;
         dictAssignmentCacheModelElementsToGroups = null;
      }


      /// <summary>
      /// Dictionary.Add throws ArgumentException if the same model object or handle is assigned to
      /// two groups, so each assignment must be unique across the whole tree.
      /// </summary>
      void BuildAssignmentCache()
      {
         dictAssignmentCacheModelObjectsToGroups = new Dictionary<object, ValidationGroup>();
         dictAssignmentCacheModelElementsToGroups = new Dictionary<long, ValidationGroup>();

         foreach (IValidationGroup group in topLevelGroups)
         {
            AddAssignmentInCacheForGroupAndChildGroups(group);
         }
      }

      void AddAssignmentInCacheForGroupAndChildGroups(IValidationGroup group)
      {
         // add assignment of this node to Cache
         foreach (object modelObject in (group as ValidationGroup).GetAssignedModelObjects())
         {
            // Keys are compared with the object's Equals and GetHashCode, unlike element handles,
            // which are built from the identity hash.
            dictAssignmentCacheModelObjectsToGroups.Add(modelObject, group as ValidationGroup);
         }
         foreach (long internalModelElementHandle in (group as ValidationGroup).GetAssignedModelElements())
         {
            dictAssignmentCacheModelElementsToGroups.Add(internalModelElementHandle, group as ValidationGroup);
         }

         // loop recursively through all child nodes
         foreach (IValidationGroup childgroup in group.ChildGroups)
         {
            AddAssignmentInCacheForGroupAndChildGroups(childgroup);
         }
      }

      void EnsureAssignmentCacheValid()
      {
         // Both dictionaries are always set together, so one null check would do; checking both
         // keeps a half-built state from being used.
         if (dictAssignmentCacheModelObjectsToGroups == null || dictAssignmentCacheModelElementsToGroups == null)
         {
            BuildAssignmentCache();
         }
      }

      private Dictionary<object, ValidationGroup> dictAssignmentCacheModelObjectsToGroups;
      private Dictionary<long, ValidationGroup> dictAssignmentCacheModelElementsToGroups;

      #endregion

   }
}
