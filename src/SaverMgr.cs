/*
 * Stores objects as JSON strings in Unity PlayerPrefs, optionally AES-encrypted through
 * EncryptHelper, under keys built from the type name plus an optional suffix. Save and Load handle
 * single objects, and SaveArr and LoadArr handle newline-joined sequences. LoadData falls back to
 * ConfigMgr's entry for the type, while LoadInt and SaveInt use raw keys. Save and SaveArr call
 * PlayerPrefs.Save immediately; SaveInt does not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Same shape as SaverMgr's Save and Load, but SaverMgr does not declare this interface.
    /// </summary>
    public interface ISaver
    {
        void Save<T>(T serializedClass, string extraKey = null, bool useEncode = false);

        T Load<T>(string extraKey = null, bool useDecoding = false) where T : new();
    }

    public class SaverMgr : NeeManager
    {
        string _Serialize<T>(T toSerialize) where T : IConfig
        {
            return JsonHelper3.ToJson(toSerialize);
        }

        T _DeSerialize<T>(string toDeSerialize) where T : IConfig
        {
            return JsonHelper3.FromJson<T>(toDeSerialize);
        }

        public void Save<T>(T serializedClass, string extraKey = null, bool useEncoding = false)
        {
            // The key is typeof(T).ToString(), plus "_" and the suffix when one is given. For T =
            // Sdk_RateMyAppMgr.Date with suffix "a", the key is "ETModel.Sdk_RateMyAppMgr+Date_a".
            // Loaders build it the same way, so type and suffix must match.
            extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).ToString() : (typeof(T).ToString() + "_" + extraKey);

            // The loader's useDecoding must match this flag, because the stored string is either
            // ciphertext or plain JSON.
            if (useEncoding)
                PlayerPrefs.SetString(extraKey, EncryptHelper.AESEncrypt(JsonHelper3.ToJson(serializedClass)));
            else
                PlayerPrefs.SetString(extraKey, JsonHelper3.ToJson(serializedClass));

            PlayerPrefs.Save();

        }

        public T Load<T>(string extraKey = null, bool useDecoding = false) where T : new()
        {
            extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).ToString() : (typeof(T).ToString() + "_" + extraKey);

            // A missing key yields new T(), so a first run gets constructor defaults.
            if (PlayerPrefs.HasKey(extraKey))
            {
                if (useDecoding)
                    return JsonHelper3.FromJson<T>(EncryptHelper.AESDecrypt(PlayerPrefs.GetString(extraKey)));
                else return JsonHelper3.FromJson<T>(PlayerPrefs.GetString(extraKey));
            }
            else return new T();
        }

        public void SaveArr<T>(IEnumerable<T> serializedClass, string extraKey = null, bool useEncoding = false)
        {
            extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).ToString() : (typeof(T).ToString() + "_" + extraKey);

            // Each item becomes one JSON line and the trailing newline is trimmed, so two items
            // give "x\ny" and an empty sequence stores "".
            string toSave = string.Empty;
            foreach (var obj in serializedClass)
            {
                toSave += JsonHelper3.ToJson(obj) + "\n";
            }

            if (toSave.Length > 0)
                toSave = toSave.Remove(toSave.Length - 1);

            if (useEncoding)
                PlayerPrefs.SetString(extraKey, EncryptHelper.AESEncrypt(toSave));
            else
                PlayerPrefs.SetString(extraKey, toSave);

            PlayerPrefs.Save();

        }

        public IEnumerable<T> LoadArr<T>(string extraKey = null, bool useDecoding = false)
        {
            extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).ToString() : (typeof(T).ToString() + "_" + extraKey);

            if (PlayerPrefs.HasKey(extraKey))
            {
                if (useDecoding)
                    return JsonHelper3.FromJsonArr<T>(EncryptHelper.AESDecrypt(PlayerPrefs.GetString(extraKey)), Environment.NewLine.ToCharArray());
                else
                    return JsonHelper3.FromJsonArr<T>(PlayerPrefs.GetString(extraKey), Environment.NewLine.ToCharArray());

            }
            else
            {
                Log.Debug("New Data  " + typeof(T));
                // A missing key returns null here, unlike Load.
                return default(IEnumerable<T>);
            }
        }

        public T LoadData<T>(string extraKey = null, bool useDecoding = false) where T : IConfig
        {
            extraKey = string.IsNullOrEmpty(extraKey) ? typeof(T).ToString() : (typeof(T).ToString() + "_" + extraKey);

            if (PlayerPrefs.HasKey(extraKey))
            {
                if (useDecoding)
                {
                    return _DeSerialize<T>(EncryptHelper.AESDecrypt(PlayerPrefs.GetString(extraKey)));
                }
                else
                {
                    return _DeSerialize<T>(PlayerPrefs.GetString(extraKey));
                }
            }
            else
            {
                Log.Debug("New Data  " + typeof(T));
                // With nothing saved, the default is JsonHelper3.Clone of ConfigMgr's GetOne<T>
                // entry.
                return JsonHelper3.Clone<T>(Game.GetMgr<ConfigMgr>().GetOne<T>());
            }
        }

        /// <summary>
        /// Uses the raw key with no type prefix. A missing key is logged as an error, and
        /// defaultValue is written without PlayerPrefs.Save and then returned.
        /// </summary>
        public int LoadInt(string key, int defaultValue = 0)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return PlayerPrefs.GetInt(key);
            }
            else
            {
                Log.Error("no such key for int " + key);
                PlayerPrefs.SetInt(key, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>
        /// Not flushed with PlayerPrefs.Save, unlike Save.
        /// </summary>
        public void SaveInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

    }
}
