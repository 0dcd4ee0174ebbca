/*
 * Finds, for a set of time-history signals, the frequency above which a damped oscillator's
 * response tracks its input. The constructor fixes a frequency grid and takes the event's samples.
 * CalculateCriteriaCurves must run before CalculateCutoff, because it fills the three criterion
 * arrays that CalculateCutoff scans. For each grid frequency and each signal column,
 * ComputeSignalResponse integrates the oscillator over the sampled input and returns a peak ratio,
 * a correlation and a normalized difference area, and CalculateCriteriaCurves keeps the largest of
 * each over all columns.
 */
using System;
using System.Windows;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class CutoffFrequency
    {
        private double[,] m_TimeHistories;
        private int m_NbFunctions;
        private int m_NbTimeSteps;

        public double[] Freqs;
        /// <summary>
        /// Parallel to Freqs: entry i holds the criterion's maximum over all signal columns at
        /// Freqs[i], written by CalculateCriteriaCurves and read by CalculateCutoff.
        /// </summary>
        public double[] DynAmpls;
        public double[] Correls;
        public double[] NormAreas;

        // The 200 frequencies the criteria are computed at, log-spaced from 0.1 Hz to 100 Hz (the
        // chart's axis is logarithmic); the event's time histories hold time in column 0.
        public CutoffFrequency(THFEvent aEvent)
        {
            m_TimeHistories = aEvent.TimeHistories;
            m_NbFunctions = aEvent.NbFunctions;
            m_NbTimeSteps = aEvent.NbTimeSteps;
            Freqs = new double[200];
            DynAmpls = new double[200];
            Correls = new double[200];
            NormAreas = new double[200];
            // Example: i = 100 gives 0.1 × 1000^(100/199) ≈ 3.22 Hz, and neighbouring frequencies
            // differ by the constant factor 1000^(1/199) ≈ 1.035.
            for (int i = 0; i < 200; i++)
                Freqs[i] = 0.1 * Math.Pow(1000.0, i / 199.0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CalculateCutoff(double precision, out double dynAmplFreq, out double correlFreq, out double areaFreq)
        {
            // 9999 is returned for a criterion whose top frequency already fails, or for all three
            // when the guard call below returns false.
            dynAmplFreq = 9999;
            correlFreq = 9999;
            areaFreq = 9999;
            if (!AnnotationInterpreter.PrepareIssuer(1628))
                return;
            // Walking down from the top frequency, each result becomes the lowest grid frequency
            // from which every higher one is within precision of its target (1 for ratio and
            // correlation, 0 for area). Example: precision 0.05 with DynAmpls[199] = 1.01, [198] =
            // 1.03, [197] = 1.2 gives Freqs[198]. On never-filled zero arrays with precision below
            // 1, the first two stay 9999 and the area gives 0.1 Hz.
            for (int i = 199; i >= 0; i--)
            {
                if (Math.Abs(DynAmpls[i] - 1) > precision)
                    break;
                dynAmplFreq = Freqs[i];
            }
            for (int i = 199; i >= 0; i--)
            {
                if (Math.Abs(Correls[i] - 1) > precision)
                    break;
                correlFreq = Freqs[i];
            }
            for (int i = 199; i >= 0; i--)
            {
                if (Math.Abs(NormAreas[i]) > precision)
                    break;
                areaFreq = Freqs[i];
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CalculateCriteriaCurves(double damping)
        {
            if (!AnnotationInterpreter.PrepareIssuer(1632))
                return;
            // Clearing lets a repeat call with another damping start fresh; because the maxima
            // start at 0, a criterion that is negative for every column stays 0.
            for (int i = 0; i < 200; i++)
            {
                DynAmpls[i] = 0;
                Correls[i] = 0;
                NormAreas[i] = 0;
            }

            double dynAmpl, correl, normArea;
            for (int i = 0; i < 200; i++)
            {
                // Signal columns run 1 to m_NbFunctions because column 0 holds time.
                for (int j = 1; j <= m_NbFunctions; j++)
                {
                    // Each call is a full pass over all samples, so the work is 200 ×
                    // m_NbFunctions passes.
                    ComputeSignalResponse(m_TimeHistories, j, m_NbTimeSteps, damping, Freqs[i], out dynAmpl, out correl, out normArea);
                    if (dynAmpl > DynAmpls[i])
                        DynAmpls[i] = dynAmpl;
                    if (correl > Correls[i])
                        Correls[i] = correl;
                    if (normArea > NormAreas[i])
                        NormAreas[i] = normArea;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ComputeSignalResponse(double[,] records, //time in column 0, signal values in the other columns
                                int column, //signal column
                                int count,  //number of samples
                                double damping, //damping
                                double freq, //frequency
                                out double dynAmpl,
                                out double correl,
                                out double normArea)
        {
            dynAmpl = 0;
            correl = 0;
            normArea = 0;
            if (!AnnotationInterpreter.PrepareIssuer(1636))
                return;

            // With ζ = damping and ω = 2πf, omegaD = ω√(1−ζ²) is the damped frequency; damping
            // must stay below 1 so omegaD is positive, since every increment divides by it.
            double alpha = 2 * damping * Math.Sqrt(1 - damping * damping);
            double beta = 1 - 2 * damping * damping;
            double omega = 2 * Math.PI * freq;
            double dampOmega = damping * omega;
            double omegaD = Math.Sqrt(omega * omega - dampOmega * dampOmega);

            double peakResponse = 0;
            double prevDisp = 0, prevVel = 0;
            // These equal termA to termD evaluated at time 0 (sine 0, cosine 1), so the first
            // increment is measured from time 0.
            double prevA = beta, prevB = alpha, prevC = dampOmega, prevD = -omegaD;
            double crossSum = 0, inputSquares = 0, responseSquares = 0;
            double inputArea = 0, diffArea = 0;

            double prevTime = records[0, 0];
            double prevValue = records[0, column];
            // The response starts at 0, so the first difference is minus the input.
            double prevDifference = -prevValue;
            double peakInput = Math.Abs(prevValue);
            double prevStep = 0;
            double decay = 1;

            for (int index = 1; index < count; index++)
            {
                double time = records[index, 0];
                double step = time - prevTime;
                // A decreasing time aborts this column with all outputs still 0, so it adds
                // nothing to the maxima.
                if (step < 0)
                {
                    MessageBox.Show(AnnotationInterpreter.HiddenString(6740));
                    return;
                }
                // Equal times would make the slope divide by zero; the time is nudged by 1e-8 and
                // that nudged time becomes prevTime for the next sample.
                if (step == 0)
                {
                    time += 1e-08;
                    step = 1e-08;
                }
                // decay = e^(−ζωΔt) is recomputed only when the step changes and stays 1 without
                // damping; prevStep starts at 0, so the first step always sets it.
                if (damping != 0 && step != prevStep)
                    decay = Math.Exp(-dampOmega * step);
                prevStep = step;

                double value = records[index, column];
                if (Math.Abs(value) > peakInput)
                    peakInput = Math.Abs(value);

                //piecewise linear excitation: exact response of the damped oscillator
                double slope = (value - prevValue) / step;
                double intercept = value - slope * time;
                double dampPhase = dampOmega * time;
                double phase = omegaD * time;
                double sinPhase = Math.Sin(phase);
                double cosPhase = Math.Cos(phase);

                double termA = (phase - alpha) * sinPhase + (dampPhase + beta) * cosPhase;
                double termB = (dampPhase + beta) * sinPhase + (-phase + alpha) * cosPhase;
                double termC = omegaD * sinPhase + dampOmega * cosPhase;
                double termD = dampOmega * sinPhase - omegaD * cosPhase;

                double incA = (termA - decay * prevA) / omegaD;
                double incB = (termB - decay * prevB) / omegaD;
                double incC = (termC - decay * prevC) / omegaD;
                double incD = (termD - decay * prevD) / omegaD;
                prevA = termA;
                prevB = termB;
                prevC = termC;
                prevD = termD;

                // Each step decays the previous sums and adds the exact contribution of the linear
                // segment slope·t + intercept; the next line projects them back to the
                // oscillator's response.
                double disp = decay * prevDisp + slope * incA + intercept * incC;
                double vel = decay * prevVel + slope * incB + intercept * incD;
                double response = sinPhase * disp - cosPhase * vel;
                prevDisp = disp;
                prevVel = vel;

                // Step-weighted sums approximate time integrals, from which the normalized
                // cross-correlation of input and response is formed at the end.
                crossSum += value * response * step;
                inputSquares += value * value * step;
                responseSquares += response * response * step;
                if (Math.Abs(response) > peakResponse)
                    peakResponse = Math.Abs(response);

                //area under the absolute input
                if (prevValue * value >= 0)
                    inputArea += Math.Abs(prevValue + value) * step / 2;
                else
                    inputArea += (Math.Abs(value) * value - Math.Abs(prevValue) * prevValue) / (value - prevValue) * step / 2;

                //area under the absolute difference between response and input
                double difference = response - value;
                // When the two ends differ in sign the segment crosses zero and the formula sums
                // two triangles: ends −1 and 3 over step 1 give (9 + 1)/4/2 = 1.25, matching 0.125
                // + 1.125; the input area above uses the same rule.
                if (prevDifference * difference >= 0)
                    diffArea += Math.Abs(prevDifference + difference) * step / 2;
                else
                    diffArea += (Math.Abs(difference) * difference - Math.Abs(prevDifference) * prevDifference) / (difference - prevDifference) * step / 2;

                prevTime = time;
                prevValue = value;
                prevDifference = difference;
            }

            // An all-zero column leaves the outputs at 0 rather than dividing by zero.
            if (peakInput == 0)
                return;

            dynAmpl = peakResponse / peakInput;
            correl = crossSum / Math.Sqrt(inputSquares) / Math.Sqrt(responseSquares);
            // A normalized area of 0 means the response matches the input throughout, which is the
            // target CalculateCutoff tests against.
            normArea = diffArea / inputArea;
        }
        /// <summary>
        /// Returns a constant and reads no state.
        /// </summary>
        internal static bool DestroyProxy()
        {
            return true;
        }
        internal static bool CompareProxy()
        {
            return false;
        }
    }
}
