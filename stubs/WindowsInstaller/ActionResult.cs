// Stand-in for Windows Installer's Microsoft.Deployment.WindowsInstaller.ActionResult, for SelveTra's custom actions.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        Failure
    }
}
