/*
 * Returns "Type.Method" for whichever method called it, read from stack frame 1.
 */
using UnityEngine;
using System.Diagnostics;

public class bbDebugUtility
{
	public static string GetCurrentMethodName ()
	{
		StackFrame sf = new StackFrame(1, true);
		return sf.GetMethod().ReflectedType.Name + "." + sf.GetMethod().Name;
	}
}
