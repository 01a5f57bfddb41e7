// Stand-in for the Windows Installer host: loads a custom action assembly (SelveTra.dll), gives the named
// [CustomAction] a Session with the properties from the command line, prints its log, the properties and the result.
namespace WindowsInstallerHost
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Microsoft.Deployment.WindowsInstaller;

    internal static class Program
    {
        /// <summary>
        /// WindowsInstallerHost.exe ASSEMBLY ACTION [PROPERTY=value ...]; exit code 0 for Success, 1 otherwise
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: WindowsInstallerHost.exe <assembly.dll> <CustomAction> [PROPERTY=value ...]");
                return 1;
            }

            var properties = new Dictionary<string, string>();
            foreach (string arg in args.Skip(2))
            {
                int separator = arg.IndexOf('=');
                properties[arg.Substring(0, Math.Max(separator, 0))] = arg.Substring(separator + 1);
            }

            MethodInfo action = Assembly.LoadFrom(args[0]).GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(method => method.Name == args[1] && method.IsDefined(typeof(CustomActionAttribute), false));
            if (action == null)
            {
                Console.Error.WriteLine("No custom action {0} in {1}", args[1], args[0]);
                return 1;
            }

            ActionResult result;
            try
            {
                result = (ActionResult)action.Invoke(null, new object[] { new Session(properties) });
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("Custom action {0} threw: {1}", args[1], ex.InnerException);
                result = ActionResult.Failure;
            }

            foreach (var property in properties)
            {
                Console.WriteLine("Property: {0} = {1}", property.Key, property.Value);
            }

            Console.WriteLine("Action ended: {0}. Return value: {1}", args[1], result);
            return result == ActionResult.Success ? 0 : 1;
        }
    }
}
