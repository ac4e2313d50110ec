/*
 * Every three seconds, switches to the language that follows the current one.
 */
using UnityEngine;

namespace I2.Loc{
    public class ToggleLanguage : MonoBehaviour { 
        private void Start() {
            Invoke("test", 3);
        }
        void test() { 
            var languages = LocalizationManager.GetAllLanguages(true);
            var current = LocalizationManager.CurrentLanguage;
            var n = languages.IndexOf(current);
            // An unknown current language gives 0; otherwise the index wraps, so the last of three
            // languages gives (2+1)%3 = 0.
            if (n < 0)
                n = 0;
            else
                n = (n + 1) % languages.Count;
            LocalizationManager.CurrentLanguage = languages[n];
            Invoke("test", 3);

        }
    }

    
}
