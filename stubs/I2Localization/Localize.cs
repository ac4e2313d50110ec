// Replacement for I2 Localization's Localize component and LocalizedString: a Localize writes the
// translation of its term into the text component on its GameObject (a uGUI Text or a TextMeshPro
// text) when it is enabled, when its term is set and when the language changes.
using System;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        string lastLanguage;

        public string Term { get { return mTerm; } set { SetTerm(value); } }
        public string FinalTerm { get; private set; }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary)) mTerm = primary;
            OnLocalize(true);
        }

        void OnEnable() { OnLocalize(); }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy)) return;
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && lastLanguage == language && FinalTerm == mTerm) return;
            FinalTerm = mTerm;
            lastLanguage = language;
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation != null) SetText(translation);
        }

        /// Sets the "text" of the first text component on this GameObject.
        void SetText(string value)
        {
            foreach (Component c in GetComponents<Component>())
            {
                if (c is UnityEngine.UI.Text uiText) { uiText.text = value; return; }
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public, null, typeof(string), Type.EmptyTypes, null);
                if (p != null && p.CanWrite && c is UnityEngine.UI.Graphic) { p.SetValue(c, value); return; }
            }
        }
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) { return s.ToString(); }
        public static implicit operator LocalizedString(string term) { return new LocalizedString { mTerm = term }; }

        /// The translation of the term in the current language; null for an unknown term.
        public override string ToString() { return LocalizationManager.GetTranslation(mTerm); }
    }
}
