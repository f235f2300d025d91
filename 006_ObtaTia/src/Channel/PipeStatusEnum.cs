/*
 * Whether a pipe to a peer is connected or not.
 */
namespace ObtaTia.Channel
{
    public enum PipeStatusEnum
    {
        Disconnected,
        Connected
    }
}
