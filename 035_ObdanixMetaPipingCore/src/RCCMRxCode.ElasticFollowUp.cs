/*
 * Computes an elastic follow-up factor for a static case from element end forces, with helpers for
 * a power-law plastic strain and a secondary moment factor. The main method walks the element
 * range and caches material data per support element and its temperature. It turns each end's
 * moments into a combined stress and accumulates length-weighted sums, from which the factor is
 * taken.
 */
using System;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class RCCMRxCode : PipingCode
    {
        /// <summary>
        /// Elastic follow-up factor of the checked elements under the case's secondary forces
        /// </summary>
        /// <param name="staticCase">Applied case</param>
        /// <param name="forces">Element end forces of the case</param>
        /// <returns>The follow-up factor, zero when no end contributes</returns>
        double ElasticFollowUpFactor(StaticCase staticCase, double[] forces)
        {
            var currentTemperature = 0d;
            var materialProperty = 0d;
            var coefficientA = 0d;
            var coefficientB = 0d;
            // Starting at MaxValue lets the first contributing end set it; if no end contributes,
            // the method returns zero before this value is used.
            var minRatio = double.MaxValue;
            var weightedSum = 0d;
            var weightedRatioSum = 0d;
            var supportElement = null as Element;
            var material = null as RCCMRxMaterial;

            for (var m = firstElem; m <= lastElem; m++)
            {
                var element = model.Elements[m];
                if (!IsElementChecked(element)) continue;
                if (element.Material.Type != MaterialType.RCCMRx) continue;

                var foundSupport = model.FindSupElement(element);
                // Material data is reloaded only when the support element changes, and looked up
                // again only if the material or temperature differs, so consecutive elements
                // sharing a support reuse the cached values.
                if (!ReferenceEquals(foundSupport, supportElement))
                {
                    supportElement = foundSupport;

                    // Search for the temperature of the operating condition
                    var condition = staticCase?.GetOperatingCondition(supportElement);
                    // The temperature comes from the case's operating condition, then the
                    // support's room temperature, then the model default.
                    var temperature = condition?.Temperature ?? supportElement.RoomTemperature ?? model.DefaultRoomTemperature;
                    if (!ReferenceEquals(material, supportElement.Material) || currentTemperature != temperature)
                    {
                        material = (RCCMRxMaterial) supportElement.Material;
                        currentTemperature = temperature;
                        materialProperty = material.GetProperty(AnnotationInterpreter.HiddenString(1284), currentTemperature, 0d);
                        material.GetMonotonicCoefficients(currentTemperature, out coefficientA, out coefficientB);
                    }
                }

                double length;
                double sif;

                //Bends
                if (element is Bend bend)
                {
                    // Bends use angle times radius as their length and their stored SIF entry;
                    // other elements use their DL length and a SIF of 1.
                    length = bend.Angle * bend.Radius;
                    sif = SIFs[m, 2, 3];
                }
                else
                {
                    length = element.DL.Length;
                    sif = 1d;
                }

                // Each end is weighted by half the element length.
                var halfLength = length / 2d;

                //Each element has 2 ends
                for (var end = 0; end < 2; end++)
                {
                    // Forces hold 12 values per element and 6 per end; for example, m = 2 and end
                    // = 1 give z = 30, with moments at 33 and 34 combined as bending and torsion
                    // at 35.
                    var z = m * 12 + 6 * end;
                    var bendingMoment = System.Math.Sqrt(System.Math.Pow(forces[z + 3], 2) + System.Math.Pow(forces[z + 4], 2));
                    var torsionMoment = forces[z + 5];

                    // With MinimumAlways, both ends use the smaller of the two end values;
                    // otherwise each end uses its own.
                    var modulus = model.ReducerModulus == ReducerModulus.MinimumAlways
                        ? System.Math.Min(Z[m, 0], Z[m, 1])
                        : Z[m, end];

                    var factor = model.ReducerModulus == ReducerModulus.MinimumAlways
                        ? System.Math.Min(A[m, 0], A[m, 1])
                        : A[m, end];

                    var squaredStress = System.Math.Pow(0.79 * sif * bendingMoment / modulus, 2) +
                                        System.Math.Pow(0.87 * torsionMoment / modulus, 2);
                    var stress = System.Math.Sqrt(squaredStress);
                    // Zero-stress ends are skipped; otherwise PlasticStrain returns zero and the
                    // ratio would divide by it.
                    if (stress == 0) continue;

                    var ratio = stress / materialProperty / PlasticStrain(stress, coefficientA, coefficientB);
                    if (ratio < minRatio) minRatio = ratio;
                    weightedSum += squaredStress * factor * halfLength;
                    weightedRatioSum += squaredStress * factor * halfLength / ratio;
                }
            }

            if (weightedRatioSum == 0) return 0;

            // This is a weighted harmonic mean of the ratios divided by the smallest ratio, minus
            // one. For example, equal weights with ratios 1 and 3 give 1.5 / 1 - 1 = 0.5; Max
            // keeps the result from going below zero.
            return System.Math.Max(weightedSum / weightedRatioSum / minRatio - 1, 0);
        }
        
        double PlasticStrain(double value, double divisor, double exponent)
        {
            // For example, value 200, divisor 100 and exponent 0.5 give 0.01 * 2^2 = 0.04.
            return 0.01 * System.Math.Pow(value/divisor,1/exponent);
        }
        
        double SecondaryMomentFactor(double stressLimit, double pressureStress, double modulus, double coefficient, double exponent, double followUp)
        {
            var limitStrain = PlasticStrain(stressLimit, coefficient, exponent);
            var pressureStrain = PlasticStrain(pressureStress, coefficient, exponent);
            // The stress span above the pressure stress is scaled by 1 + followUp, so a larger
            // follow-up pushes the returned fraction toward 1.
            var elasticRange = (stressLimit - pressureStress) * (1 + followUp);
            return elasticRange/(modulus*(limitStrain-pressureStrain)+elasticRange);
        }
    }
}
