/*
 * A ScriptableObject asset holding quirk records, with a static id-prefix check and a lookup by
 * exact id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    public class QuirkDatabase : ScriptableObject
    {
        public TextAsset csvFile;
        public List<QuirkDataModel> quirks = null;

        public static bool IsQuirkValid(string quirkId)
        {
            return quirkId.Contains("quirk_");
        }

        public QuirkDataModel GetQuirkDataWithId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            // Null or empty ids return null early; otherwise the first record with that id wins,
            // and no match gives null.
            return quirks.Where(qdm => qdm.id == id).FirstOrDefault();
        }
    }
}
