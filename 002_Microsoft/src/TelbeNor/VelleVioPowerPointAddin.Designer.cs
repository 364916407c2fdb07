namespace TelbeNor {
    
    
    public sealed partial class VelleVioPowerPointAddin {
        
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        
        internal Microsoft.Office.Interop.PowerPoint.Application Application;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public VelleVioPowerPointAddin(global::Microsoft.Office.Tools.Factory factory, global::System.IServiceProvider serviceProvider) : 
                base(factory, serviceProvider, "AddIn", "VelleVioPowerPointAddin") {
            Globals.Factory = factory;
        }
    }
    
    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase {
        
        internal ThisRibbonCollection(global::Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : 
                base(factory) {
        }
    }
    
    internal sealed partial class Globals {
        
        private static VelleVioPowerPointAddin _VelleVioPowerPointAddin;
        
        private static global::Microsoft.Office.Tools.Factory _factory;
        
        private static ThisRibbonCollection _ThisRibbonCollection;
    }
}
