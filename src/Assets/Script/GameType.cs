/*
 * Game types: one for the player side, one for the judge side.
 */
namespace ZALDELIA.DuskCityCompanion
{
	public enum GameType { PLAYER, JUDGE }
}
