using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// Formats a message and hands it on to Unity's log.
    /// </summary>
    public static class Debugger
    {
        public static void Log(string format, params object[] args)
        {
            Debug.Log(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(Format(format, args));
        }

        /// <summary>
        /// A message without arguments is used as it is, so braces in it stay.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            return args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
