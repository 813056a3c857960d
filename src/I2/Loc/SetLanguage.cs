/*
 * Provides two I2 Localization UI components that set LocalizationManager.CurrentLanguage. One
 * applies a fixed language name; the other fills a Dropdown with all languages each time it is
 * enabled and applies whichever entry is picked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    [UnityEngine.AddComponentMenu("I2/Localization/SetLanguage Button")]
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        void OnClick() 
        {
            ApplyLanguage();
        }

        public void ApplyLanguage()
        {
            // Switches only if the manager reports the language; otherwise the current language is
            // left unchanged.
            if (LocalizationManager.HasLanguage(_Language, true, true, true)) 
            {
                LocalizationManager.CurrentLanguage = _Language;
            }
        }
    }

    [UnityEngine.AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
    public class SetLanguageDropdown : MonoBehaviour
    {
        void OnEnable ()
        {
            Dropdown drop = GetComponent<Dropdown>();
            if (drop == null)
                return;

            string CurrentLanguage = LocalizationManager.CurrentLanguage;

            // Loads the sources when none exist yet, so the language list is not empty.
            if (LocalizationManager.Sources.Count==0)
                LocalizationManager.UpdateSources();

            var languages = LocalizationManager.GetAllLanguages (true);

            drop.ClearOptions();
            drop.AddOptions(languages);
            drop.value = languages.IndexOf(CurrentLanguage);


            // Removing the listener before adding it keeps a single subscription across repeated
            // enables.
            drop.onValueChanged.RemoveListener (OnValueChanged);
            drop.onValueChanged.AddListener (OnValueChanged);
        }

        void OnValueChanged(int index)
        {
            Dropdown drop = GetComponent<Dropdown>();
            // A negative index is clamped to 0 and written back, so the first listed language is
            // applied.
            if (index<0) {index=0; drop.value=index;}
            LocalizationManager.CurrentLanguage = drop.options [index].text;
        }
    }
}
