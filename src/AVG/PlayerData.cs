/*
 * Holds a player's named numeric and text values in two serializable dictionaries. Clone builds a
 * new PlayerData and copies every key and value into it, so adding or removing keys on the copy
 * leaves the source dictionaries untouched.
 */
using System;
using System.Collections.Generic;

namespace DRATEREX.Avg
{
    /// <summary>
    /// 玩家信息
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public Dictionary<string, float> floatDataDic = new Dictionary<string, float>();
        public Dictionary<string, string> stringDataDic = new Dictionary<string, string>();

        public PlayerData Clone()
        {
            PlayerData playerData = new PlayerData();
            foreach (var data in floatDataDic)
            {
                playerData.floatDataDic.Add(data.Key, data.Value);
            }
            foreach (var data in stringDataDic)
            {
                playerData.stringDataDic.Add(data.Key, data.Value);
            }
            return playerData;
        }
    }
}
