/*
 * Static helpers built on UGUI, DOTween, Json.NET and System.Data. RectTransform extensions move
 * or resize UI elements, either at once or through tweens. Coroutines wait for button clicks or
 * elapsed time and must be driven by a MonoBehaviour's StartCoroutine. RefreshRendererList grows
 * or trims a list of instances cloned from a prefab. The rest cover shuffling, time formatting,
 * JSON lookups with defaults, expression evaluation through one shared DataTable, and opening a
 * folder by running a shell script on a worker thread.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Threading;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace DRATEREX.OverSea
{
    public static class MiniGameUtil
    {
        /// <summary>
        /// 将RectTransform挪到节点的某一侧
        /// </summary>
        /// <param name="rectTransform"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static Tweener MoveAside(this RectTransform rectTransform, Vector2 dir, float tweenTime, Ease ease = Ease.Linear, bool byParent = false)
        {
            // Both components come from the vector and are never null here, so this overload
            // always moves on both axes; the nullable overload keeps an axis in place.
            return MoveAside(rectTransform, dir.x, dir.y, tweenTime, ease, byParent);
        }
        public static Tweener MoveAside(this RectTransform rectTransform, float? x, float? y, float tweenTime, Ease ease = Ease.Linear, bool byParent = false)
        {
            Vector2 targetPos = GetMoveAsideTargetPos(rectTransform, x, y, byParent);
            // Any tween already running on this RectTransform is killed first, so a new move never
            // competes with an earlier one for anchoredPosition.
            rectTransform.DOKill();
            // A tweenTime of zero or less snaps to the target and returns null, so callers that
            // chain on the returned Tweener must check for null.
            if (tweenTime > 0)
            {
                return rectTransform.DOAnchorPos(targetPos, tweenTime).SetEase(ease);
            }
            else
            {
                rectTransform.anchoredPosition = targetPos;
                return null;
            }
        }

        /// <summary>
        /// Returns a new anchoredPosition, and a null x or y keeps that axis at its current value.
        /// Without byParent the fractions are in units of the element's own size. For example, a
        /// width of 200 with x = -1 gives an anchoredPosition x of -200, one full width left of the
        /// anchor point.
        /// </summary>
        private static Vector2 GetMoveAsideTargetPos(this RectTransform rectTransform, float? x, float? y, bool byParent = false)
        {
            if (byParent)
            {
                RectTransform parent = rectTransform.parent as RectTransform;
                // adjust is the anchor reference point measured from the parent's bottom-left
                // corner, so subtracting it turns a fraction of the parent's size into an
                // anchoredPosition. Example: with a parent 800 wide and anchors at 0.5, adjust.x
                // is 400; x = 1 gives 800 - 400 = 400, which puts the pivot on the parent's right
                // edge, and x = 0 gives -400, the left edge.
                Vector2 adjust = (rectTransform.anchorMin + rectTransform.anchorMax) / 2 * parent.rect.size;
                return new Vector2(x == null ? rectTransform.anchoredPosition.x : parent.rect.width * x.Value - adjust.x,
                    y == null ? rectTransform.anchoredPosition.y : parent.rect.height * y.Value - adjust.y);
            }
            else
            {
                return new Vector2(x == null ? rectTransform.anchoredPosition.x : rectTransform.rect.width * x.Value,
                    y == null ? rectTransform.anchoredPosition.y : rectTransform.rect.height * y.Value);
            }
        }

        /// <summary>
        /// Inverse of the byParent branch of GetMoveAsideTargetPos: turns the current
        /// anchoredPosition back into fractions of the parent's size. Passing the result to
        /// MoveAside with byParent true therefore leaves the element where it is. The parent must
        /// be a RectTransform with a nonzero width and height.
        /// </summary>
        public static Vector2 GetMoveAsidePosInParent(this RectTransform rectTransform)
        {
            RectTransform parent = rectTransform.parent as RectTransform;
            Vector2 adjust = (rectTransform.anchorMin + rectTransform.anchorMax) / 2 * parent.rect.size;
            return (rectTransform.anchoredPosition + adjust) / parent.rect.size;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSize(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            // Tweens rect.size rather than sizeDelta: the setter applies each axis through
            // SetSizeWithCurrentAnchors, so stretched elements resize as well. SetTarget ties the
            // tween to the RectTransform, so DOKill on it, as in MoveAside, also stops this tween.
            TweenerCore<Vector2, Vector2, VectorOptions> t = DOTween.To(() => target.rect.size, (Vector2 vec) =>
            {
                target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, vec.x);
                target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, vec.y);
            }, endValue, duration);
            t.SetOptions(snapping).SetTarget(target);
            return t;
        }

        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> DOPunchBubbleScale(this Transform transform, Vector3 punchDir, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            // Punches localScale from its current value, but the setter overwrites y with 1 / x so
            // that x * y stays 1 and the element squashes as it stretches. The y component of
            // punchDir therefore has no effect. Example: a frame where x is 1.25 sets y to 0.8,
            // while z follows the punch unchanged.
            TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t = DOTween.Punch(() => transform.localScale, (Vector3 vec) =>
            {
                Vector3 v = vec;
                v.y = 1 / v.x;
                transform.localScale = v;
            }, punchDir, duration, vibrato, elasticity);
            t.SetOptions(snapping).SetTarget(transform);
            return t;
        }

        /// <summary>
        /// 将一个节点的变换信息拷贝到另一个节点上
        /// </summary>
        /// <param name="self"></param>
        /// <param name="target"></param>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        public static void CopyTransform(this Transform self, Transform target, bool position = true, bool rotation = true, bool scale = true)
        {
            // Position and rotation are copied in world space but scale as localScale, so
            // different parent scales still change the visible size.
            if(position) self.position = target.position;
            if (rotation) self.eulerAngles = target.eulerAngles;
            if (scale) self.localScale = target.localScale;
            RectTransform selfRect = self as RectTransform;
            RectTransform targetRect = target as RectTransform;
            // When both objects are RectTransforms, the layout fields are copied too.
            // anchoredPosition is written after the anchors, so it is measured from the target's
            // anchors, and it replaces the x and y of the world position copied above.
            if (selfRect != null && targetRect != null)
            {
                selfRect.sizeDelta = targetRect.sizeDelta;
                selfRect.anchorMax = targetRect.anchorMax;
                selfRect.anchorMin = targetRect.anchorMin;
                selfRect.anchoredPosition = targetRect.anchoredPosition;
                selfRect.pivot = targetRect.pivot;
            }
        }

        /// <summary>
        /// 等待玩家点击某个按钮
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        public static IEnumerator WaitForBtnClick(Button btn)
        {
            bool isListenBtnClick = false;
            // RemoveAllListeners clears every runtime listener on the button, though not those set
            // in the inspector. The added listener removes itself on the first click, and the
            // coroutine ends the next time it resumes.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                isListenBtnClick = true;
                btn.onClick.RemoveAllListeners();
            });
            while (!isListenBtnClick)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 等待玩家点击其中一个按钮
        /// </summary>
        /// <param name="btnList"></param>
        /// <returns></returns>
        public static IEnumerator WaitForAnyBtnClick(List<Button> btnList, DataHolder<Button> result)
        {
            Button clickBtn = null;
            for (int i = 0; i < btnList.Count; i++)
            {
                // btn is declared inside the loop so each lambda captures its own button; a lambda
                // reading btnList[i] through i would only see i's final value.
                Button btn = btnList[i];
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    // The listeners stay attached after the first click, so a later click on any
                    // of these buttons overwrites result.data.
                    clickBtn = btn;
                    result.data = btn;
                });
            }
            // Ends on the first frame after any click; with an empty btnList it never ends.
            while (clickBtn == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 等待玩家点击其中一个按钮
        /// </summary>
        /// <param name="btnList"></param>
        /// <returns></returns>
        public static IEnumerator WaitForAnyBtnClick(List<Button> btnList, Action<Button> resultCallback)
        {
            Button clickBtn = null;
            for (int i = 0; i < btnList.Count; i++)
            {
                // Declared per iteration for the same closure reason as in the DataHolder
                // overload.
                Button btn = btnList[i];
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    clickBtn = btn;
                });
            }
            while (clickBtn == null)
            {
                yield return null;
            }
            // The clicked button is handed to resultCallback once, after the wait ends; a null
            // callback simply ends the coroutine.
            if (resultCallback != null) resultCallback(clickBtn);
        }

        /// <summary>
        /// Counts down by Time.deltaTime, which Time.timeScale scales, so a timeScale of 0 holds
        /// the wait forever. Setting finishFlag.data to true, for example through ListenToBtnClick,
        /// ends it at the next frame. A time of zero or less ends it at once without yielding.
        /// </summary>
        public static IEnumerator WaitForSeconds(float time, DataHolder<bool> finishFlag = null)
        {
            while (time > 0)
            {
                if (finishFlag != null && finishFlag.data)
                {
                    break;
                }
                time -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Non-blocking counterpart to WaitForBtnClick: the flag is set on the first click, the
        /// listener then removes itself, and the caller polls flag.data.
        /// </summary>
        public static void ListenToBtnClick(Button btn, DataHolder<bool> flag)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                flag.data = true;
                btn.onClick.RemoveAllListeners();
            });
        }

        /// <summary>
		/// 根据数组刷新渲染器集合，数组过大则创建，数组过小则删除
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="num"></param>
		/// <param name="prefab"></param>
		/// <param name="list"></param>
		/// <param name="beforeDelete">必要的时候删除数据时先保存</param>
		public static void RefreshRendererList<T>(int num, T prefab, ref List<T> list, Action<T> beforeDelete = null
            , bool copyParent = false, bool copyTransform = false, Func<T> createFunc = null, Action<T> deleteFunc = null) where T : Component
        {
            // A null list is replaced through ref, so the caller's variable receives the new list.
            if (list == null)
            {
                list = new List<T>();
            }
            List<T> toDelete = new List<T>();
            // Walks up to the larger of the current count and num: indices past the end are
            // created, indices at or past num are marked for deletion, and the rest are kept.
            // Example: 5 items with num 3 mark indices 3 and 4; 2 items with num 4 create two new
            // items.
            int maxValue = Mathf.Max(list.Count, num);
            for (int i = 0; i < maxValue; i++)
            {
                if (i >= list.Count)
                {
                    // Without createFunc, the prefab's GameObject is cloned and T is taken from
                    // the clone. The prefab itself is never added to the list, and the clone has
                    // no parent unless copyParent is set.
                    T newData = createFunc == null ? GameObject.Instantiate(prefab.gameObject).GetComponent<T>() : createFunc();
                    if (copyParent)
                    {
                        // SetParent keeps the world position; copyTransform runs afterwards and
                        // then matches the prefab's layout under the new parent.
                        newData.transform.SetParent(prefab.transform.parent);
                    }
                    if (copyTransform)
                    {
                        newData.transform.CopyTransform(prefab.transform);
                    }
                    list.Add(newData);
                }
                else if (i >= num)
                {
                    toDelete.Add(list[i]);
                }
            }
            // Deletion waits until after the loop so list indices stay valid while it walks them.
            // beforeDelete runs before each item is destroyed or handed to deleteFunc, and
            // RemoveRange then drops the whole tail in one call. A num of 0 empties the list.
            if (num < list.Count)
            {
                for (int i = 0, m = toDelete.Count; i < m; i++)
                {
                    T data = toDelete[i];
                    if (beforeDelete != null)
                    {
                        beforeDelete(data);
                    }
                    if (deleteFunc == null)
                    {
                        GameObject.Destroy(data.gameObject);
                    }
                    else
                    {
                        deleteFunc(data);
                    }
                }
                list.RemoveRange(num, list.Count - num);
            }
        }


        /// <summary>
        /// 根据数组刷新渲染器集合，数组过大则创建，数组过小则删除
        /// </summary>
        /// <param name="num"></param>
        /// <param name="prefab"></param>
        /// <param name="list"></param>
        /// <param name="beforeDelete">必要的时候删除数据时先保存</param>
        public static void RefreshRendererList(int num, GameObject prefab, ref List<GameObject> list, Action<GameObject> beforeDelete = null
            , bool copyParent = false, bool copyTransform = false, Func<GameObject> createFunc = null, Action<GameObject> deleteFunc = null)
        {
            // Same grow-and-trim rules as the generic overload, applied to GameObjects directly;
            // here data.gameObject is the object itself.
            if (list == null)
            {
                list = new List<GameObject>();
            }
            List<GameObject> toDelete = new List<GameObject>();
            int maxValue = Mathf.Max(list.Count, num);
            for (int i = 0; i < maxValue; i++)
            {
                if (i >= list.Count)
                {
                    GameObject newData = createFunc == null ? GameObject.Instantiate(prefab) : createFunc();
                    if (copyParent)
                    {
                        newData.transform.SetParent(prefab.transform.parent);
                    }
                    if (copyTransform)
                    {
                        newData.transform.CopyTransform(prefab.transform);
                    }
                    list.Add(newData);
                }
                else if (i >= num)
                {
                    toDelete.Add(list[i]);
                }
            }
            if (num < list.Count)
            {
                for (int i = 0, m = toDelete.Count; i < m; i++)
                {
                    GameObject data = toDelete[i];
                    if (beforeDelete != null)
                    {
                        beforeDelete(data);
                    }
                    if (deleteFunc == null)
                    {
                        GameObject.Destroy(data.gameObject);
                    }
                    else
                    {
                        deleteFunc(data);
                    }
                }
                list.RemoveRange(num, list.Count - num);
            }
        }

        /// <summary>
        /// 随机一个整数数组，保证数组中的元素均不重复
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static int[] Shuffle(int n)
        {
            // Fills 0..n-1 and shuffles it, so the result is a permutation holding each index
            // exactly once. An n of 0 gives an empty array, and a negative n throws when the array
            // is allocated.
            int[] arr = new int[n];
            for (int i = 0; i < n; i++)
            {
                arr[i] = i;
            }
            DoShuffle(arr);
            return arr;
        }

        /// <summary>
        /// 打乱数组
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="arr"></param>
        public static void DoShuffle<T>(this T[] arr)
        {
            // Fisher–Yates from the back: each step swaps the last unshuffled slot with a random
            // slot at or before it. Integer Random.Range excludes its max, so length + 1 lets a
            // slot keep its own element. Example: with 3 items, slot 2 swaps with one of slots
            // 0–2, then slot 1 with slot 0 or 1.
            int length = arr.Length;
            while (length > 1)
            {
                length--;
                int rndIndex = UnityEngine.Random.Range(0, length + 1);
                T rnd = arr[rndIndex];
                arr[rndIndex] = arr[length];
                arr[length] = rnd;
            }
        }

        public static void DoShuffle<T>(this List<T> arr)
        {
            // Same in-place shuffle as the array overload, applied to a List.
            int length = arr.Count;
            while (length > 1)
            {
                length--;
                int rndIndex = UnityEngine.Random.Range(0, length + 1);
                T rnd = arr[rndIndex];
                arr[rndIndex] = arr[length];
                arr[length] = rnd;
            }
        }

        /// <summary>
        /// Formats seconds as mm:ss plus hundredths, truncating each part rather than rounding.
        /// Example: 125.678 gives m = 2 with 5.678 left over, s = 5 and ms = 67, producing
        /// 02:05.67. Minutes above 99 simply print more digits.
        /// </summary>
        public static string TimeFormat(float time)
        {
            float temp = time;
            int m = Mathf.FloorToInt(temp / 60);
            temp -= m * 60;
            int s = Mathf.FloorToInt(temp);
            int ms = Mathf.FloorToInt((temp - s) * 100);
            return m.ToString("D2") + ":" + s.ToString("D2") + "." + ms.ToString("D2");
        }

        /// <summary>
        /// Any failure returns defaultValue instead of throwing, whether the key is missing, the
        /// value is null or it can't be converted to int.
        /// </summary>
        public static int TryGetInt(this JToken jo, string key, int defaultValue)
        {
            try
            {
                return (int)jo[key];
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string TryGetString(this JToken jo, string key, string defaultValue)
        {
            try
            {
                // A missing key or a JSON null gives a null string, which also falls back to
                // defaultValue.
                return (string)jo[key] ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Creates the key's list on first use. Duplicates are detected with List.Contains, which
        /// uses Equals, and are skipped unless allowRepeat is true.
        /// </summary>
        public static void AddToList<T1, T2>(this Dictionary<T1, List<T2>> dic, T1 key, T2 value, bool allowRepeat = false)
        {
            List<T2> list = null;
            if (!dic.ContainsKey(key))
            {
                dic.Add(key, new List<T2>());
            }
            list = dic[key];
            if (!list.Contains(value) || allowRepeat)
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// White with zero alpha, so fading between white and this colour changes only alpha.
        /// </summary>
        public static Color AlphaWhite = new Color(1, 1, 1, 0);

        /// <summary>
        /// One DataTable is shared by every Eval call. It has no columns, so expressions can use
        /// only literals, operators and functions from the DataColumn expression syntax. The empty
        /// filter applies no row filter.
        /// </summary>
        private static DataTable evalDataTable = new DataTable();
        public static object Eval(string expression)
        {
            return evalDataTable.Compute(expression, "");
        }

        /// <summary>
        /// Throws InvalidCastException when the result isn't a bool: "3 &gt; 2" returns true, but
        /// "1 + 1" throws.
        /// </summary>
        public static bool EvalBool(string expression)
        {
            return (bool)Eval(expression);
        }

        /// <summary>
        /// Converts through ToString so that any numeric result type can be parsed; for example, "1
        /// + 2 * 3" gives 7. A bool result makes float.Parse throw.
        /// </summary>
        public static float EvalFloat(string expression)
        {
            return float.Parse(Eval(expression).ToString());
        }

        /// <summary>
        /// Increments a trailing number, or appends "_1" when there is none. Examples: "item9"
        /// becomes "item10", "abc" becomes "abc_1", null or empty becomes "_1", and "a007" becomes
        /// "a8" because the digits are reparsed as a number.
        /// </summary>
        public static string CheckAndIncrementString(string input)
        {
            string addStr = "_1";
            if (string.IsNullOrEmpty(input))
            {
                return addStr;
            }
            string output = input;
            int number = 1;
            if (input.Length > 0 && char.IsDigit(input[input.Length - 1]))
            {
                int index = input.Length - 1;
                while (index >= 0 && char.IsDigit(input[index]))
                {
                    index--;
                }
                // A run of digits too long for int fails TryParse; output then still equals input,
                // and "_1" is appended instead.
                if (index < input.Length - 1 && int.TryParse(input.Substring(index + 1), out number))
                {
                    number++;
                    output = input.Substring(0, index + 1) + number.ToString();
                }
            }
            if (output == input)
            {
                output += addStr;
            }

            return output;
        }

        static string shellPath;
        static string shPath;
        /// <summary>
        /// Returns quietly for a null or empty path and logs an error for a missing folder.
        /// Application.dataPath is read here on the calling thread and passed on through the static
        /// shPath. CmdOpenDirectory then runs on its own thread, so the wait for the shell process
        /// never blocks the caller.
        /// </summary>
        public static void OpenDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (!Directory.Exists(path))
            {
                Debug.LogError("No Directory: " + path);
                return;
            }

            int pos = Application.dataPath.LastIndexOf("/");
            shellPath = Application.dataPath.Substring(0, pos) + "/Shell/";
            shPath = Application.dataPath + "/AVG/Plugins/openDir.sh";

            Thread thread = new Thread(new ParameterizedThreadStart(CmdOpenDirectory));
            thread.Start(path);
        }
        static void CmdOpenDirectory(object obj)
        {
            System.Diagnostics.Process pro = new System.Diagnostics.Process();
            // Runs /bin/sh with the script and the folder as two separately quoted arguments, so
            // spaces or quotes inside either one don't split them.
            pro.StartInfo = new System.Diagnostics.ProcessStartInfo("/bin/sh", QuoteArgument(shPath) + " " + QuoteArgument((string)obj));
            pro.StartInfo.UseShellExecute = false;
            pro.StartInfo.RedirectStandardInput = true;
            pro.StartInfo.RedirectStandardOutput = true;
            pro.StartInfo.RedirectStandardError = true;
            pro.StartInfo.CreateNoWindow = true;
            pro.Start();
            pro.WaitForExit();
            pro.Close();
        }

        /// <summary>
        /// 引擎的运行库只收字符串形式的参数：给参数加引号，转义其中的引号，以及引号前和结尾的反斜杠
        /// </summary>
        static string QuoteArgument(string arg)
        {
            // Puts a backslash before every quote and doubles any backslashes directly before it
            // so they stay literal; for example, say "hi" becomes say \"hi\".
            arg = Regex.Replace(arg, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so that the closing quote added here is not
            // escaped; for example, C:\dir\ comes back in quotes as C:\dir\\.
            return "\"" + Regex.Replace(arg, @"(\\+)$", "$1$1") + "\"";
        }

        /// <summary>
        /// Checks one UTF-16 char against an inclusive range. Each half of a surrogate pair lies
        /// outside that range, so characters beyond the basic plane return false.
        /// </summary>
        public static bool IsChinese(char c)
        {
            return c >= 0x4E00 && c <= 0x9FA5;
        }
    }
}
