/*
 * SetErrorString ranks depths by value: Unspec (0), Strong (1), Weak (2), with lower winning.
 */
namespace Vector.ValidationFramework
{
    public enum ValidationResultDepth
    {
        Unspec, Strong, Weak
    }

}
