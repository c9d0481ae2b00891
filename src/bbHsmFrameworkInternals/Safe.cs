namespace bbHsmFrameworkInternals
{
    /// <summary>
    /// Null-safe names for messages.
    /// </summary>
    public static class Safe
    {
        /// <summary>
        /// The qualified name, or "null" when there is no state.
        /// </summary>
        public static string Name(bbHsmFramework.IState state)
        {
            if (state == null)
                return "null";
            return state.QualifiedName;
        }
    }
}
