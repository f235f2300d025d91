/*
 * Lists the networking states; None is the zero and default value.
 */
namespace ObtaTia.ViewModel
{
    public enum NetworkingStatusEnum
    {
        None,
        Disable,
        Disconnected,
        Connecting,
        Connected
    }
}
