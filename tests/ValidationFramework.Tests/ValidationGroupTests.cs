/*
 * Checks validation groups, which add a protocol to each validation pass. The pass calls
 * BeginModelValidationForAllGroups first, then records every error with a ValidationResultDepth.
 * It calls UpdateValidationDisplayDepthAfterValidation before activation. A child group for the
 * child model's Age hangs under a parent group for the parent model. Each model's Age is mapped to
 * its own box, with one class-1 provider for both. The tests cover validity per depth with and
 * without child groups, which errors each display depth shows, and how a Strong display depth is
 * held. They also cover resetting one group or a whole subtree, the exceptions thrown when the
 * protocol is broken, and deleting all groups, which lifts the protocol.
 */
using System;
using System.Windows.Forms;
using Vector.ValidationFramework;
using Xunit;

namespace ValidationFramework.Tests
{
    public class ValidationGroupTests
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly TestModel parentModel = new TestModel();
        private readonly TestModel childModel = new TestModel();
        private readonly TextBox parentTextBox = new TextBox();
        private readonly TextBox childTextBox = new TextBox();
        private readonly ErrorProvider errorProvider = new ErrorProvider();
        private readonly IValidationGroup parentGroup;
        private readonly IValidationGroup childGroup;

        public ValidationGroupTests()
        {
            this.validator.General.RegisterErrorProviderForErrorClass(1, this.errorProvider);
            this.validator.Control.StoreMapping(this.parentTextBox, this.parentModel, TestModel.AgeHandle);
            this.validator.Control.StoreMapping(this.childTextBox, this.childModel, TestModel.AgeHandle);
            // Creates the parent group for the parent model with a null handle; the child group
            // below is passed this group as its parent.
            this.parentGroup = this.validator.Groups.CreateValidationGroup(this.parentModel, null);
            this.childGroup = this.validator.Groups.CreateValidationGroup(this.childModel, TestModel.AgeHandle, this.parentGroup);
        }

        /// <summary>
        /// Runs one validation pass in protocol order: Begin first, or SetErrorText throws, then
        /// one class-1 error per model whose text names its depth, for example "parent Strong".
        /// </summary>
        private void Validate(ValidationResultDepth parentDepth, ValidationResultDepth childDepth)
        {
            this.validator.Groups.BeginModelValidationForAllGroups();
            this.validator.ResultCollector.SetErrorText(1, this.parentModel, TestModel.AgeHandle, "parent " + parentDepth, parentDepth);
            this.validator.ResultCollector.SetErrorText(1, this.childModel, TestModel.AgeHandle, "child " + childDepth, childDepth);
        }

        [Fact]
        public void StrongAndWeakResultsSetTheValidityOfTheirGroups()
        {
            this.Validate(ValidationResultDepth.Strong, ValidationResultDepth.Weak);

            // The group passed at creation becomes the child's ParentGroup.
            Assert.Same(this.parentGroup, this.childGroup.ParentGroup);
            // The parent's only error is Strong, so it is invalid at Strong and valid at Weak.
            Assert.Equal(ValidityState.Invalid, this.parentGroup.GetValidityState(ValidationResultDepth.Strong));
            Assert.Equal(ValidityState.Valid, this.parentGroup.GetValidityState(ValidationResultDepth.Weak));
            // Counting child groups, the child's Weak error makes the parent invalid at Weak.
            Assert.Equal(ValidityState.Invalid, this.parentGroup.GetValidityStateIncludingChildGroups(ValidationResultDepth.Weak));
            // The child has only a Weak error, so at Strong it is valid, even counting its (empty)
            // children.
            Assert.Equal(ValidityState.Valid, this.childGroup.GetValidityStateIncludingChildGroups(ValidationResultDepth.Strong));

            // Once the child is detached, its Weak error no longer counts toward the parent.
            this.childGroup.RemoveFromParent();
            Assert.Empty(this.parentGroup.ChildGroups);
            Assert.Equal(ValidityState.Valid, this.parentGroup.GetValidityStateIncludingChildGroups(ValidationResultDepth.Weak));
        }

        [Fact]
        public void WeakDisplayShowsOnlyWeakErrorsAndStrongDisplayShowsAll()
        {
            this.Validate(ValidationResultDepth.Strong, ValidationResultDepth.Weak);

            // At Weak display the parent's Strong error is hidden, while the child's Weak error
            // shows.
            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Weak);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal(string.Empty, this.errorProvider.GetError(this.parentTextBox));
            Assert.Equal("child Weak", this.errorProvider.GetError(this.childTextBox));

