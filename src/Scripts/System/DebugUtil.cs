/*
 * In non-release builds, logs a message to the Unity console with the caller's file name, method
 * and line number. In release builds it returns without logging.
 */
using UnityEngine;
using System.Diagnostics;

public class DebugUtil {
    public static void Log(string log)
    {
		if( Property.release ) return;

        // Frame 1 is the method that called Log, not Log itself. The true argument asks for file
        // and line information.
        StackFrame stackFrame = new StackFrame(1, true);
        // The file name can be null when there are no debug symbols, so it falls back to an empty
        // string. In that case the line number reads as 0.
        string call_name = stackFrame.GetFileName() ?? string.Empty;
        // Keeps only the part after the last slash. For example, "Assets/Scripts/Foo.cs" becomes
        // "Foo.cs", and a path with no slash is kept whole, because LastIndexOf returns -1.
        call_name = call_name.Substring(call_name.LastIndexOf('/') + 1);
        UnityEngine.Debug.Log("File : " + call_name + ", Called : " + stackFrame.GetMethod() + ", Line : " + stackFrame.GetFileLineNumber() + ", Log :" + log);
    }

    public static void LogError(string log)
    {
		if( Property.release ) return;
        
        StackFrame stackFrame = new StackFrame(1, true);
        string call_name = stackFrame.GetFileName() ?? string.Empty;
        call_name = call_name.Substring(call_name.LastIndexOf('/') + 1);
        UnityEngine.Debug.LogError("File : " + call_name + ", Called : " + stackFrame.GetMethod() + ", Line : " + stackFrame.GetFileLineNumber() + ", Log :" + log);
    }
}
