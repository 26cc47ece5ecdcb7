using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text;

namespace Terminal.Tests.Shell
{
    /// <summary>
    /// Runs a test's body where WPF and Windows Forms types load, for reflection only: from the Windows Desktop
    /// reference assemblies (WindowsBase among them, which the .NET runtime holds in an older version), whose mark
    /// as reference assemblies is renamed so the runtime takes them; no code of theirs can run. The rest loads from
    /// the test's folder.
    /// </summary>
    public class DesktopContext : AssemblyLoadContext
    {
        private static readonly string desktop = typeof(DesktopContext).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "DesktopReferences").Value;
        private static readonly byte[] mark = Encoding.ASCII.GetBytes("ReferenceAssemblyAttribute\0");

        public static object Run(Type type, string method)
        {
            var body = new DesktopContext().LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName).GetMethod(method);
            try
            {
                return body.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        protected override Assembly Load(AssemblyName name)
        {
            var reference = Path.Combine(desktop, name.Name + ".dll");
            if (File.Exists(reference))
            {
                var image = File.ReadAllBytes(reference);
                var at = image.AsSpan().IndexOf(mark);
                if (at >= 0)
                    image[at] = (byte)'r';
                return LoadFromStream(new MemoryStream(image));
            }
            var own = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(own) ? LoadFromAssemblyPath(own) : null;
        }
    }
}