            // At Strong display both errors show.
            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Strong);
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal("parent Strong", this.errorProvider.GetError(this.parentTextBox));
            Assert.Equal("child Weak", this.errorProvider.GetError(this.childTextBox));
        }

        [Fact]
        public void StrongInvalidGroupShownStrongStaysStrongWithItsAncestors()
        {
            // First pass: the child is invalid at Strong and the display is set to Strong.
            this.Validate(ValidationResultDepth.Weak, ValidationResultDepth.Strong);
            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Strong);

            // Second pass with the same results: the Weak request is expected to leave the child
            // at Strong because it is still Strong-invalid, and its parent is held at Strong with
            // it.
            this.Validate(ValidationResultDepth.Weak, ValidationResultDepth.Strong);
            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Weak);
            Assert.Equal(ValidationDisplayDepth.Strong, this.childGroup.ValidationDisplayDepth);
            Assert.Equal(ValidationDisplayDepth.Strong, this.parentGroup.ValidationDisplayDepth);

            // Third pass: the child's error is only Weak now, so the Weak request takes effect for
            // both groups.
            this.Validate(ValidationResultDepth.Weak, ValidationResultDepth.Weak);
            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Weak);
            Assert.Equal(ValidationDisplayDepth.Weak, this.childGroup.ValidationDisplayDepth);
            Assert.Equal(ValidationDisplayDepth.Weak, this.parentGroup.ValidationDisplayDepth);
        }

        [Fact]
        public void GroupResetsClearTheGroupOrItsWholeSubtree()
        {
            this.Validate(ValidationResultDepth.Strong, ValidationResultDepth.Strong);

            // Clears only the parent group's own errors; the child's error stays recorded.
            this.validator.ResultCollector.ResetAllErrorsOfGroup(this.parentGroup);
            Assert.False(this.validator.General.HasErrors(this.parentModel, TestModel.AgeHandle));
            Assert.True(this.validator.General.HasErrors(this.childModel, TestModel.AgeHandle));
            Assert.Equal(ValidityState.Valid, this.parentGroup.GetValidityState(ValidationResultDepth.Strong));

            this.Validate(ValidationResultDepth.Strong, ValidationResultDepth.Strong);
            // Clears the parent and every descendant group, so no error is left anywhere.
            this.validator.ResultCollector.ResetAllErrorsOfGroupAndDescendantGroups(this.parentGroup);
            Assert.False(this.validator.General.HasErrors());
            Assert.Equal(ValidityState.Valid, this.parentGroup.GetValidityStateIncludingChildGroups(ValidationResultDepth.Strong));
        }

        [Fact]
        public void CallerMeetsAssertsOfTheGroupProtocol()
        {
            // Once a pass has begun, an error recorded without a depth throws, with a message
            // naming ValidationResultDepth.
            this.validator.Groups.BeginModelValidationForAllGroups();
            Assert.Contains("ValidationResultDepth", Assert.Throws<ApplicationException>(
                () => this.validator.ResultCollector.SetErrorText(1, this.childModel, TestModel.AgeHandle, "no depth")).Message);

            this.validator.ResultCollector.SetErrorText(1, this.childModel, TestModel.AgeHandle, "weak", ValidationResultDepth.Weak);
            // Activating before the display depth is updated throws, with a message naming that
            // method.
            Assert.Contains("UpdateValidationDisplayDepthAfterValidation", Assert.Throws<ApplicationException>(
                () => this.validator.General.ActivateErrorProvidersForFormatAndModelErrors()).Message);
            // Unspec is refused as a display depth.
            Assert.Throws<ApplicationException>(() => this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Unspec));

            this.validator.Groups.UpdateValidationDisplayDepthAfterValidation(ValidationDisplayDepth.Weak);
            // After the display depth update, recording needs a new Begin; otherwise the call
            // throws and names it.
            Assert.Contains("BeginModelValidationForAllGroups", Assert.Throws<ApplicationException>(
                () => this.validator.ResultCollector.SetErrorText(1, this.childModel, TestModel.AgeHandle, "late", ValidationResultDepth.Weak)).Message);
        }

        [Fact]
        public void DeletedGroupsNoLongerNeedDepthsOrDisplayDepth()
        {
            // With no groups left, an error without a depth is accepted and shows without any
            // display depth update.
            this.validator.Groups.DeleteAllGroups();
            this.validator.ResultCollector.SetErrorText(1, this.childModel, TestModel.AgeHandle, "no depth");
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            Assert.Equal("no depth", this.errorProvider.GetError(this.childTextBox));
        }
    }
}
