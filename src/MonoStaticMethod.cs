/*
 * Calls a public static method, found by name through reflection, with up to three arguments. The
 * argument array is sized once from the method's parameter count and reused on every call.
 */
using System.Reflection;

namespace ETModel
{
	public abstract class IStaticMethod
    {
	    public abstract void Run();
	    public abstract void Run(object a);
	    public abstract void Run(object a, object b);
	    public abstract void Run(object a, object b, object c);
	}
	
    public class MonoStaticMethod : IStaticMethod
    {
	    private readonly MethodInfo methodInfo;
	    private readonly object[] param;

	    public MonoStaticMethod(System.Type type, string methodName)
	    {
		    // GetMethod finds public methods only and throws AmbiguousMatchException for an
		    // overloaded name. A missing name leaves methodInfo null, so the next line throws.
		    this.methodInfo = type.GetMethod(methodName);
		    this.param = new object[this.methodInfo.GetParameters().Length]; 
	    }

	    public override void Run()
	    {
		    // Passes the reused array as is, so a method with parameters gets whatever the last
		    // Run stored in it (null before any call).
		    this.methodInfo.Invoke(null, this.param);
	    }
	    
	    public override void Run(object a)
	    {
		    // Writing past the parameter count throws IndexOutOfRangeException, for example Run(a,
		    // b) on a one-parameter method.
		    this.param[0] = a;
		    this.methodInfo.Invoke(null, this.param);
	    }

	    public override void Run(object a, object b)
	    {
		    this.param[0] = a;
		    this.param[1] = b;
		    this.methodInfo.Invoke(null, this.param);
	    }

	    public override void Run(object a, object b, object c)
	    {
		    this.param[0] = a;
			this.param[1] = b;
			this.param[2] = c;
		    this.methodInfo.Invoke(null, this.param);
	    }
    }
}
