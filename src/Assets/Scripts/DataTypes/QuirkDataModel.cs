/*
 * Serializable quirk record whose fields, skillValue included, are all plain strings, with no
 * parsed numbers.
 */
using System;

namespace ZALDELIA.DuskCityCompanion
{
    [Serializable]
	public class QuirkDataModel
	{
		public string id;
		public string displayName;
		public string flavorText;
		public string skillName;
		public string skillValue;
		public string ruleName;
		public string ruleText;
	}
}
