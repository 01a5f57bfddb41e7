/*
 * Checks that ApplicationManager.Shutdown raises ApplicationShutdownRequested with the given exit
 * code to each handler still attached, in the order the handlers were added.
 */
namespace Intel.Ixterix.Tests.Resources
{
    using System;
    using System.Collections.Generic;

    using Intel.Ixterix.Common.Resources.Managers;

    using Xunit;

    public class ApplicationManagerTests
    {
        [Fact]
        public void ShutdownPassesTheExitCodeToEachSubscriberStillSubscribed()
        {
            var manager = new ApplicationManager();
            var codes = new List<int>();
            EventHandler<ApplicationShutdownEventArgs> removed = (sender, e) => codes.Add(-1);
            manager.ApplicationShutdownRequested += (sender, e) => codes.Add(e.ExitCode);
            manager.ApplicationShutdownRequested += removed;
            manager.ApplicationShutdownRequested += (sender, e) => codes.Add(e.ExitCode + 1);
            // Removing the middle handler drops it, so -1 never appears.
            manager.ApplicationShutdownRequested -= removed;

            manager.Shutdown(this, new ApplicationShutdownEventArgs(3));

            // The first handler adds 3 and the last adds 3 + 1.
            Assert.Equal(new[] { 3, 4 }, codes);
        }
    }
}
