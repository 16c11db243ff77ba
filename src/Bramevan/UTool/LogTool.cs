/*
 * Routes messages to the Unity console wrapped in rich-text colour tags. Info logs are suppressed
 * unless IsDebug is set, while warnings, errors and exceptions are always written. Errors and
 * exceptions are also forwarded to an optional LogSend sink.
 */
using Core.Utility;
using System;
using System.Text;
using UnityEngine;

namespace Bramevan.UTool
{
    public class LogTool
    {
        public static string ColorForGreen = "green";
        public static string ColorForOrange = "orange";
        public static string ColorForRed = "red";

        public static ILogSend LogSend;

        /// <summary>
        /// Defaults to false, so both Log overloads do nothing until it is enabled.
        /// </summary>
        public static bool IsDebug = false;

        /// <summary>
        /// E.g. str "x" with color "green" yields "&lt;color=green&gt;[x]&lt;/color&gt;".
        /// </summary>
        private static StringBuilder ColorLog(object str, string color)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<color={1}>[{0}]</color>", str, color);
            return builder;
        }

        /// <summary>
        /// 运行日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(object msg)
        {
            if (!IsDebug) return;
            UnityEngine.Debug.Log(ColorLog(msg, ColorForGreen));
        }

        /// <summary>
        /// 运行日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Log(string msg)
        {
            if (!IsDebug) return;
            UnityEngine.Debug.Log(ColorLog(msg, ColorForGreen));
        }

        /// <summary>
        /// 警告日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Warning(string msg)
        {
            Debug.LogWarning(ColorLog(msg, ColorForOrange));
        }

        /// <summary>
        /// 错误日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg)
        {
            // The sink receives the raw message without colour tags, before the console write.
            LogSend?.SendError(msg);
            Debug.LogError(ColorLog(msg, ColorForRed));
        }

        public static void Error(Exception e)
        {
            // Exceptions passed to Error take the same path as Exception, forwarding and logging
            // the full exception.
            Exception(e);
        }

        //异常日志
        public static void Exception(Exception e)
        {
            LogSend?.SendException(e);
            Debug.LogException(e);
        }
    }
}
