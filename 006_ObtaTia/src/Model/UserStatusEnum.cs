/*
 * Whether a user is online, and whether a pipe end acts as client or server.
 */
namespace ObtaTia.Model
{
    public enum UserStatusEnum
    {
        Online,
        Offline
    }

    public enum PipeRoleEnum
    {
        Client,
        Server
    }
}
