// Stand-in for PowerPoint's shape actions, animation and text (Microsoft.Office.Interop.PowerPoint
// ActionSettings, ActionSetting, Hyperlink, SoundEffect, AnimationSettings, TimeLine, Sequences,
// Sequence, Effect, TextFrame, TextRange), implementing 002's interfaces where 002 holds one. Plain
// state the host sets: an action and its sound, a shape's animation, the interactive sequences, the
// text and its bounds.
using System.Collections;
using Microsoft.Office.Core;
using OfficeStubs;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Collection : IEnumerable { }

    public class ActionSettingsClass : ActionSettings
    {
        private readonly ActionSettingClass[] items = { new ActionSettingClass(), new ActionSettingClass() };

        public int Count { get { return items.Length; } }

        /// <summary>Indexed by ppMouseClick (1) or ppMouseOver (2).</summary>
        public ActionSettingClass this[PpMouseActivation Index] { get { return items[(int)Index - 1]; } }

        ActionSetting ActionSettings.this[PpMouseActivation Index] { get { return this[Index]; } }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ActionSettingClass : ActionSetting
    {
        public readonly SoundEffectClass SoundEffect = new SoundEffectClass();
        public PpActionType Action { get; set; }
        public Hyperlink Hyperlink { get; } = new Hyperlink();

        SoundEffect ActionSetting.SoundEffect { get { return SoundEffect; } }
    }

    /// <summary>Every action has one, as in PowerPoint, address or not.</summary>
    public class Hyperlink { }

    public class SoundEffectClass : SoundEffect
    {
        public PpSoundEffectType Type { get; set; }

        public void Play() { }
    }

    public class AnimationSettingsClass : AnimationSettings
    {
        public PpAdvanceMode AdvanceMode { get; set; } = PpAdvanceMode.ppAdvanceOnClick;
        public float AdvanceTime { get; set; }
        public MsoTriState Animate { get; set; }
    }

    public class TimeLineClass : TimeLine
    {
        public Sequences InteractiveSequences { get; } = new Sequences();
    }

    public class Sequences : StandInCollection<Sequence> { }

    public class Sequence : StandInCollection<Effect> { }

    public class Effect
    {
        public Shape Shape;
    }

    public class TextFrameClass : TextFrame
    {
        public readonly TextRangeClass TextRange = new TextRangeClass();

        TextRange TextFrame.TextRange { get { return TextRange; } }

        public MsoTriState HasText { get { return TextRange.Text.Length > 0 ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }
    }

    public class TextRangeClass : TextRange
    {
        public readonly ActionSettingsClass ActionSettings = new ActionSettingsClass();
        public string Text { get; set; } = "";
        public float BoundLeft { get; set; }
        public float BoundTop { get; set; }
        public float BoundWidth { get; set; }
        public float BoundHeight { get; set; }

        ActionSettings TextRange.ActionSettings { get { return ActionSettings; } }

        /// <summary>The whole text as one run.</summary>
        public IEnumerator GetEnumerator() { return new[] { this }.GetEnumerator(); }
    }
}
