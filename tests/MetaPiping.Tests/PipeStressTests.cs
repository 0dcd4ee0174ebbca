using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Xunit;

namespace MetaPiping.Tests
{
    // The PipeStress solver plug-in as the host registry creates it: the one solver for PipeStress
    // studies, and the piping codes and editions it accepts.
    public class PipeStressTests : TestHost
    {
        public PipeStressTests() : base("pipestress")
        {
        }

        [Fact]
        public void HostHandsOneSolverForPipeStressStudiesWithItsCodeEditions()
        {
            MainViewModel host = NewHost();
            host.Initialize();

            // Its workflow nodes make it a project ribbon plug-in as well.
            IObdanixSolver solver = Assert.Single(host.EnumPluginSupportingInterface<IObdanixProjectRibbonPlugable>().OfType<IObdanixSolver>(),
                s => s.IsCompatible(ObdanixModule.PipeStress));
            var codes = (IObdanixPipingCodeObserver)solver;

            // Code '1' runs from edition -9 to 27, and edition 0 is never one.
            Assert.True(codes.SupportPipingCode('1', -9));
            Assert.True(codes.SupportPipingCode('1', 27));
            Assert.False(codes.SupportPipingCode('1', 0));
            Assert.False(codes.SupportPipingCode('1', 28));
            Assert.False(codes.SupportPipingCode('Z', 1));
            Assert.Equal(36, codes.GetSupportedPipingCodeEditions('1').Count);
            Assert.DoesNotContain(0, codes.GetSupportedPipingCodeEditions('0'));
            Assert.Null(codes.GetSupportedPipingCodeEditions('Z'));
        }
    }
}
