// Stand-in for WebActivatorEx, which NuGet does not serve here: runs the start methods that this assembly names
// before the application starts, and its shutdown methods when the application's domain unloads.
using System;
using System.Web;

[assembly: PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class PreApplicationStartMethodAttribute : Attribute
    {
        public readonly Type Type;
        public readonly string MethodName;

        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }
    }

    public class ApplicationShutdownMethodAttribute : PreApplicationStartMethodAttribute
    {
        public ApplicationShutdownMethodAttribute(Type type, string methodName)
            : base(type, methodName)
        {
        }
    }

    public static class ActivationManager
    {
        public static void Run()
        {
            Invoke(false);
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Invoke(true);
        }

        private static void Invoke(bool shutdown)
        {
            // Only this assembly's attributes are read, unlike WebActivatorEx, which scans the
            // application's assemblies.
            foreach (PreApplicationStartMethodAttribute a in typeof(ActivationManager).Assembly.GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false))
                if (a is ApplicationShutdownMethodAttribute == shutdown)
                    a.Type.GetMethod(a.MethodName).Invoke(null, null);
        }
    }
}
