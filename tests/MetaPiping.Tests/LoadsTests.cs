using System.Collections.Generic;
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
        public void TimeStepsMustStartAtZeroAndNeverGoBack()
        {
            Assert.True(TransientUtils.TransientHasAscendantTimeStep(Steps(0, 5, 5, 9)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(Steps(0, 9, 5)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(Steps(1, 2)));
            Assert.False(TransientUtils.TransientHasAscendantTimeStep(new Transient()));
        }
    }
}
