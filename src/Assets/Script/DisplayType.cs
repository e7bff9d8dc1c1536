/*
 * The two screen orientations a display can take.
 */
namespace ZALDELIA.DuskCityCompanion
{
	public enum DisplayType { Landscape, Portrait }
}
