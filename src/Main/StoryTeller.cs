/*
 * Plays a story graph node by node. CorTellStory indexes the nodes by id, picks the start node by
 * list index, then loops. Each pass of CorPlayStoryNode handles the current node and sets
 * currentNode to the next one; a null next node ends the story and raises onPlayToEnd. Dialogue
 * and option display, view toggling and the end screen are virtual coroutines that do nothing
 * here. Subclasses can supply the presentation while this class keeps the branching rules and the
 * variables that options write and jump expressions read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DRATEREX.OverSea;
using UnityEngine;

namespace DRATEREX.Avg
{
    /// <summary>
    /// Lets the option coroutine hand the chosen option back to its caller, since iterator methods
    /// cannot take ref or out parameters.
    /// </summary>
    public class NodeControlData
    {
        public OptionData optionData;
    }

    [Serializable]
    public class JumpData
    {
        /// <summary>
        /// 默认跳转目标结点ID
        /// </summary>
        public string defaultTargetStoryNodeId;
        /// <summary>
        /// Checked in order; the first judge that leads to an existing node wins, otherwise
        /// defaultTargetStoryNodeId is used.
        /// </summary>
        public List<JumpJudgeData> judgeList = new List<JumpJudgeData>();
    }
    
    [Serializable]
    public class JumpJudgeData
    {
        /// <summary>
        /// 跳转条件表达式，如果为空,则默认执行target目标跳转
        /// </summary>
        public string expression;
        /// <summary>
        /// 没有找到相关key时默认false，也可以自己配数据，数值可通过OptionData的setfloat和addfloat设置
        /// </summary>
        public string targetStoryNodeId;
    }
    public class StoryTeller : MonoBehaviour
    {
        public Action onPlayToEnd;
        /// <summary>
        /// Node lookup by id for FindNode; rebuilt on every Init.
        /// </summary>
        private Dictionary<string, StoryNodeData> storyNodeDataDict;
        /// <summary>
        /// Variables written by option results and substituted into jump expressions.
        /// </summary>
        private Dictionary <string, float> floatDic;
        private Dictionary <string, string> stringDic;
        private StoryNodeData currentNode = null;
        private StoryData storyData = null;

        public IEnumerator CorTellStory(StoryData _storyData,int index, PlayerData playerData)
        {
            storyData = _storyData;
            Init(index, playerData);
            yield return CorInitView();
            while (currentNode != null)
            {
                yield return CorPlayStoryNode(currentNode);
            }
            yield return CorEndGame();
            onPlayToEnd?.Invoke();
        }

        protected virtual IEnumerator CorInitView()
        {
            yield break;
        }

        private void Init(int index, PlayerData playerData)
        {
            Debug.Log("Init:"+index);
            // The player's dictionaries are used directly rather than copied, so every change
            // lands in the PlayerData passed in.
            floatDic = playerData.floatDataDic;
            stringDic = playerData.stringDataDic;
            storyNodeDataDict = new Dictionary<string, StoryNodeData>();
            currentNode = null;
            for (int j=0;j<storyData.storyNodeDataList.Count;j++)
            {
                var storyNodeData = storyData.storyNodeDataList[j];
                // Nodes without an id are reachable only through list order; for a duplicated id,
                // the first node keeps it.
                if (!string.IsNullOrEmpty(storyNodeData.id))
                {
                    if (!storyNodeDataDict.ContainsKey(storyNodeData.id))
                    {
                        storyNodeDataDict.Add(storyNodeData.id, storyNodeData);
                    }
                    else
                    {
                        Debug.LogError($"duplicated id={storyNodeData.id} index={j}");
                    }
                }
                
                // Every key named by any option result is seeded with 0, so jump expressions can
                // refer to it before that option is ever chosen. This includes keys of "set
                // string" results.
                if (storyNodeData.type == StoryNodeType.Option)
                {
                    for (int i = 0; i < storyNodeData.optionDataList.Count; i++)
                    {
                        var optionData = storyNodeData.optionDataList[i];
                        for (int k = 0; k < optionData.resultList.Count; k++)
                        {
                            OptionResult optionResult = optionData.resultList[k];
                            if (!floatDic.ContainsKey(optionResult.key))
                            {
                                floatDic.Add(optionResult.key, 0);
                            }
                        }
                    }
                }
            }

            // Example: with 5 nodes, index 4 starts at the last node, while index 5 or more leaves
            // currentNode null, so the play loop is skipped and the story ends at once.
            if (storyData.storyNodeDataList.Count > index)
            {
                currentNode = storyData.storyNodeDataList[index];
            }
            else
            {
                currentNode = null;
                Debug.LogError("storyData.storyNodeDataList.Count <= 0");
            }
        }

        private IEnumerator CorPlayStoryNode(StoryNodeData storyNodeData)
        {
            if (storyNodeData != null)
            {
                Debug.Log($"Play Node [{storyData.storyNodeDataList.IndexOf(storyNodeData)}] {storyNodeData.id}");
            }
            
            if (storyNodeData.type == StoryNodeType.Dialogue)
            {
                yield return CorPlayDialogue(storyNodeData.dialogueData);
                currentNode = GetNextNode(storyNodeData);
            }
            else if (storyNodeData.type == StoryNodeType.Option)
            {
                NodeControlData nodeControlData = new NodeControlData();
                { //折叠
                    // The dialogue and portrait views are hidden while options are shown and are
                    // brought back before the results are applied.
                    yield return CorToggleDialogueAndPortraitView(false);
                    yield return CorWaitForOptionSelection(storyNodeData,nodeControlData);
                    yield return CorToggleDialogueAndPortraitView(true);
                }
                ApplyOptionResult(nodeControlData.optionData);
                string nextId = nodeControlData.optionData.assignNextStoryNodeId;
                // An unknown assigned id makes FindNode return null, which ends the story.
                currentNode = string.IsNullOrEmpty(nextId) ? GetNextNode(storyNodeData) : FindNode(nextId);
            }
            else if (storyNodeData.type == StoryNodeType.Jump)
            {
                currentNode = null;
                bool searchAVaildStoryNode = false;
                for(int i=0;i<storyNodeData.jumpData.judgeList.Count;i++)
                {
                    JumpJudgeData jumpJudgeData = storyNodeData.jumpData.judgeList[i];
                    Debug.Log("judge:" + jumpJudgeData.expression);
                    // An empty expression always matches its target.
                    if (string.IsNullOrEmpty(jumpJudgeData.expression))
                    {
                        currentNode = FindNode(jumpJudgeData.targetStoryNodeId);
                        Debug.Log("expression为空,默认执行,跳转到id="+ jumpJudgeData.targetStoryNodeId+"的结点");
                    }
                    else
                    {
                        bool success = false;
                        try
                        {
                            // Variable names are swapped for numbers before evaluation; an
                            // evaluation that throws is logged and treated as false.
                            success = MiniGameUtil.EvalBool(ReplaceValueForExpression(jumpJudgeData.expression));
                        }
                        catch (Exception e)
                        {
                            Debug.LogError($"表达式解析错误,跳转失败 expression={jumpJudgeData.expression}");
                            Debug.LogError(e);
                        }
                        if (success)
                        {
                            currentNode = FindNode(jumpJudgeData.targetStoryNodeId);
                        }
                    }
                    // A matched judge whose target id is missing leaves currentNode null, so the
                    // search moves on to the next judge.
                    if (currentNode != null)
                    {
                        searchAVaildStoryNode = true;
                        break;
                    }
                }

                if (!searchAVaildStoryNode)
                {
                    // Reached when no judge produced a node, including when the judge list is
                    // empty; a missing default also ends the story.
                    currentNode = FindNode(storyNodeData.jumpData.defaultTargetStoryNodeId);
                    if (currentNode == null)
                    {
                        Debug.LogError($"未找到默认结点id={storyNodeData.jumpData.defaultTargetStoryNodeId}的结点,跳转失败");
                    }
                }
            }
            else
            {
                Debug.LogError("未知的StoryNodeType "+storyNodeData.type);
            }
        }

        private StoryNodeData GetNextNode(StoryNodeData storyNodeData)
        {
            // IndexOf is a linear search by reference. Example: in a list of 3 nodes, the node at
            // index 2 gives nextIndex 3, which is not below 3, so null is returned and the story
            // ends.
            int nextIndex = storyData.storyNodeDataList.IndexOf(storyNodeData) + 1;
            if (!storyNodeData.isEnd && nextIndex < storyData.storyNodeDataList.Count)
            {
                return storyData.storyNodeDataList[nextIndex];
            }
            return null;
        }

        private string ReplaceValueForExpression(string expression)
        {
            //长的名字先换，免得短名字换掉长名字的一部分
            foreach (var kv in floatDic.OrderByDescending(kv => kv.Key.Length))
            {
                // Example: with keys "a"=1 and "ab"=2, "ab>a" becomes "2>a" and then "2>1";
                // replacing "a" first would give "1b>1". The invariant culture keeps a dot as the
                // decimal point whatever the device locale.
                expression = expression.Replace(kv.Key, kv.Value.ToString(CultureInfo.InvariantCulture));
            }

            return expression;
        }

        protected virtual IEnumerator CorEndGame()
        {
            yield break;
        }

        protected virtual IEnumerator CorPlayDialogue(DialogueData dialogueData)
        {
            yield break;
        }

        protected virtual IEnumerator CorWaitForOptionSelection(StoryNodeData storyNodeData, NodeControlData nodeControlData)
        {
            // The default picks the first option without waiting and requires at least one option
            // in the list.
            nodeControlData.optionData = storyNodeData.optionDataList[0];
            yield break;
        }

        protected virtual IEnumerator CorToggleDialogueAndPortraitView(bool isShow)
        {
            yield break;
        }

        private void ApplyOptionResult(OptionData optionData)
        {
            for (int i=0;i<optionData.resultList.Count;i++)
            {
                var result = optionData.resultList[i];
                // Type matching ignores case, and "+" is shorthand for "add float". Values are
                // parsed with the invariant culture, so "0.5" means one half.
                string str = result.type.ToLower();
                if (str == "add float" || str == "+")
                {
                    AddFloat(result.key, float.Parse(result.value, CultureInfo.InvariantCulture));
                }
                else if (str == "set float")
                {
                    SetFloat(result.key, float.Parse(result.value, CultureInfo.InvariantCulture));
                }
                else if (str == "set string")
                {
                    SetString(result.key, result.value);
                }
                else
                {
                    Debug.LogError("未知的result type "+result.type);
                }
            }
        }

        private StoryNodeData FindNode(string storyNodeId)
        {
            if (!string.IsNullOrEmpty(storyNodeId))
            {
                if (storyNodeDataDict.TryGetValue(storyNodeId, out var data))
                {
                    return data;
                }
                else
                {
                    Debug.LogError($"未找到id={storyNodeId}的结点");
                }
            }

            return null;
        }

        private void AddFloat(string key, float value)
        {
            // A missing key starts from the given value, the same as adding to 0.
            if (floatDic.ContainsKey(key))
            {
                Debug.Log($"{key} + {value}");
                floatDic[key] += value;
            }
            else
            {
                Debug.Log($"{key} => {value}");
                floatDic.Add(key,value);
            }
        }

        private void SetFloat(string key, float value)
        {
            if (floatDic.ContainsKey(key))
            {
                floatDic[key] = value;
            }
            else
            {
                floatDic.Add(key,value);
            }
        }
        
        private void SetString(string key, string value)
        {
            if (stringDic.ContainsKey(key))
            {
                stringDic[key] = value;
            }
            else
            {
                stringDic.Add(key,value);
            }
        }

        /// <summary>
        /// Stops every coroutine started on this behaviour.
        /// </summary>
        public virtual void StopAll()
        {
            StopAllCoroutines();
        }
    }
}
