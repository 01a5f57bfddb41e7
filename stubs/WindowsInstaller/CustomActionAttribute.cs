// Stand-in for Windows Installer's Microsoft.Deployment.WindowsInstaller.CustomActionAttribute, for SelveTra's custom actions.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;

    /// <summary>
    /// Marks a method the installer host may call as a custom action
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }
}
