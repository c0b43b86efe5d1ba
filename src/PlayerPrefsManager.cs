/*
 * Keeps string values both in memory and in PlayerPrefs. SetValue writes to both and saves at
 * once. GetValue reads memory first and, on a miss, copies a stored PlayerPrefs value into memory.
 * Once a key is cached, its value comes from memory, so changes made to PlayerPrefs elsewhere are
 * not seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// 원하는 방식으로 데이터를 캐싱할 수 있는 매니저.
    /// </summary>
    public class PlayerPrefsManager : ClassSingleton<PlayerPrefsManager> 
    {
        private Dictionary<string, string> m_valuesRepo = null;

        public PlayerPrefsManager()
        {
            m_valuesRepo = new Dictionary<string, string>();
        }

        public void SetValue(string key, string value)
        {
            //임시메모리에 캐싱하기.
            if(m_valuesRepo.ContainsKey(key))
            {
                m_valuesRepo[key] = value;
            }
            else
            {
                m_valuesRepo.Add(key, value);
            }

            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public string GetValue(string key)
        {
            string tempString = null;
            //임시메모리에 캐싱되어 있으면.
            if(m_valuesRepo.ContainsKey(key))
            {
                tempString = m_valuesRepo[key];
            }
            else
            {
                //캐싱되어 있지 않다면
                if(PlayerPrefs.HasKey(key))
                {
                    tempString = PlayerPrefs.GetString(key);
                    m_valuesRepo.Add(key, tempString);
                }
            }
            // A key found in neither place gives null and is not cached.
            return tempString;
        }
    }
}
