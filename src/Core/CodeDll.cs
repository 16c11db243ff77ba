/*
 * Holds an assembly in a static field, which SetAssembly overwrites and logs on each call.
 */
using System.Reflection;
using UnityEngine;

namespace Core
{
    public class CodeDll
    {
        public static Assembly gameAss;

        public static void SetAssembly(Assembly ass)
        {
            Debug.Log("SetAssembly-___");
            gameAss = ass;
        }
    }
}
