/*
 * Holds a whole story, meaning the node list plus the starting player values, and converts it to
 * and from JSON with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DRATEREX.Avg
{
    [Serializable]
    public class StoryData
    {
        //剧情结点数组
        public List<StoryNodeData> storyNodeDataList;
        //玩家属性初始设置
        public PlayerData originPlayerData;

        public StoryData()
        {
            storyNodeDataList = new List<StoryNodeData>();
            originPlayerData = new PlayerData();
        }
        
        public StoryData(string json) : this()
        {
            try
            {
                // PopulateObject fills the defaults created by this(); JSON that sets a field to
                // null would leave it null, hence the checks below.
                JsonConvert.PopulateObject(json,this);
                if (storyNodeDataList == null)
                {
                    storyNodeDataList = new List<StoryNodeData>();
                }

                if (originPlayerData == null)
                {
                    originPlayerData = new PlayerData();
                }
            }
            catch (Exception)
            {
                // A parse error is only logged, so the caller gets the object in whatever state it
                // had reached instead of an exception.
                Debug.LogError("StoryData json parse error");
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

}
