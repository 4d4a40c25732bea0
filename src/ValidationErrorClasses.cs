namespace Vector.ValidationFramework
{
    /// <summary>
    /// Error classes with a fixed meaning; model errors use the classes from 1 up.
    /// </summary>
    public enum ValidationErrorClasses
    {
        FormatError = 0
    }
}
