namespace Brirario.Json
{
    /// <summary>
    /// Value representing a type in JSON.
    /// </summary>
    public enum JValueType
    {
        /// <summary>
        /// Value is an array of JValues.
        /// </summary>
        Array,
        /// <summary>
        /// Value is an object, mapping strings to Values.
        /// </summary>
        Object,
        /// <summary>
        /// Value is a string.
        /// </summary>
        String,
        /// <summary>
        /// Value is a number.
        /// </summary>
        Number,
        /// <summary>
        /// Value is a boolean.
        /// </summary>
        Boolean,
        /// <summary>
        /// Value is null.
        /// </summary>
        Null
    }
}
