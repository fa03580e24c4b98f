namespace TinyIoC
{
    /// <summary>
    /// Defines what action to take when attempting to register a class that already exists.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Replace the original registration.
        /// </summary>
        RegisterSingle,

        /// <summary>
        /// Register as a multi instance registration.
        /// </summary>
        RegisterMultiple,

        /// <summary>
        /// Fail the registration.
        /// </summary>
        Fail
    }

    /// <summary>
    /// Defines the action to take when a named resolution fails.
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        /// <summary>
        /// Attempt to resolve the type using an unnamed resolution.
        /// </summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail resolution.
        /// </summary>
        Fail
    }
    /// <summary>
    /// Defines the action to take when an attempt is made to RESOLVE a type that has not been explicitly registered.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve the unregistered type.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution of the type.
        /// </summary>
        Fail,

        /// <summary>
        /// Generics only resolution of the type.
        /// </summary>
        GenericsOnly
    }
}
