/*
 * Flattens a player into a JSON-ready object with a display name and crew ids, built either empty
 * or copied from a PlayerDataModel.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALDELIA.DuskCityCompanion
{
	public class PlayerJsonObject : BaseJsonObject
	{
        public string displayName;
        public List<string> crewIds;

		public PlayerJsonObject()
		{
			displayName = string.Empty;
            crewIds = new List<string>();
		}

		public PlayerJsonObject(PlayerDataModel playerData)
		{
			BaseObjectInitialize(playerData);
            displayName = playerData.displayNameCD.StringValue;
            // ToList gives this object its own copy of the crew id list.
            crewIds = playerData.crewIdsCD.ListStringValue.ToList();
		}
	}
}
