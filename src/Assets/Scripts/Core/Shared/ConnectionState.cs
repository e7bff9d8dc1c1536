/*
 * Whether a connection is up or down.
 */
namespace ZALDELIA
{
	public enum ConnectionState { CONNECTED, DISCONNECTED }
}
