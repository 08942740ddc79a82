/*
 * Declares an empty interface with no members, usable only as a marker type.
 */
namespace Unity.Licensing.Server.Shared
{
    public interface ILicensingClientState
    {
    }
}
