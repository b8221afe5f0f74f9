// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): they do nothing here.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType { Info }

    /// <summary>
    /// In this stub every constructor drops its arguments, whereas the real attributes store them
    /// for Odin's inspector, which draws only in the editor.
    /// </summary>
    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group) { } }
    public class InfoBoxAttribute : Attribute { public InfoBoxAttribute(string message, InfoMessageType type) { } }
    public class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, object value = null) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute { public HideIfAttribute(string condition, object value = null) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InlineButtonAttribute : Attribute { public InlineButtonAttribute(string action, string label) { } }
    public class MinMaxSliderAttribute : Attribute { public MinMaxSliderAttribute(float min, float max, bool showFields) { } }
    public class PropertyRangeAttribute : Attribute { public PropertyRangeAttribute(double min, double max) { } }
    public class OnValueChangedAttribute : Attribute { public OnValueChangedAttribute(string action) { } }
    public class ButtonAttribute : Attribute { }
    public class OnInspectorGUIAttribute : Attribute { public OnInspectorGUIAttribute(string before, string after) { } }
}
