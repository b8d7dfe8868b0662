// Stand-in for I2 Localization's Localize component (not served by NuGet): shows its term's translation, plus TermSuffix,
// in the Text or TextMesh on its object, again whenever the language changes. mTermSecondary is I2's font term, kept as data.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = "";
        public string mTermSecondary = "";
        public string TermSuffix;

        private void OnEnable()
        {
            OnLocalize();
            LocalizationManager.OnLocalizeEvent += OnLocalize;
        }

        private void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
                mTerm = primary;
            OnLocalize();
        }

        /// <summary>
        /// A term missing from the translations leaves the text as it is.
        /// </summary>
        public void OnLocalize()
        {
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null)
                return;

            translation += TermSuffix;
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = translation;
                return;
            }

            var textMesh = GetComponent<TextMesh>();
            if (textMesh != null)
                textMesh.text = translation;
        }
    }
}
