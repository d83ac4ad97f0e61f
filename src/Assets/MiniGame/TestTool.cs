/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using System;
using DRATEREX.Avg;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DRATEREX.MiniGame
{
    public class TestTool : MonoBehaviour
    {
        
    }
}
