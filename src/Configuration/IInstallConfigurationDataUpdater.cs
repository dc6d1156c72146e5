using QuareFen.Data;
using System;

namespace QuareFen.AppCenter.Configuration
{
    /// <summary>
    /// Changes the install configuration data and stores the change.
    /// </summary>
    internal interface IInstallConfigurationDataUpdater
    {
        void Update(Action<InstallConfigurationData> updateAction);
    }
}
