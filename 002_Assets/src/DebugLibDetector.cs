using System.Diagnostics;
using System.Reflection;

public class DebugLibDetector  {

	/// <summary>
	/// Returns true only for an assembly whose DebuggableAttribute disables the JIT optimizer;
	/// false with the optimizer on or with no DebuggableAttribute at all.
	/// </summary>
	public static bool IsDebugDll(Assembly asm)
	{
		// to see if this is a release / debug dll version - GetCustomAttributes
		object[] att = asm.GetCustomAttributes(typeof(DebuggableAttribute), false);
		bool optimized = false;
		bool releaseFlag = false;
		if (att.Length > 0)
		{
			DebuggableAttribute attr = att[0] as DebuggableAttribute;
			if (attr != null)
			{
				// optimized is true when optimizing, so the result is true only when the
				// optimizer is disabled.
				optimized = !attr.IsJITOptimizerDisabled;
			}
		}
		else
		{
			optimized = true;
		}
		return !optimized || releaseFlag;
	}  
}
