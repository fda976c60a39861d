// Stand-in for Grasshopper (the host that loads the plug-in): a plug-in's assembly description
// and the component server that loads plug-in assemblies.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual string Version => GetType().Assembly.GetName().Version.ToString();
        public virtual Bitmap Icon => null;
        public virtual string Description => string.Empty;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;

        /// <summary>The file the plug-in was loaded from.</summary>
        public string Location { get; internal set; }
    }

    public class GH_ComponentServer
    {
        private readonly List<GH_AssemblyInfo> libraries = new List<GH_AssemblyInfo>();
        private readonly List<Type> objectTypes = new List<Type>();

        /// <summary>Every concrete component type of the loaded plug-ins.</summary>
        public IList<Type> ObjectTypes => objectTypes.AsReadOnly();

        public GH_AssemblyInfo FindAssembly(Guid id) => libraries.FirstOrDefault(l => l.Id == id);

        /// <summary>Loads a plug-in from a file, as Grasshopper loads a .gha.</summary>
        public GH_AssemblyInfo LoadAssembly(string path) => LoadAssembly(Assembly.LoadFrom(path));

        /// <summary>Registers the assembly's GH_AssemblyInfo and every concrete GH_Component type
        /// with a public parameterless constructor. Returns the GH_AssemblyInfo (null if none).</summary>
        public GH_AssemblyInfo LoadAssembly(Assembly assembly)
        {
            var existing = libraries.FirstOrDefault(l => l.GetType().Assembly == assembly);
            if (existing != null) return existing;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            var concrete = types.Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            var infoType = concrete.FirstOrDefault(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t));
            var info = infoType == null ? null : (GH_AssemblyInfo)Activator.CreateInstance(infoType);
            if (info != null)
            {
                info.Location = assembly.Location;
                libraries.Add(info);
            }
            objectTypes.AddRange(concrete.Where(t => t.IsVisible && typeof(GH_Component).IsAssignableFrom(t)));
            return info;
        }
    }
}
