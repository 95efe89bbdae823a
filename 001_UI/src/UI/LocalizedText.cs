/*
 * Localizes UI text from the static text table into one of three languages. A shared key-to-text
 * dictionary is rebuilt lazily by Init whenever the selected language differs from the one it was
 * built for. Each enabled component writes the text for m_strKey into its Text or TextMeshPro
 * label, or translates its Dropdown options, and runs again on every SelectLanguage call through a
 * shared event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Holds only the language last built by Init; s_eCurrLanguage starts as NOT_INITED so the
        /// first Init always fills it.
        /// </summary>
        private static Dictionary<string, string> s_arDb = new Dictionary<string, string>();
        private static ELanguage s_eCurrLanguage = ELanguage.NOT_INITED;
        private static ELanguage s_eSelectedLanguage = ELanguage.EN;

        public string m_strKey;
        private static Action s_onLanguageChanged;
        private List<string> m_arDDOptions = null;
        
        public static ELanguage Language { get { return s_eSelectedLanguage; } }

        public static string GetText(string key)
        {
            // Reads the table as last built, without calling Init; a missing key throws
            // KeyNotFoundException.
            return s_arDb[key];
        }

        /// <summary>
        /// Looks key up in the selected language's table, building it first when needed.
        /// </summary>
        public static bool TryGetText(string key, out string text)
        {
            Init();
            return s_arDb.TryGetValue(key, out text);
        }
        
        public static void SelectLanguage(ELanguage eLang)
        {
            s_eSelectedLanguage = eLang;
            // The choice is saved under the "language" key as its enum number; the table itself is
            // rebuilt on the next Init.
            PlayerPrefs.SetInt("language", (int) s_eSelectedLanguage);
            PlayerPrefs.Save();

            if (s_onLanguageChanged != null)
            {
                s_onLanguageChanged.Invoke();
            }
        }

        private static void Init()
        {
            if (s_eCurrLanguage != s_eSelectedLanguage)
            {
                s_eCurrLanguage = s_eSelectedLanguage;
                s_arDb.Clear();
                
                foreach(var row in StaticDb.Instance.text)
                {
                    // Languages other than RU, EN and PL add nothing, leaving the table empty; a
                    // key repeated in the source rows makes Add throw.
                    switch (s_eCurrLanguage)
                    {
                        case ELanguage.RU:
                            s_arDb.Add(row.Value.key.Value, row.Value.ru.Value);
                            break;
                        
                        case ELanguage.EN:
                            s_arDb.Add(row.Value.key.Value, row.Value.en.Value);
                            break;
                        
                        case ELanguage.PL:
                            s_arDb.Add(row.Value.key.Value, row.Value.pl.Value);
                            break;
                    }
                }
               
            }
        }
        
        void OnEnable()
        {
            OnChangeLanguage();
            // Refreshes once on enable, then follows later language changes until OnDisable
            // unsubscribes.
            s_onLanguageChanged += OnChangeLanguage;
        }

        private void OnChangeLanguage()
        {
            Init();
            if (GetComponent<Text>() != null)
            {
                GetComponent<Text>().text = s_arDb[m_strKey];
            }
            
            if (GetComponent<TMPro.TextMeshProUGUI>() != null)
            {
                GetComponent<TMPro.TextMeshProUGUI>().text = s_arDb[m_strKey];
            }
            
            if (GetComponent<Dropdown>() != null)
            {
                var dd = GetComponent<Dropdown>();
                // The dropdown's original option texts are captured once and used as keys, since
                // the options themselves get overwritten with translations.
                if (m_arDDOptions == null)
                {
                    m_arDDOptions = new List<string>();
                    foreach (var ddOption in dd.options)
                    {
                        m_arDDOptions.Add(ddOption.text);
                    }
                }
                
                for (int i=0; i<dd.options.Count; ++i)
                {
                    dd.options[i].text = s_arDb[m_arDDOptions[i]];
                }

                // Changing the value away and back makes the dropdown redisplay its caption from
                // the renamed options while keeping the selection.
                int idx = dd.value;
                dd.value = 0;
                dd.value = 1;
                dd.value = idx;
            }
        }

        void OnDisable()
        {
            s_onLanguageChanged -= OnChangeLanguage;
        }
    }
}
