namespace Vector.ValidationFramework
{
    // determines, which validation results (strong, weak, or strong & weak combinded) to display
    public enum ValidationDisplayDepth
    {
        /// <summary>
        /// Unspec means no display depth has been requested.
        /// </summary>
        Unspec, Strong, Weak
    }
}
