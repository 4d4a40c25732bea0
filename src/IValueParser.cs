/*
 * Parses GUI text into a typed value and exposes text for failed parses; the delegates read and
 * write the model value.
 */
namespace Vector.ValidationFramework
{
    // default value parser delegates
    public delegate T GetValue<T>();
    public delegate void SetValue<T>(T value);

    public interface IValueParser<T>
    {
        bool ParseValue(string valueIn, out T valueOut);
        string FormatErrorText { get; }
    }
}
