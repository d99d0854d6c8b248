using System;

namespace Besst.Core
{
    /// <summary>
    /// AllowMultiple defaults to false, so an assembly can carry at most one of these attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
    public class AssemblyPlatformAttribute : Attribute
    {
        public AssemblyPlatformAttribute()
        {
            BuildForArm = false;
        }

        public AssemblyPlatformAttribute(bool buildForArm)
        {
            BuildForArm = buildForArm;
        }

        public bool BuildForArm { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
    public class AssemblyVersionDateAttribute : Attribute
    {
        public AssemblyVersionDateAttribute()
        {
            // Attribute constructors run when the attribute is read through reflection, so the
            // date comes from the version constants rather than the clock.
            Date = BesstInfo.VersionDate;
        }

        public AssemblyVersionDateAttribute(string date)
        {
            Date = date;
        }

        public string Date { get; }
    }
}
