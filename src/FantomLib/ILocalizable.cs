using UnityEngine;

namespace FantomLib {
    /// <summary>
    /// Implementers update their own values for the given language.
    /// </summary>
    public interface ILocalizable {
        /// <summary>
        /// Changes defined value based on language
        /// </summary>
        /// <param name="language">Target language</param>
        void ApplyLocalize(SystemLanguage language);
    }
}
