/*
 * Implements the serializer with System.Text.Json default options, which write an object's public
 * properties as JSON.
 */
namespace Unity.Licensing.Ipc
{
    public sealed class JsonSerializer : ISerializer
    {
        public string Serialize<T>(T value) => System.Text.Json.JsonSerializer.Serialize(value);
    }
}
