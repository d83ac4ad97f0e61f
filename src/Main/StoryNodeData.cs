/*
 * Serializable data model for story nodes. A node's type decides which part StoryTeller reads:
 * dialogueData for dialogue, optionDataList for choices and jumpData for conditional jumps. isEnd
 * stops the step to the following node in list order. The Copy methods are editor helpers that
 * copy field values into this node's own nested objects rather than sharing the target's
 * instances. Both nodes need non-null dialogueData and nested objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Avg
{
    [System.Serializable]
    public class StoryNodeData
    {
        //结点ID
        public string id;
        //结点类型
        public StoryNodeType type;
        //对话数据
        public DialogueData dialogueData;
        //选项：角色名字
        public string optionRoleName;
        //选项：半身像图片
        public string optionRolePath;
        //选项栏数据
        public List<OptionData> optionDataList;
        //跳转数据
        public JumpData jumpData;
        //是否结束
        public bool isEnd;
        
        
        #region Editor

        public void CopyRoleData(StoryNodeData target)
        {
            dialogueData.role = target.dialogueData.role;
        }
        
        public void CopyBackgroundData(StoryNodeData target)
        {
            dialogueData.backgroundData.path = target.dialogueData.backgroundData.path;
            dialogueData.backgroundData.ctrl = target.dialogueData.backgroundData.ctrl;
            dialogueData.foregroundData.path = target.dialogueData.foregroundData.path;
            dialogueData.foregroundData.ctrl = target.dialogueData.foregroundData.ctrl;
        }
        
        public void CopyPortraitData(StoryNodeData target)
        {
            dialogueData.leftPortraitData.path = target.dialogueData.leftPortraitData.path;
            dialogueData.leftPortraitData.reverse = target.dialogueData.leftPortraitData.reverse;
            dialogueData.rightPortraitData.path = target.dialogueData.rightPortraitData.path;
            dialogueData.rightPortraitData.reverse = target.dialogueData.rightPortraitData.reverse;
            dialogueData.centerPortraitData.path = target.dialogueData.centerPortraitData.path;
            dialogueData.centerPortraitData.reverse = target.dialogueData.centerPortraitData.reverse;
        }
        #endregion
    }
    
    
    [System.Serializable]
    public class DialogueData
    {
        //对话框文本
        public string text;
        //角色名字
        public string role;
        //半身像
        //0 left 1 right 2 center
        public int rolePos;
        public string color;
        /// <summary>
        /// Initialized so a new line has all three slots present; an empty path means an empty slot
        /// for PortraitDisplayer.
        /// </summary>
        public PortraitData leftPortraitData = new PortraitData();
        public PortraitData rightPortraitData = new PortraitData();
        public PortraitData centerPortraitData = new PortraitData();
        //背景图片
        public BackgroundData backgroundData = new BackgroundData();
        //前景图片
        public BackgroundData foregroundData = new BackgroundData();
    }
    
    [System.Serializable]
    public class PortraitData
    {
        public string path;
        public bool reverse;

        /// <summary>
        /// Equal when path and reverse both match; a null argument counts as different.
        /// </summary>
        public bool IsSame(PortraitData portraitData)
        {
            if (portraitData == null)
            {
                return false;
            }

            return path == portraitData.path && reverse == portraitData.reverse;
        }
    }
    
    [System.Serializable]
    public class BackgroundData
    {
        public string path;

        /// <summary>
        /// Equal when path and ctrl both match; a null argument counts as different.
        /// </summary>
        public bool IsSame(BackgroundData backgroundData)
        {
            if (backgroundData == null)
            {
                return false;
            }

            return path == backgroundData.path && ctrl == backgroundData.ctrl;
        }
        public BackgroundCtrl ctrl = BackgroundCtrl.FadeIn;
    }


    
    [System.Serializable]
    public class OptionData
    {
        public string text;
        public string imagePath;
        /// <summary>
        /// Empty means the story continues with the node after this option node in list order.
        /// </summary>
        public string assignNextStoryNodeId;
        /// <summary>
        /// Applied in order by StoryTeller.ApplyOptionResult when this option is picked.
        /// </summary>
        public List<OptionResult> resultList = new List<OptionResult>();
    }
    
    [System.Serializable]
    public class OptionResult
    {
        /// <summary>
        /// "+" / "set string" / "add float" / "set float"
        /// </summary>
        public string type;
        /// <summary>
        /// 关键词
        /// </summary>
        public string key;
        /// <summary>
        /// 关键词回调
        /// </summary>
        public string value;

        /// <summary>
        /// Writes key, type and value separated by single spaces; ReadFromFormat reads the same
        /// layout back.
        /// </summary>
        public string ToEditFormat()
        {
            return $"{key} {type} {value}";
        }

        public bool ReadFromFormat(string str)
        {
            string[] parts = str.Split(" ");
            //"+"之外的类型是两个词，如 "set float"
            int typeLength = parts.Length > 1 && parts[1] == "+" ? 1 : 2;
            // Any other part count fails, so keys and values cannot contain spaces; for example,
            // "hp +" has two parts where three are needed.
            if (parts.Length != typeLength + 2)
            {
                Debug.LogError($"OptionResult format error : {str}");
                return false;
            }

            key = parts[0];
            type = string.Join(" ", parts, 1, typeLength);
            value = parts[typeLength + 1];
            return true;
        }
    }
}
