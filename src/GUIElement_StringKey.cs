/*
 * Identifies a validated GUI element by a string key; CustomErrorProvider passes that key to
 * IUniversalErrorProviderSink.SetError and ResetError.
 */
namespace Vector.ValidationFramework
{
    internal class GUIElement_StringKey : IValidatedGUIElement
	{
		private string stringKey;

		public GUIElement_StringKey(string stringKey)
		{
			this.stringKey = stringKey;
		}

        public string StringKey
        {
            get { return this.stringKey; }
        }
	}
}
