using System.Collections.Generic;
using PelviLio;
using Xunit;

namespace VelleVio.Tests
{
    public class PelviLioTests
    {
        private class FakeApp : ISingleInstanceApp
        {
            public bool SignalExternalCommandLineArgs(IList<string> args) { return true; }
        }

        [Fact]
        public void SecondInstanceFindsTheFirst()
        {
            try
            {
                Assert.True(SingleInstance<FakeApp>.InitializeAsFirstInstance("PelviLioTest"));
                // The second start finds the mutex taken and hands its arguments to the first.
                Assert.False(SingleInstance<FakeApp>.InitializeAsFirstInstance("PelviLioTest"));
            }
            finally
            {
                SingleInstance<FakeApp>.Cleanup();
            }
        }
    }
}
