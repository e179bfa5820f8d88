// Stands in for PUN classic's DisconnectCause (global namespace): why a connection failed. The game
// only passes it on and prints it; the in-process cloud never fails a connection, so no cause is
// raised and none is named here.
public enum DisconnectCause
{
}
