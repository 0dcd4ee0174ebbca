using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load;
using Xunit;

namespace MetaPiping.Tests
{
    // The transient editor's logic (034): the grid rows it converts to and from a transient in the
    // model's units, and the time-step rule its OK button checks.
    public class LoadsTests
    {
        public LoadsTests()
        {
            LicenseManager.Validate(typeof(MainWindow));
        }

        private static Transient Steps(params double[] times)
        {
            Transient transient = new Transient();
            transient.TR = new double[times.Length, 6];
            for (int i = 0; i < times.Length; i++)
                transient.TR[i, 0] = times[i];
            return transient;
        }

        [Fact]
        public void GridRowsGiveBackTheTransientInItsOwnUnits()
        {
            Units units = new Units(UNITSYSTEM.USA);
            Transient transient = Steps(0, 10, 20);
            transient.TR[1, 2] = 150;
            transient.TR[2, 3] = 800;
            List<TransientDataItem> rows = new List<TransientDataItem>();

            TransientUtils.ConvertTransientToList(transient, units, rows);
            Transient back = new Transient();
            TransientUtils.ConvertListToTransient(rows, units, back);

            Assert.Equal(3, rows.Count);
            Assert.NotEqual(150, rows[1].Values[2]);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 4; j++)
                    Assert.Equal(transient.TR[i, j], back.TR[i, j], 6);
            // A zero temperature means no value and stays zero in any unit.
            Assert.Equal(0, back.TR[0, 2]);
        }

        [Fact]
        public void SteamWaterRowsCarryPressureFlowAndWholePhase()
        {
            Units units = new Units(UNITSYSTEM.Metric);
            Transient transient = Steps(0, 10);
            transient.Type = TransientType.PT;
            transient.TR[1, 3] = 2e5;
            transient.TR[1, 4] = 3;
            transient.TR[1, 5] = 1.7;
            List<TransientDataItem> rows = new List<TransientDataItem>();

            TransientUtils.ConvertTransientToList(transient, units, rows);

            Assert.Equal(2, rows[1].Values[3], 9);
            Assert.Equal(3, rows[1].Values[4]);
            Assert.Equal(1, rows[1].Values[5]);
        }

        [Fact]
        public void TimeStepsMustStartAtZeroAndNeverGoBack()
        {
            Assert.True(TransientUtils.TransientHasAscendantTimeStep(Steps(0, 5, 5, 9)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(Steps(0, 9, 5)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(Steps(1, 2)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(new Transient()));
        }

        [Fact]
        public void ThfEventTextFileGivesTheFunctionsTimeStepsAndNodeLoads()
        {
            Model model = new Model();
            model.Nodes.Add(new Node("10"));
            string file = Path.Combine(Path.GetTempPath(), "thf-" + Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[]
            {
                "EV1",
                "Water hammer",
                "2 3 1",
                "F1 F2",
                "10 100 0 0 1 0 0 5 2",
                "0 0 0",
                "0.1 1 -1",
                "0.2 0.5\t0.25"
            });
            THFEvent thf = new THFEvent();
            try
            {
                Assert.True(thf.LoadFromFile(file, model));
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal(new[] { "F1", "F2" }, thf.FunctionIDs);
            Assert.Equal(3, thf.NbTimeSteps);
            Assert.Equal(0.25, thf.TimeHistories[2, 2]);
            DynamicNodeLoad load = thf.NodeLoads[model.Nodes[0]];
            Assert.Equal(100, load.Force.X);
            Assert.Equal(1, load.ForceFunction);
            Assert.Equal(2, load.MomentFunction);
        }
    }
}
