/*
 * Shows and clears error text for string-keyed elements; CustomErrorProvider calls ResetError on
 * every registered sink before SetError.
 */
namespace Vector.ValidationFramework
{
    public interface IUniversalErrorProviderSink
    {
        void SetError(string controlKey, uint errorClass, string errorString);
        void ResetError(string controlKey);
    }
}
