/*
 * Caches one IValidatedGUIElement wrapper per Control and one per string key, creating a wrapper
 * on the first request. Repeated lookups for the same control or key therefore return the same
 * object. CustomErrorProvider keys its error records by that element object. Reset empties both
 * caches, so later lookups create new wrappers.
 */
namespace Vector.ValidationFramework
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class GUIElementManager
    {
        #region Class assoc field & property declarations

        private IDictionary<Control, IValidatedGUIElement> dictControl2GUIElement;
        private IDictionary<string, IValidatedGUIElement> dictControlKey2GUIElement;

        #endregion Class assoc field & property declarations

        #region Constructing and destroying

        public GUIElementManager()
        {
            // Create object association dictionary
            this.dictControl2GUIElement = new Dictionary<Control, IValidatedGUIElement>();
            this.dictControlKey2GUIElement = new Dictionary<string, IValidatedGUIElement>();
        }
        #endregion Constructing and destroying

        #region Public functions

        public IValidatedGUIElement GetGUIElement(Control control)
        {
            // Lookups go through the dictionary's key equality, which is reference equality for a
            // Control unless overridden.
            if (!this.dictControl2GUIElement.Keys.Contains(control))
            {
                // Create and add new GUI Element
                this.dictControl2GUIElement[control] = new GUIElement_Control(control);
            }
            return this.dictControl2GUIElement[control];
        }

        public IValidatedGUIElement GetGUIElement(string controlKey)
        {
            // A null key makes the Dictionary throw ArgumentNullException.
            if (!this.dictControlKey2GUIElement.Keys.Contains(controlKey))
            {
                this.dictControlKey2GUIElement[controlKey] = new GUIElement_StringKey(controlKey);
            }
            return this.dictControlKey2GUIElement[controlKey];
        }

        /// <summary>
        /// Wrappers handed out earlier are not returned again; the next lookup for the same control
        /// or key creates a new instance.
        /// </summary>
        public void Reset()
        {
            this.dictControl2GUIElement.Clear();
            this.dictControlKey2GUIElement.Clear();
        }

        #endregion Public functions
    }
}
