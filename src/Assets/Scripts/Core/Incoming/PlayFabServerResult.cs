/*
 * Turns the raw result of a server function call into a typed record by parsing its string form as
 * JSON into the public fields. A null input gives a record whose result is NULL. When result
 * equals SUCCESS, the modified text is converted into LastUpdated.
 */
using System;
using UnityEngine;

namespace ZALDELIA
{
	public class PlayFabServerResult
	{
		public static string SuccessResultKey = "SUCCESS";
		public static string ErrorResultKey = "ERROR";
		public static string NullResultKey = "NULL";

		public string result;
		public string errorMessage;
		public string json;
		public string modified;

		/// <summary>
		/// JsonUtility fills only the public fields, so this is never read from the JSON. It is set
		/// only from modified on success.
		/// </summary>
		public DateTime LastUpdated { get; private set; }

		public PlayFabServerResult()
		{
			result = string.Empty;
			errorMessage = string.Empty;
			json = string.Empty;
			modified = string.Empty;
		}

		public static PlayFabServerResult ProcessServerResult(object functionResult)
		{
			if (functionResult == null)
				return new PlayFabServerResult { result = NullResultKey };

			PlayFabServerResult tempResult = JsonUtility.FromJson<PlayFabServerResult>(functionResult.ToString());

			//SUCCESS
			if (tempResult.result == SuccessResultKey)
			{
				//catch cases where cloudscript couldn't process
				try
				{
					// If modified can't be converted, the exception is swallowed and LastUpdated
					// keeps its default, DateTime.MinValue.
					tempResult.LastUpdated = Convert.ToDateTime(tempResult.modified);
				}
				catch
				{
				}
				return tempResult;
			}
			//ERROR OR OTHER
			else
			{
				return tempResult;
			}
		}
	}
}
