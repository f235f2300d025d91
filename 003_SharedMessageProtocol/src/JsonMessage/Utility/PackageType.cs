/*
 * Adds nothing; it exposes MessageType's constants under a second name.
 */
namespace Shared.MessageProtocol.JsonMessage.Utility
{
    public class PackageType:MessageType
    {
   
    }
}
