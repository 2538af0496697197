/*
 * Enumerates the kinds of value a JSON node can hold.
 */
namespace Brirario.Json
{
    public enum JValueType
    {
        Array,
        Object,
        String,
        Number,
        Boolean,
        Null
    }
}
