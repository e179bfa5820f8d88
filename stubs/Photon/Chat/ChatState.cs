// Stands in for Photon Chat's ChatState and DebugLevel: the states a ChatClient passes through and
// the level of the messages it hands to DebugReturn. Only the values this stand-in uses.
namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState
    {
        Uninitialized,
        ConnectingToNameServer,
        ConnectedToFrontEnd,
        Disconnecting,
        Disconnected
    }

    public enum DebugLevel : byte
    {
        ERROR = 1,
        WARNING = 2
    }
}
