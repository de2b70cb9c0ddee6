// Stand-in for the entity-component framework's inspector attributes (Pixeye.Actors): they only
// mark fields for the editor's inspector and change nothing at run time.
using System;

namespace Pixeye.Actors
{
    /// <summary>Shows the field inside a named, folding group of the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FoldoutGroupAttribute : Attribute
    {
        public FoldoutGroupAttribute(string group) { }
    }

    /// <summary>Shows the field in the inspector without letting it be edited.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }

    /// <summary>Marks an int constant as a tag that the inspector lists under a category.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TagFieldAttribute : Attribute
    {
        public string categoryName;
    }

    /// <summary>Lets the inspector offer only the tags declared in the given class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TagFilterAttribute : Attribute
    {
        public TagFilterAttribute(Type type) { }
    }
}
