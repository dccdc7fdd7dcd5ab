/*
 * Mirrors plain Debug.Log messages into a TMP text while enabled, newest first. Warnings, errors,
 * asserts and exceptions are ignored.
 */
using UnityEngine;
using System;
using TMPro;

namespace DebugStuff
{
    public class ConsoleToGUI : MonoBehaviour
    {
        string output;
        string stack;
        /// <summary>
        /// Static, so every instance shares and shows the same history.
        /// </summary>
        private static string myLog = "";

        public TMP_Text text;

        void OnEnable()
        {
            Application.logMessageReceived += Log;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= Log;
        }

        public void Log(string logString, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    output = logString;
                    stack = stackTrace;
                    myLog = output + "\n" + myLog;
                    // Once the text passes 5000 characters, it keeps only the first 4000, which
                    // hold the newest entries.
                    if (myLog.Length > 5000)
                    {
                        myLog = myLog.Substring(0, 4000);
                    }

                    text.text = myLog;
                    break;

                case LogType.Assert:
                case LogType.Warning:
                case LogType.Error:
                case LogType.Exception:
                default:
                    break;
            }
        }
    }
}
