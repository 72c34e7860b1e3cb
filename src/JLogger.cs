/*
 * Sends notices and errors to the Unity log; a notice goes through string.Format only when
 * arguments are given, so a bare message may contain braces.
 */
using UnityEngine;

namespace Zensator
{
    public static class JLogger
    {
        public static void Write_NOTICE(string format, params object[] args)
        {
            Debug.Log(args.Length > 0 ? string.Format(format, args) : format);
        }

        public static void Write_ERROR(string text)
        {
            Debug.LogError(text);
        }
    }
}
