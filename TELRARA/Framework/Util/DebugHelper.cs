/*
 * Diagnostic helpers that read the calling method's name from the stack and render an object as
 * JSON text.
 */
using System;
using System.Reflection;

namespace TELRARA.Framework.Util
{
    public static class DebugHelper
    {
        public static string GetCurrentMethodName()
        {
            // Frame 1 skips this method's own frame, so the name returned belongs to its caller.
            var stackFrame = new System.Diagnostics.StackFrame(1);
            System.Reflection.MethodBase method = stackFrame.GetMethod();
            return method.Name;
        }

        public static String DumpAsString(object obj)
        {
            if (obj == null)
            {
                return String.Empty;
            }
            else
            {
                return JsonHelper.SerializeToJson(obj);
            }
        }
    }
}
