/*
 * Plain serializable records that describe exporting a spreadsheet worksheet to a file. Each
 * ManifestEntry holds one worksheet's source, display data, type and starting row, plus a list of
 * per-column property entries. The constructors set the strings to empty and create the list, so
 * those fields are never null after construction. minValue and maxValue stay null.
 */
using System.Collections.Generic;

namespace ZALDELIA
{
	public class ManifestEntry
	{
		//for output to .json
		public string exportFileName;
		public string displayName;
		public string spreadsheetId;
		public string worksheetTitle;
		public string image;
		public string type;
		public int startAtRow;
		public List<ManifestPropertyEntry> entries;

		public ManifestEntry()
		{
			exportFileName = string.Empty;
			displayName = string.Empty;
			spreadsheetId = string.Empty;
			worksheetTitle = string.Empty;
			image = string.Empty;
			type = string.Empty;

			entries = new List<ManifestPropertyEntry>();
		}
	}

	public class ManifestPropertyEntry
	{
		public string columnName;
		public string overrideName;
		public string dataType;

		public object minValue;
		public object maxValue;

		public bool isRequired;

		public ManifestPropertyEntry()
		{
			columnName = string.Empty;
			overrideName = string.Empty;
			dataType = string.Empty;
		}
	}
}
