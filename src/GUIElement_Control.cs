/*
 * Wraps a Windows Forms control as an IValidatedGUIElement, keeping the control passed to the
 * constructor and exposing it read-only.
 */
using System.Windows.Forms;

namespace Vector.ValidationFramework
{
   internal class GUIElement_Control : IValidatedGUIElement
   {
      #region Constructor

      public GUIElement_Control(Control control)
      {
         this.control = control;
      }

      #endregion

      #region Properties and Members

      public Control Control
      {
         get
         {
            return (control);
         }
      }

      private Control control;

      #endregion

   }
}
