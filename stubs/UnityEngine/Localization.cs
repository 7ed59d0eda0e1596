// Plain stand-in for the Unity Localization package's LocalizedString. Not the package; see
// README.md.
using System;

namespace UnityEngine.Localization
{
    /// <summary>An entry of a string table, the JSON asset Localization/&lt;TableReference&gt; (key to text).</summary>
    [Serializable]
    public class LocalizedString
    {
        public string TableReference;
        public string TableEntryReference;

        public string GetLocalizedString() =>
            Resources.ReadJson("Localization/" + TableReference).GetProperty(TableEntryReference).GetString();
    }
}
