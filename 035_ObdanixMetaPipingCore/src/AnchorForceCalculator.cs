/*
 * Holds the fastener layout of an anchor plate and splits applied shear and torque among its
 * fasteners, while tension and stress results come from callers or derived classes. SetAnchorPlate
 * must run before CalculateShear, because it sets the fastener count, attachment point, centroid
 * and second moments that the shear step reads. Calculate and EvaluateStresses are overridable
 * hooks whose base versions only return a fixed flag. SetShearResults and SetTensionResults store
 * results computed elsewhere so that the read-only properties expose them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public class AnchorForceCalculator
    {
        protected Model model;
        protected AnchorPlate anchorPlate;
        protected int nbFasteners;
        protected Point fastenerCG;
        protected Point attachCG;
        protected Point[] positions;
        protected double Ix;
        protected double Iy;
        protected double Ip;
        /// <summary>
        /// Torque below which a zero polar moment is treated as no torsion instead of an unbounded
        /// fastener force.
        /// </summary>
        protected const double TOLM = 1;
        protected double Pm;
        protected double compression;
        protected double tension;
        protected double[] tensions;
        protected double[] shearxs;
        protected double[] shearys;
        protected double[] torsionxs;
        protected double[] torsionys;
        protected double[] stresses;
        protected Point compresCG;
        protected Point tensionCG;

        public double MaxPressure { get => Pm; }
        public double Compression { get => compression; }
        public double Tension { get => tension; }
        public double[] Tensions { get => tensions; }
        public double[] Shearxs { get => shearxs; }
        public double[] Shearys { get => shearys; }
        public double[] Torsionxs { get => torsionxs; }
        public double[] Torsionys { get => torsionys; }
        public double[] Stresses { get => stresses; }
        public Point CompresCG { get => compresCG; }
        public Point TensionCG { get => tensionCG; }
        public virtual bool CanEvaluateStresses => false;
        public virtual int NbStresses => 0;
        public virtual String[] StressIDs => null;
        public virtual UNIT[] StressUnits => null;

        public virtual void SetModel(Model model)
        {
            this.model = model;
        }

        public virtual void SetAnchorPlate(AnchorPlate anchorPlate)
        {
            this.anchorPlate = anchorPlate;
            nbFasteners = anchorPlate.NbFasteners;
            attachCG = anchorPlate.AttachCG;
            UpdateFastenerPositions(anchorPlate.Positions);
        }

        /// <summary>
        /// Copies only the first nbFasteners points, so the list must hold at least that many, and
        /// a count of zero gives a NaN centroid. Ix sums squared Y offsets from the centroid and Iy
        /// sums squared X offsets. For example, points (0,0) and (2,0) give centroid (1,0), Ix 0,
        /// Iy 2 and Ip 2.
        /// </summary>
        public void UpdateFastenerPositions(List<Point> positionList)
        {
            this.positions = new Point[nbFasteners];
            for (int i = 0; i < nbFasteners; ++i)
            {
                this.positions[i] = positionList[i];
            }
            double sumX = this.positions.Sum(p => p.X);
            double sumY = this.positions.Sum(p => p.Y);
            fastenerCG.X = sumX / nbFasteners;
            fastenerCG.Y = sumY / nbFasteners;
            Ix = this.positions.Sum(p => Math.Pow(p.Y - fastenerCG.Y, 2));
            Iy = this.positions.Sum(p => Math.Pow(p.X - fastenerCG.X, 2));
            Ip = Ix + Iy;
        }

        public void CalculateShear(double Vx, double Vy, double T)
        {
            shearxs = new double[nbFasteners];
            shearys = new double[nbFasteners];
            torsionxs = new double[nbFasteners];
            torsionys = new double[nbFasteners];
            // Moves the torque to the fastener centroid by adding the moment of the shear applied
            // at the offset attachment point. For example, T 0, Vx 0, Vy 10 and an attachment X
            // offset of 1 give F = 10.
            double F = T - (Vx * (attachCG.Y - fastenerCG.Y)) + (Vy * (attachCG.X - fastenerCG.X));
            for (int i = 0; i < nbFasteners; ++i)
            {
                Point p = positions[i];
                // Each fastener takes F times its offset divided by Ip, perpendicular to its
                // radius from the centroid. If Ip is zero because all fasteners sit at one point,
                // an F below TOLM gives zero and a larger F gives Double.MaxValue. With F 10 and
                // Ip 2, the fastener at (2,0) gets torsionys 5 and torsionxs 0.
                torsionxs[i] = Ip != 0 ? -F * (p.Y - fastenerCG.Y) / Ip : Math.Abs(F) < TOLM ? 0: Double.MaxValue;
                torsionys[i] = Ip != 0 ? F * (p.X - fastenerCG.X) / Ip : Math.Abs(F) < TOLM ? 0 : Double.MaxValue;
                // Direct shear is shared equally, and then the torsional part is added. With Vy 10
                // on two fasteners, (2,0) carries 5+5 = 10 and (0,0) carries 5-5 = 0.
                shearxs[i] = (Vx / nbFasteners) + torsionxs[i];
                shearys[i] = (Vy / nbFasteners) + torsionys[i];
            }
        }
        public virtual bool Calculate(double Vx, double Vy, double N, double Mx, double My, double T)
        {
            return true;
        }

        /// <summary>
        /// Keeps the given arrays themselves and replaces any results from CalculateShear.
        /// </summary>
        public void SetShearResults(double[] shearxs, double[] shearys, double[] torsionxs, double[] torsionys)
        {
            this.shearxs = shearxs;
            this.shearys = shearys;
            this.torsionxs = torsionxs;
            this.torsionys = torsionys;
        }

        public void SetTensionResults(double Pm, double compression, double tension, double[] tensions, Point compresCG, Point tensionCG)
        {
            this.Pm = Pm;
            this.compression = compression;
            this.tension = tension;
            this.tensions = tensions;
            this.compresCG = compresCG;
            this.tensionCG = tensionCG;
        }

        public virtual bool EvaluateStresses()
        {
            return false;
        }
    }
}
