/*
 * Static holder for the add-in instance, the Office Tools factory and the ribbon collection. The
 * add-in instance and the factory can each be set only once. The ribbon collection is built lazily
 * from the factory on first read. Because Ribbons calls _factory.GetRibbonFactory(), Factory must
 * be assigned before Ribbons is first read.
 */
namespace TelbeNor {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class Globals {
        
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private Globals() {
        }
        
        internal static VelleVioPowerPointAddin VelleVioPowerPointAddin {
            get {
                return _VelleVioPowerPointAddin;
            }
            set {
                // A second assignment throws NotSupportedException, even with the same value;
                // assigning null leaves the slot open.
                if ((_VelleVioPowerPointAddin == null)) {
                    _VelleVioPowerPointAddin = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Factory Factory {
            get {
                return _factory;
            }
            set {
                if ((_factory == null)) {
                    _factory = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        internal static ThisRibbonCollection Ribbons {
            get {
                // Created once and cached; later reads return the same collection.
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
    }
}
