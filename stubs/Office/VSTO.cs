// Stand-in for the VSTO runtime (Visual Studio Tools for Office: Microsoft.Office.Tools.Common and
// Microsoft.VisualStudio.Tools.Applications.Runtime): the base class of an Office add-in, its
// factory, task-pane and ribbon collections, and the attribute and interfaces the generated add-in
// code names. A host starts an add-in as the VSTO loader does: it creates it with a Factory and its
// own IServiceProvider (which hands out the host's Application), then calls IEntryPoint's
// Initialize, InitializeDataBindings and FinishInitialization (this raises Startup), and OnShutdown.
using System;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase : IEntryPoint
    {
        private readonly IServiceProvider serviceProvider;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>The host's document cache, if the host offers one (add-ins mostly get none).</summary>
        protected ICachedDataProvider DataHost
        {
            get { return serviceProvider.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider; }
        }

        /// <summary>The host's object of that type (its Application), from the host's services.</summary>
        protected T GetHostItem<T>(Type primaryType, string primaryCookie)
        {
            return (T)serviceProvider.GetService(primaryType);
        }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit() { }
        public void EndInit() { }

        void IEntryPoint.Initialize() { Initialize(); }
        void IEntryPoint.InitializeDataBindings() { InitializeDataBindings(); }
        void IEntryPoint.FinishInitialization() { FinishInitialization(); }
        void IEntryPoint.OnShutdown() { OnShutdown(); }
    }

    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory() { return ribbonFactory; }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
        {
            return new CustomTaskPaneCollection();
        }
    }

    /// <summary>The add-in's task panes; the add-ins here show none.</summary>
    public class CustomTaskPaneCollection : IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory { }

    /// <summary>Base of the generated ThisRibbonCollection.</summary>
    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    /// <summary>How the loader drives an add-in.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }
}
