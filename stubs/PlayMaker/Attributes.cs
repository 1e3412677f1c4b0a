// Stand-in for PlayMaker's action attributes (PlayMaker is not available here): they keep what they are given.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Only three of PlayMaker's action categories exist in this stub; PlayMaker's ActionCategory
    /// has many more, such as Animation or Audio.
    /// </summary>
    public enum ActionCategory { GameObject, GUI, RenderSettings }

    /// <summary>
    /// PlayMaker's UIHint also has further hints, such as Tag or Layer, that this stub leaves out.
    /// </summary>
    public enum UIHint { Variable, FsmInt, FsmFloat, FsmBool, FsmEvent }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
        public string Category { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { Text = text; }
        public string Text { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { Hint = hint; }
        public UIHint Hint { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionSectionAttribute : Attribute
    {
        public ActionSectionAttribute(string section) { Section = section; }
        public string Section { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public float MinValue { get; private set; }
        public float MaxValue { get; private set; }
    }
}
