/*
 * Shared value types: handedness, a group broadcast record of new player ID, player count, action
 * and group name, and connection kinds.
 */
namespace Caxixi
{
    public enum Handedness
    {
        eLeftHanded,
        eRightHanded
    }

	public struct GroupBroadcast
    {
        public byte _NewPlayerID;
        public byte _NumPlayers;
        public byte _Action; //eAdd, eRemove
        public string _GroupName;
    }

    public enum ConnectionType
    {
        USBConnection,
        WiFiConnection,
        NetworkConnection,
        BlueToothConnection
    }
}
