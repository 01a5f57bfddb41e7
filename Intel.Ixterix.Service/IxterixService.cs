namespace Intel.Ixterix.Service
{
    using System;
    using System.ServiceProcess;
    using Intel.Ixterix.Common;
    using Intel.Ixterix.Logging;
    using Intel.Ixterix.Service.ServiceCore;
    using Intel.Ixterix.Service.ServiceCore.Interfaces;
    using Unity;

    public class IxterixService : ServiceBase
    {
        private IServiceCore service;

        private System.ComponentModel.IContainer components;

        public IxterixService()
        {
            this.InitializeComponent();
            // Main registers the AppInitializerBase instance before constructing this class, and
            // Initialize runs before the core is resolved.
            AppInitializerBase initializer = ServiceLocator.Current.Resolve<AppInitializerBase>();
            initializer.Initialize();

            this.service = ServiceLocator.Current.Resolve<IServiceCore>();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                service.Start();
            }
            catch (Exception ex)
            {
                LoggingManager.Logger.LogError(ex);
                // The plugins already started are stopped; clearing the field then makes OnStop
                // skip the core that failed to start, and the rethrow reports the failure.
                service.Abort();
                this.service = null;
                throw;
            }
        }

        protected override void OnStop()
        {
            if (null != service)
            {
                // The finally disposes and clears the core even when Stop throws, so a repeated
                // OnStop does nothing.
                try
                {
                    service.Stop();
                }
                finally
                {
                    ((IDisposable)service).Dispose();
                    service = null;
                }
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true to release managed resources as well.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != components))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
           this.components = new System.ComponentModel.Container();
           this.ServiceName = "Service1";
        }
        #endregion
    }
}
