// Stand-in for ParadoxNotion.Design's editor attributes (names, categories, colours, field hints) and the NodeCanvas root namespace.
using System;

namespace NodeCanvas { }

namespace ParadoxNotion.Design
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        /// <summary>
        /// These constructors discard their arguments; ParadoxNotion's attributes keep them in
        /// public fields for the editor to read.
        /// </summary>
        public NameAttribute(string name, int priority = 0) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ColorAttribute : Attribute
    {
        public ColorAttribute(string hexColor) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IconAttribute : Attribute
    {
        public IconAttribute(string iconName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SliderFieldAttribute : Attribute
    {
        public SliderFieldAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class BlackboardOnlyAttribute : Attribute { }
}
