/*
 * Unspec is what a depth reads before it is set; subtree queries rank Invalid above Valid.
 */
namespace Vector.ValidationFramework
{
    public enum ValidityState
    {
        Unspec, Valid, Invalid
    }
}
