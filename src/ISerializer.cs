/*
 * Declares one generic method that turns a value of any type into a string.
 */
namespace Unity.Licensing.Ipc
{
    public interface ISerializer
    {
        string Serialize<T>(T value);
    }
}
