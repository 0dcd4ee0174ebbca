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

        // A stress file (1200-byte records) whose case table lists case 5, unknown to the model,
        // before case 1; one result record per case follows, its stress ratio 0.25 and 0.5.
        [Fact]
        public void StressFileReadsEachCaseFromItsOwnResultBlockPastAnUnknownCase()
        {
            Model model = new Model { CalculationCode = PipingCode.GetPipingCode('4', 2016, false, TeeModeling.Pipe) };
            model.StaticCases.Add(new StaticCase(-1, 1, "Weight", '2'));
            byte[] file = new byte[203 * 1200];
            BitConverter.GetBytes(1).CopyTo(file, 368);
            BitConverter.GetBytes(5).CopyTo(file, 1200);
            BitConverter.GetBytes(1).CopyTo(file, 1200 + 160);
            BitConverter.GetBytes(0.25).CopyTo(file, 201 * 1200 + 408);
            BitConverter.GetBytes(0.5).CopyTo(file, 202 * 1200 + 408);
            string path = Path.Combine(folder, "study.spp");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, file);

            double[] stresses = new double[2];
            using (var reader = new Obdanix.PipeStress.Core.SPPReader(model, path))
                reader.GetStresses(1, 0, ref stresses);
            Assert.Equal(0.5, stresses[0]);
        }
    }
}
