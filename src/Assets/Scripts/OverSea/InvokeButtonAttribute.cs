/*
 * Reflection helper for editor GUI that gives each method marked with InvokeButtonAttribute a
 * button that calls it; DataHolder wraps one value in a class.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.OverSea
{

    /// <summary>
    /// 在Inspector控制台生成一个按钮，用于调用执行方法
    /// </summary>
    public class InvokeButtonAttribute : System.Attribute
    {
        private const BindingFlags defaultFlags = BindingFlags.Public | BindingFlags.NonPublic |
                                                     BindingFlags.Instance | BindingFlags.Static;


        /// <summary>
        /// 显示单个按钮
        /// </summary>
        public static List<MethodInfo> GUILayout(object obj, BindingFlags flag = defaultFlags)
        {
            // Must run inside OnGUI or inspector GUI code; it returns every method found, marked
            // or not.
            Type type = obj.GetType();
            List<MethodInfo> methodInfos = new List<MethodInfo>();
            var methodArray = type.GetMethods(flag);
            methodInfos.AddRange(methodArray);
            //遍历所有方法，获取方法中的自定义属性
            for (int i = 0; i < methodInfos.Count; i++)
            {
                var method = methodInfos[i];
                foreach (var attr in method.GetCustomAttributes(true))
                {
                    // Marked methods must take no parameters because Invoke gets a null argument
                    // list; break keeps a repeated attribute from drawing a second button.
                    if (attr is InvokeButtonAttribute)
                    {
                        if (UnityEngine.GUILayout.Button(method.Name))
                        {
                            method.Invoke(obj, null);
                        }
                        break;
                    }
                }
            }
            return methodInfos;
        }
    }

    public class DataHolder<T>
    {
        public T data;
    }
}
