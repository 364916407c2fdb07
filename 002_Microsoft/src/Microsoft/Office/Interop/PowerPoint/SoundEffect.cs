#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    ///The SoundEffect object represents a sound that is played automatically when an animation is started or a transition occurs
    ///</summary>
    [ComImport]
    [TypeIdentifierAttribute()]
    [GuidAttribute("91493472-5A91-11CF-8700-00AA0060263B")]
    public interface SoundEffect {
    
        /// <summary>
        ///Returns or sets a PpSoundEffectType constant that represents whether an animation has a sound effect, a sound effect from the Sound Effects gallery, or no sound effect at all.
        ///</summary>
        PpSoundEffectType Type {
            // Getter and setter share DispId 2004, so a type written here is the one later reads
            // report.
            [DispId(2004)]
            get;
            // The setter's InAttribute marshals the value one way, into the COM object only.
            [DispId(2004)]
            [param: InAttribute()]
            set;
        }

        /// <summary>
        ///See NewPowerPoint::SoundEffect.Play.
        ///</summary>
        [DispId(2006)]
        void Play();
    }
}
