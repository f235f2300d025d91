/*
 * The status of a peer search and the kinds of message exchanged between peers.
 */
namespace ObtaTia.Channel.MicrosoftPeer
{
    public enum PeerManagerStatusEnum
    {
        None,
        Searching,
        Finished
    }

    public enum PeerMessageTypeEnum
    {
        Presence,
        SendData,
        SendDataRequest,
        ReceiveDataResponse,
        Cancel
    }
}
