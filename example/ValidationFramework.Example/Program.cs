/*
 * Runs one validation pass each time the button is clicked. The pass clears the previous results,
 * parses the name and age boxes into a Person through the validator and adds a model error when
 * the name is empty. It then pushes every recorded error to its box and sums the result up in the
 * status label. Each error is tied to a model property by the handles on Person and shown on the
 * box passed with it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Vector.ValidationFramework;

namespace ValidationFramework.Example
{
    /// <summary>
    /// The model that the form validates into.
    /// </summary>
    internal class Person
    {
        /// <summary>
        /// Each validator call pairs the person with one of these handles, so the format step and
        /// the empty-name check for Name address the same model element.
        /// </summary>
        public const int NameHandle = 1;
        public const int AgeHandle = 2;

        public string Name { get; set; }
        public int Age { get; set; }
    }

    /// <summary>
    /// A form that hands the text of its boxes to the validator; the error icons come from the
    /// library's default error provider, left of each box.
    /// </summary>
    internal class PersonForm : Form
    {
        private readonly GUIValidator validator = new GUIValidator();
        private readonly Person person = new Person();
        private readonly TextBox nameTextBox = new TextBox();
        private readonly TextBox ageTextBox = new TextBox();
        private readonly Label statusLabel = new Label();

        public PersonForm()
        {
            this.Text = "ValidationFramework example";
            this.ClientSize = new Size(320, 160);
            this.AddRow("Name", this.nameTextBox, 20);
            this.AddRow("Age", this.ageTextBox, 55);
            Button validateButton = new Button();
            validateButton.Text = "Validate";
            validateButton.SetBounds(100, 90, 100, 28);
            validateButton.Click += (sender, e) => this.ValidateInput();
            this.statusLabel.SetBounds(20, 130, 280, 20);
            this.Controls.Add(validateButton);
            this.Controls.Add(this.statusLabel);
        }

        /// <summary>
        /// Puts the label 3 pixels below the box top so their text lines up; each box runs from x
        /// 100 to 300, inside the 320-wide client area.
        /// </summary>
        private void AddRow(string text, TextBox textBox, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(20, top + 3, 50, 20);
            textBox.SetBounds(100, top, 200, 20);
            this.Controls.Add(label);
            this.Controls.Add(textBox);
        }

        private void ValidateInput()
        {
            // Clears the results of the last click, so a box the user has corrected loses its
            // error.
            this.validator.General.Reset(true, true);
            this.validator.Control.ValidateFormatAndUpdateModel(this.nameTextBox.Text, StandardValueParsers.String, v => this.person.Name = v, this.person, Person.NameHandle, this.nameTextBox);
            // Text outside 0 to 150, such as 200, fails the parse and Age keeps its old value.
            this.validator.Control.ValidateFormatAndUpdateModel(this.ageTextBox.Text, new VP_Int32(0, 150), v => this.person.Age = v, this.person, Person.AgeHandle, this.ageTextBox);
            // Reads the Name written by the format step above, so it has to come after that step.
            if (string.IsNullOrEmpty(this.person.Name))
            {
                // Class 1 is the first model-error class, since class 0 holds format errors.
                this.validator.ResultCollector.SetErrorText(1, this.person, Person.NameHandle, "Enter a name.");
            }
            // Until this call the errors are only recorded; this is what sets them on the boxes.
            this.validator.General.ActivateErrorProvidersForFormatAndModelErrors();
            this.statusLabel.Text = this.validator.General.HasErrors() ? "There are errors." : "No errors.";
        }

        [STAThread]
        private static void Main()
        {
            Application.Run(new PersonForm());
        }
    }
}
