/*
 * Serializable record of one NPC, in which every field, luck included, is held as a string.
 */
using System;

namespace ZALDELIA.DuskCityCompanion
{
	[Serializable]
	public class NPCDataModel
	{
		public string id;
		public string displayName;
		public string luck;
		public string frontImage;
		public string backImage;
	}
}
