// Stand-in for I2 Localization's LocalizedString (not served by NuGet): a term set in the inspector; ToString gives its
// translation in the current language (null when the term is missing, as in I2).
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public override string ToString()
        {
            return LocalizationManager.GetTranslation(mTerm);
        }
    }
}
