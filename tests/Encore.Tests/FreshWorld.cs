using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Encore.Tests
{
    /// <summary>
    /// Runs a static test body in a fresh copy of the game's assemblies (a new load context), as a new play session
    /// starts with every static anew; PlayerPrefs and remote settings live in a new temp folder (or the given one).
    /// The body may call Example.Program.Start() and Program.Run(line) and then look at the game's own objects.
    /// </summary>
    static class FreshWorld
    {
        static readonly string[] Fresh = { "Stubs", "Encore", "Example", "Encore.Tests", "Stateless", "LitJson", "ZString" };

        public static void Run(Type type, string method, string dataFolder = null)
        {
            dataFolder ??= ExampleRunner.NewDataFolder();
            var saved = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH");
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(dataFolder, "playerprefs.json"));
            Environment.SetEnvironmentVariable("UNITY_REMOTESETTINGS_PATH", Path.Combine(dataFolder, "remotesettings.json"));
            var output = Console.Out;
            var context = System.Threading.SynchronizationContext.Current;
            // The runner's context waits for every async void started under it; the game's must not count.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var asm = new Context().LoadFromAssemblyPath(type.Assembly.Location);
                var body = asm.GetType(type.FullName).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                body.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Throw(e.InnerException);
            }
            finally
            {
                // The engine loop installs its own context on this thread; the test runner needs its own back.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                Console.SetOut(output);
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", saved);
                Environment.SetEnvironmentVariable("UNITY_REMOTESETTINGS_PATH", null);
            }
        }

        class Context : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return Array.IndexOf(Fresh, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
