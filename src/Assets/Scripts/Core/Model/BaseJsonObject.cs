/*
 * Base for serializable records that copy a data model's id, its local last-modified time as text
 * and its failed-save flag. A null model leaves these fields unset.
 */
namespace ZALDELIA
{
	public class BaseJsonObject
	{
		public string id;

		public string lastModified;
		public bool failedSave;

		public BaseJsonObject() {}

		protected void BaseObjectInitialize(BaseDataModel baseData)
		{
			if (baseData != null)
			{
				id = baseData.id;

				lastModified = baseData.LastModifiedLocal.ToString();
				failedSave = baseData.FailedSave;
			}
		}
	}
}
