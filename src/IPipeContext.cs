/*
 * Declares an empty interface that pipe handlers expose and that sends can name as a target.
 */
namespace Unity.Licensing.Ipc
{
    public interface IPipeContext
    {
    }
}
