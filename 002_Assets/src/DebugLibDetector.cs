using System.Diagnostics;
using System.Reflection;

public class DebugLibDetector  {

	/// <summary>
	/// Returns true for an assembly with the JIT optimizer on, or with no DebuggableAttribute at
	/// all.
	/// </summary>
	public static bool IsDebugDll(Assembly asm)
	{
		// to see if this is a release / debug dll version - GetCustomAttributes
		object[] att = asm.GetCustomAttributes(typeof(DebuggableAttribute), false);
		bool debugFlag = false;
		bool releaseFlag = false;
		if (att.Length > 0)
		{
			DebuggableAttribute attr = att[0] as DebuggableAttribute;
			if (attr != null)
			{
				// debugFlag is true when optimizing, so the result is false only when the
				// optimizer is disabled.
				debugFlag = !attr.IsJITOptimizerDisabled;
			}
		}
		else
		{
			debugFlag = true;
		}
		return !debugFlag || releaseFlag;
	}  
}
