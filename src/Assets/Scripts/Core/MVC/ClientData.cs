/*
 * Holds one named property of a parent data model, either as raw text or as a list of strings,
 * with the local time it last changed. Typed getters parse the text on demand. Two serialized
 * forms join device ID, timestamp and value with a ◆ separator: one uses local time for files, the
 * other estimated server time for the server. UpdateStringValue is the main write path: it strips
 * separators, stamps the time, tells the parent model, fires each typed callback and saves the
 * parent when dirty. UpdateFromJsonIfNeeded reads a serialized string back and applies it only
 * when forced or when another device wrote it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZALDELIA
{
	public class ClientData
	{
		private BaseDataModel _parentModel;
		private string _propertyName;
		private string _dataGroupName;
		private string _rawStringValue;
		private List<string> _rawListStringValue;
		private System.DateTime _lastModifiedLocalTime;

		public UnityAction modifiedCallback;
		public UnityAction<string> stringCallback;
		public UnityAction<bool> boolCallback;
		public UnityAction<int> intCallback;
		public UnityAction<float> floatCallback;

		public UnityAction<ClientData> undoStackChangedCallback;
		private List<string> _undoValues;
		private int _currentValueIdx;

		/// <summary>
		/// Only one of the two raw fields is set, chosen by the type of inValue. Any other type,
		/// including null, leaves both null, so the serialized forms return an empty string.
		/// </summary>
		public ClientData(BaseDataModel inParentModel, string inPropertyName, string inDataGroupName, object inValue)
		{
			_parentModel = inParentModel;
			_propertyName = inPropertyName;
			_dataGroupName = inDataGroupName;

			if (inValue is string)
			{
				_rawStringValue = (string)inValue;
				_rawListStringValue = null;
			}
			else if (inValue is List<string>)
			{
				_rawListStringValue = (List<string>)inValue;
				_rawStringValue = null;
			}
		}

		public bool IsDirty { get; private set; }

		public void SetDirty(bool value)
		{
			IsDirty = value;
		}

		public string PropertyName { get { return _propertyName; } }

		public string StringValue { get { return _rawStringValue; } }

		public List<string> ListStringValue { get { return _rawListStringValue; } }

		public int IntValue
		{
			get
			{
				// TryParse overwrites tempVal, so text that fails to parse, including null, yields
				// 0.
				int tempVal = -1;
				int.TryParse(_rawStringValue, out tempVal);
				return tempVal;
			}
		}

		public bool BoolValue
		{
			get
			{
				bool tempVal = false;
				// Only "true" or "false", in any letter case, parse; any other text gives false.
				bool.TryParse(_rawStringValue, out tempVal);
				return tempVal;
			}
		}

		public float FloatValue
		{
			get
			{
				// As with IntValue, text that can't be parsed yields 0 because TryParse overwrites
				// tempVal.
				float tempVal = -1;
				float.TryParse(_rawStringValue, out tempVal);
				return tempVal;
			}
		}

		public string FileJsonValue
		{
			get
			{
				// Layout is deviceId◆localTime◆value, with the device ID taken from PlayerPrefs or
				// ERROR if unset. For example, device abc with value 5 gives abc◆<time>◆5, and a
				// list is joined with commas.
				if (_rawStringValue != null)
					return string.Format("{0}◆{1}◆{2}", PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName, "ERROR"), _lastModifiedLocalTime, _rawStringValue);
				else if (_rawListStringValue != null)
					return string.Format("{0}◆{1}◆{2}", PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName, "ERROR"), _lastModifiedLocalTime, string.Join(",", _rawListStringValue.ToArray()));
				else
					return string.Empty;
			}
		}

		public string ServerJsonValue
		{
			get
			{
				// Same layout as FileJsonValue, except the timestamp is converted to estimated
				// server time by the server manager singleton.
				if (_rawStringValue != null)
					return string.Format("{0}◆{1}◆{2}", PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName, "ERROR"), BasePlayfabServerManager.I.GetServerTimeForLocalTime(_lastModifiedLocalTime), _rawStringValue);
				else if (_rawListStringValue != null)
					return string.Format("{0}◆{1}◆{2}", PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName, "ERROR"), BasePlayfabServerManager.I.GetServerTimeForLocalTime(_lastModifiedLocalTime), string.Join(",", _rawListStringValue.ToArray()));
				else
					return string.Empty;
			}
		}

		public Dictionary<string, Dictionary<string, string>> GenerateServerAddEntry()
		{
			// Builds a single entry nested as data group, then property name, then serialized
			// server value.
			Dictionary<string, Dictionary<string, string>> tempAddList = new Dictionary<string, Dictionary<string, string>>();
			tempAddList.Add(_dataGroupName, new Dictionary<string, string>());
			tempAddList[_dataGroupName].Add(PropertyName, ServerJsonValue);
			return tempAddList;
		}

		public void AddListEntry(string entry)
		{
			// Only list-valued properties accept entries, so on a string property this does
			// nothing. The server manager is given just the new entry.
			if (_rawListStringValue != null)
			{
				_rawListStringValue.Add(entry);
				_lastModifiedLocalTime = System.DateTime.Now;
				BasePlayfabServerManager.I.AddEntryToList(_parentModel, this, entry);
			}
		}

		public System.DateTime GetLastModifiedEstServerTime()
		{
			return BasePlayfabServerManager.I.GetServerTimeForLocalTime(_lastModifiedLocalTime);
		}

		public void UpdateFromJsonIfNeeded(bool forceUpdate, bool setDirty, object rawServerObject)
		{
			// An incoming list replaces the local one directly, with no device or timestamp check.
			if (rawServerObject is List<string>)
			{
				_rawListStringValue = (List<string>)rawServerObject;
			}
			else
			if (rawServerObject is string)
			{
				// Expects exactly three parts: device ID, timestamp and value.
				string[] tempCombined = ((string)rawServerObject).Split('◆');

				if (tempCombined.Length != 3)
					Debug.LogWarningFormat("ClientData.UpdateIfNeeded: Malformed rawServerValue string:  {0}", rawServerObject);
				else
					if (forceUpdate || (PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName, "ERROR") != tempCombined[0]))
				{
					UpdateStringValue(tempCombined[2], setDirty);
					// Runs after UpdateStringValue so the record's own timestamp replaces the
					// DateTime.Now that UpdateStringValue stored.
					_lastModifiedLocalTime = System.Convert.ToDateTime(tempCombined[1]);
				}
			}
		}

		public void UpdateStringValue(string inRawValue, bool setDirty = true)
		{
			// An unchanged value returns here, with no callbacks, save or timestamp change.
			if (_rawStringValue == inRawValue)
				return;

			if (setDirty)
				IsDirty = true;

			// Removing ◆ keeps the value from breaking the three-part serialized layout.
			_rawStringValue = inRawValue.Replace("◆", string.Empty);
			_lastModifiedLocalTime = System.DateTime.Now;

			// The parent model is told before any callback runs, and each typed callback gets a
			// freshly parsed value.
			_parentModel.ProcessDataUpdate();

			if (modifiedCallback != null)
				modifiedCallback();

			if (stringCallback != null)
				stringCallback(StringValue);

			if (boolCallback != null)
				boolCallback(BoolValue);

			if (intCallback != null)
				intCallback(IntValue);

			if (floatCallback != null)
				floatCallback(FloatValue);

			// Saving only when dirty lets updates with setDirty false change the value without
			// writing it back.
			if (setDirty)
			{
				_parentModel.Save();
			}

			if (_undoValues != null)
			{
				ProcessValueForUndo(inRawValue);

				if (undoStackChangedCallback != null)
					undoStackChangedCallback(this);
			}
		}

		/// <summary>
		/// Creating the list enables the undo branch in UpdateStringValue, and listeners are
		/// notified at once.
		/// </summary>
		public void EnableUndo()
		{
			_undoValues = new List<string>();

			if (undoStackChangedCallback != null)
				undoStackChangedCallback(this);
		}

		public void ProcessValueForUndo(string value)
		{
		}

		public void Undo()
		{
			if (_undoValues == null)
				return;
		}

		public void Redo()
		{
			if (_undoValues == null)
				return;

		}
	}
}
