namespace Vector.ValidationFramework
{
    /// <summary>
    /// Marks a GUI element that the validator maps to model elements and shows errors on: a
    /// control or a string key.
    /// </summary>
    internal interface IValidatedGUIElement
    {
    }
}
