/*
 * An asset that holds a build id string.
 */
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    public class VersionInfo : ScriptableObject
    {
        public string buildId;
    }
}
