// Stand-in for SharpShell, which isn't available here: the attribute that names the files a
// handler is registered for.
using System;

namespace SharpShell.Attributes {
    public enum AssociationType {
        ClassOfExtension
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class COMServerAssociationAttribute : Attribute {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations) {
        }
    }
}
