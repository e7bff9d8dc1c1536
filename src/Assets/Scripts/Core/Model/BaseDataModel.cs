/*
 * Keeps a model's registered ClientData properties, grouped by data-group name, and builds
 * per-group dictionaries from them for server saves and for load timestamps. It also writes JSON
 * to a local file under persistentDataPath/data, named by model type. DataUpdateLoop is a
 * coroutine that polls BasePlayfabServerManager for server changes, waits on WaitingOnAsync, pulls
 * server data when ServerIsAheadOfLocal is set, and then reschedules itself. Subclasses supply
 * SaveLocal, UpdateProperties and UpdateFromServer, and the base versions only log a warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace ZALDELIA
{
	public class BaseDataModel
	{
		public enum SaveResult { Success, FailedConnection, FailedError }
		public enum EModelType { Player, Data }

		/// <summary>
		/// Local file name used by Player models, while Data models use their id instead (see
		/// GetDataFileName).
		/// </summary>
		public static string playerDataFileName = "pd";
		public static string sharedGroupIdKey = "sharedGroupId";
		public static string modifiedKey = "mdfd";
		public static string deviceIdKey = "dvid";
		public static string jsonKey = "json";

		public string id;
		/// <summary>
		/// Holds the same ClientData objects as ClientDataProperties, grouped by data-group name;
		/// the lists are typed as object, so every reader filters with an is ClientData check.
		/// </summary>
		private Dictionary<string, List<object>> _dataGroupToPropertyLists;
		/// <summary>
		/// Minimum seconds between the starts of successive DataUpdateLoop passes.
		/// </summary>
		private float _updateLoopDur = 2f;

		public BaseDataModel()
		{
			ClientDataProperties = new List<ClientData>();
			_dataGroupToPropertyLists = new Dictionary<string, List<object>>();
		}

		public EModelType ModelType { get; protected set; }

		public bool IsPopulatingSelf { get; set; }

		public bool HasError { get; set; }

		//live save
		public bool IsAsyncSaving { get; set; }

		public bool FailedSave { get; set; }

		public SaveResult LastSaveResult { get; set; }

		//live save
		public bool WaitingOnAsync { get; set; }

		//frame load update
		public bool ServerIsAheadOfLocal { get; set; }

		public DateTime LastModifiedLocal { get; set; }

		public List<ClientData> ClientDataProperties {get; protected set;}

		public virtual void LoadAsync() { }

		/// <summary>
		/// Targets the same path SaveJsonLocal writes, and does nothing when the file does not
		/// exist.
		/// </summary>
		public virtual void DeleteLocalData()
		{
			string tempPath = Path.Combine(Application.persistentDataPath, "data");
			string tempFilePath = Path.Combine(tempPath, GetDataFileName());

			if (File.Exists(tempFilePath))
				File.Delete(tempFilePath);
		}

		public UnityAction<BaseDataModel> DataLoadedCallback { get; set; }
		public UnityAction<BaseDataModel> DataUpdatedCallback { get; set; }

		/// <summary>
		/// A null baseObject leaves id, LastModifiedLocal and FailedSave unchanged; a lastModified
		/// value that Convert.ToDateTime cannot convert throws.
		/// </summary>
		protected void BaseModelInitialize(BaseJsonObject baseObject)
		{
			if (baseObject != null)
			{
				id = baseObject.id;
				LastModifiedLocal = Convert.ToDateTime(baseObject.lastModified);
				FailedSave = baseObject.failedSave;
			}
		}

		/// <summary>
		/// Returns true and logs when id is null or empty, so callers such as Save stop before
		/// doing any work; Data models need id because it is their file name.
		/// </summary>
		protected bool IDErrorCheck()
		{
			if (string.IsNullOrEmpty(id))
			{
				Debug.LogWarningFormat("Save {0} ERROR: {1:0.00}", GetType().ToString(), Time.time);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The final branch is reached only by an enum value outside the two declared members.
		/// </summary>
		private string GetDataFileName()
		{
			if (ModelType == EModelType.Player)
			{
				return playerDataFileName;
			}
			else if (ModelType == EModelType.Data)
			{
				return id;
			}
			else
			{
				return "ERRORFILENAME";
			}
		}


		public void CheckIfModified()
		{
			BasePlayfabServerManager.I.CheckIfDataModified(this);
		}

		/// <summary>
		/// Adds the property to both the flat list and its group; registering the same name twice
		/// in one group makes GenerateServerSaveData and GenerateLoadData throw on Dictionary.Add.
		/// </summary>
		public ClientData CreateRegisteredStringClientData(string inPropertyName, string inRawValue, string dataGroup = "BASE")
		{
			ClientData tempData = new ClientData(this, inPropertyName, dataGroup, inRawValue);

			ClientDataProperties.Add(tempData);

			if (!_dataGroupToPropertyLists.ContainsKey(dataGroup))
			{
				_dataGroupToPropertyLists[dataGroup] = new List<object>();
			}

			_dataGroupToPropertyLists[dataGroup].Add(tempData);

			return tempData;
		}

		/// <summary>
		/// Same registration as the string variant, but the value starts as an empty string list.
		/// </summary>
		public ClientData CreateRegisteredListClientData(string inPropertyName, string dataGroup = "BASE")
		{
			ClientData tempData = new ClientData(this, inPropertyName, dataGroup, new List<string>());

			ClientDataProperties.Add(tempData);

			if (!_dataGroupToPropertyLists.ContainsKey(dataGroup))
			{
				_dataGroupToPropertyLists[dataGroup] = new List<object>();
			}

			_dataGroupToPropertyLists[dataGroup].Add(tempData);

			return tempData;
		}

		/// <summary>
		/// Every group gets a key, even when none of its properties qualify; for example, group
		/// BASE holding one dirty and one clean property with force false yields {BASE: {dirtyName:
		/// its ServerJsonValue}}.
		/// </summary>
		public Dictionary<string, Dictionary<string, string>> GenerateServerSaveData(bool force = false)
		{
			 Dictionary<string, Dictionary<string, string>> tempDict = new Dictionary<string, Dictionary<string, string>>();

			// ToArray takes a snapshot of the keys before iterating.
			foreach (var dataGroup in _dataGroupToPropertyLists.Keys.ToArray())
			{
				tempDict.Add(dataGroup, new Dictionary<string, string>());

				foreach (var entry in _dataGroupToPropertyLists[dataGroup])
				{
					if (entry is ClientData)
					{
						ClientData tempData = (ClientData)entry;

						if (force || tempData.IsDirty)
						{
							tempDict[dataGroup].Add(tempData.PropertyName, tempData.ServerJsonValue);
						}
					}
				}
			}

			return tempDict;
		}

		/// <summary>
		/// Applies the same flag to every registered ClientData in every group.
		/// </summary>
		public void SetDirty(bool value)
		{
			foreach (var dataGroup in _dataGroupToPropertyLists.Keys.ToArray())
			{
				foreach (var entry in _dataGroupToPropertyLists[dataGroup])
				{
					if (entry is ClientData)
					{
						ClientData tempData = (ClientData)entry;
						tempData.SetDirty(value);
					}
				}
			}
		}

		/// <summary>
		/// Maps each property name to the string form of its estimated last-modified time,
		/// converted to server time; unlike GenerateServerSaveData, it includes every property
		/// regardless of dirtiness.
		/// </summary>
		public Dictionary<string, Dictionary<string, string>> GenerateLoadData()
		{
			 Dictionary<string, Dictionary<string, string>> tempDict = new Dictionary<string, Dictionary<string, string>>();

			foreach (var dataGroup in _dataGroupToPropertyLists.Keys.ToArray())
			{
				tempDict.Add(dataGroup, new Dictionary<string, string>());

				foreach (var entry in _dataGroupToPropertyLists[dataGroup])
				{
					if (entry is ClientData)
					{
						ClientData tempData = (ClientData)entry;
						tempDict[dataGroup].Add(tempData.PropertyName, BasePlayfabServerManager.I.GetServerTimeForLocalTime(tempData.GetLastModifiedEstServerTime()).ToString());
					}
				}
			}

			return tempDict;
		}

		/// <summary>
		/// Stops before touching disk when id is missing, then delegates the actual write to the
		/// subclass SaveLocal.
		/// </summary>
		public void Save(bool localOnly = false, bool force = false, bool isNew = false)
		{
			if (IDErrorCheck())
				return;
			
			SaveLocal();

			localOnly = true;

			if (!localOnly)
			{
				BasePlayfabServerManager.I.SaveData(this, force || isNew);
			}	
		}

		/// <summary>
		/// Creates the data directory on first use and replaces any existing file for this model
		/// with the full json string.
		/// </summary>
		protected void SaveJsonLocal(string json)
		{
			string tempPath = Path.Combine(Application.persistentDataPath, "data");
			if (!Directory.Exists(tempPath)) {Directory.CreateDirectory(tempPath);}

			string tempFilePath = Path.Combine(tempPath, GetDataFileName());

			if (File.Exists(tempFilePath))
				File.Delete(tempFilePath);

			using (StreamWriter outputFile = new StreamWriter(tempFilePath))
			{
				outputFile.Write(json);
			}
		}

		public virtual void SaveLocal()
		{
			Debug.LogWarningFormat("BaseDataModel.SaveLocal() hasn't been re-implemented yet in class: {0}", GetType().ToString());
		}

		protected virtual void UpdateProperties(DateTime modelLastModifiedLocal, BaseJsonObject jsonObject, bool forceUpdate, bool saveParent)
		{
			Debug.LogWarningFormat("BaseDataModel.UpdateProperties() hasn't been re-implemented yet in class: {0}", GetType().ToString());
		}

		protected virtual void UpdateFromServer()
		{
			Debug.LogWarningFormat("BaseDataModel.UpdateFromServer() hasn't been re-implemented yet in class: {0}", GetType().ToString());

			// Clearing ServerIsAheadOfLocal stops the next loop pass from pulling again;
			// DataUpdateLoop stays blocked for as long as WaitingOnAsync remains true.
			WaitingOnAsync = true;
			ServerIsAheadOfLocal = false;
		}

		public virtual void ProcessDataUpdate()
		{
			if (DataUpdatedCallback != null)
				DataUpdatedCallback(this);
		}

		public virtual bool IsPopulating()
		{
			return IsPopulatingSelf;
		}

		public void StartDataUpdateLoop()
		{
		}

		/// <summary>
		/// Each pass starts a fresh coroutine on BaseAppManager.I rather than looping in place, so
		/// polling continues while that object runs coroutines.
		/// </summary>
		protected IEnumerator DataUpdateLoop()
		{
			if (BaseAppManager.I == null)
				yield return null;

			float startTime = Time.time;

			BasePlayfabServerManager.I.CheckIfDataModified(this);

			// ServerIsAheadOfLocal is read only after WaitingOnAsync has gone false.
			yield return new WaitWhile(() => WaitingOnAsync);

			if (ServerIsAheadOfLocal)
			{
				UpdateFromServer();

				yield return new WaitWhile(() => WaitingOnAsync);
			}

			// Pads the pass to _updateLoopDur; for example, a pass that took 0.5s waits 1.5s,
			// while one that took 3s restarts immediately.
			if (Time.time - startTime < _updateLoopDur)
				yield return new WaitForSeconds(_updateLoopDur - (Time.time - startTime));

			BaseAppManager.I.StartCoroutine(DataUpdateLoop());
		}
	}
}
