/*
 * Holds the dimensions of one tee entry in a piping specification set, together with its DN label
 * and tee type. It can reset those dimensions, copy another entry and compare two entries field by
 * field. It can also rescale its stored values from one unit system into the model's units. It
 * checks whether a placed Tee matches the entry by converting the stored values to MKS and
 * comparing them with the tee's values within a 1e-9 tolerance.
 */
using System;
using System.Windows.Media.Media3D;
using Obdanix.Helper;


namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// 表示PipingSpecificationSet的部件
    /// </summary>
    public class SpecificationTeeItem
    {
        /// <summary>
        /// 表示连接类型名称
        /// </summary>
        public string DN { get; set; }

        /// <summary>
        /// 表示管件类型
        /// </summary>
        public TeeType Type { get; set; }

        /// <summary>
        /// 表示连接长度（TN=TB=Y）
        /// </summary>
        public double TN_TB_Y { get; set; }

        /// <summary>
        /// 表示支管中心线长（L1）
        /// </summary>
        public double L1 { get; set; }

        /// <summary>
        /// 表示平面R2
        /// </summary>
        public double R2 { get; set; }

        /// <summary>
        /// 表示口径类型： 0 表示与M相同 ， 1 表示 64，  2 表示 65
        /// </summary>
        public int ThicknessType { get; set; }

        /// <summary>
        /// 表示支管外径（RE）
        /// </summary>
        public double RE { get; set; }

        /// <summary>
        /// 表示管线外径（RP）
        /// </summary>
        public double RP { get; set; }

        /// <summary>
        /// 表示平面R3
        /// </summary>
        public double RX { get; set; }

        /// <summary>
        /// 管线接管嘴直径
        /// </summary>
        public double PD { get; set; }

        /// <summary>
        /// 集合元素长度，如法兰长度
        /// </summary>
        public double CollectorLength { get; set; }

        /// <summary>
        /// 支管元素长度，如法兰长度
        /// </summary>
        public double BranchLength { get; set; }

        /// <summary>
        /// 材料重量
        /// </summary>
        public double Mass { get; set; }

        /// <summary>
        /// 初始化尺寸属性（不包括DN和类型）。
        /// </summary>
        public void InitProperties()
        {
            // DN and Type are left as they are, so the entry keeps its identity while every
            // numeric value returns to zero, including the integer ThicknessType.
            TN_TB_Y = 0;
            L1 = 0;
            R2 = 0;
            CollectorLength = 0;
            BranchLength = 0;
            ThicknessType = 0;
            RE = 0;
            RP = 0;
            RX = 0;
            PD = 0;
            Mass = 0;
        }

        /// <summary>
        /// 将参数克隆到此
        /// </summary>
        /// <param name="source">SpecificationTeeItem</param>
        public void Clone(SpecificationTeeItem source)
        {
            // Every property is copied field by field, so afterwards Equal(source) returns true
            // unless a value is NaN. A null source throws NullReferenceException on the first
            // line.
            DN = source.DN;
            TN_TB_Y = source.TN_TB_Y;
            L1 = source.L1;
            R2 = source.R2;
            Type = source.Type;
            CollectorLength = source.CollectorLength;
            BranchLength = source.BranchLength;
            ThicknessType = source.ThicknessType;
            RE = source.RE;
            RP = source.RP;
            RX = source.RX;
            PD = source.PD;
            Mass = source.Mass;
        }
        /// <summary>
        /// 判断所有参数是否相等
        /// </summary>
        /// <param name="other">要比较的项</param>
        public bool Equal(SpecificationTeeItem other)
        {
            // The non-short-circuit & evaluates all thirteen comparisons. Doubles are compared
            // exactly, with no tolerance, so 10.0 and 10.0000000001 count as different. A NaN
            // field makes an entry unequal even to itself.
            return
                this.DN == other.DN
                & this.Type == other.Type
                & this.TN_TB_Y == other.TN_TB_Y
                & this.L1 == other.L1
                & this.R2 == other.R2
                & this.ThicknessType == other.ThicknessType
                & this.RE == other.RE
                & this.RP == other.RP
                & this.RX == other.RX
                & this.PD == other.PD
                & this.CollectorLength == other.CollectorLength
                & this.BranchLength == other.BranchLength
                & this.Mass == other.Mass;
        }

        /// <summary>
        /// 单位转换。从系统的单位转换为 规格集可接受的单位。
        /// </summary>
        /// <param name="aModel">系统模型</param>
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Each value is converted in two steps: from currentUnits to MKS, then from MKS to the
            // model's units. For example, 100 in a unit system where one Diameter unit is 0.001 m
            // becomes 0.1 MKS, and then whatever 0.1 m is in the model's units. The conversion
            // works in place, so calling it twice scales the values twice. DN, Type and
            // ThicknessType are not touched.
            Units pUnit = new Units(currentUnits);
            // TN_TB_Y through PD use the Diameter category, while CollectorLength and BranchLength
            // use Length, so the two groups can be scaled differently.
            TN_TB_Y = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, TN_TB_Y));
            L1 = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, L1));
            R2 = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, R2));
            RE = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, RE));
            RP = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, RP));
            RX = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, RX));
            PD = aModel.Units.ConvertFromMKS(UNIT.Diameter, pUnit.ConvertToMKS(UNIT.Diameter, PD));
            CollectorLength = aModel.Units.ConvertFromMKS(UNIT.Length, pUnit.ConvertToMKS(UNIT.Length, CollectorLength));
            BranchLength = aModel.Units.ConvertFromMKS(UNIT.Length, pUnit.ConvertToMKS(UNIT.Length, BranchLength));
            Mass = aModel.Units.ConvertFromMKS(UNIT.Mass, pUnit.ConvertToMKS(UNIT.Mass, Mass));
        }

        /// <summary>
        /// 判断是否符合规格集中定义的参数。
        /// 比较类型及TN、L1、R2、RE、RP、RX、PD；焊接三通还比较集合和支管元素长度。
        /// </summary>
        /// <param name="aTee">要检查的三通</param>
        /// <param name="aModel">系统模型</param>
        /// <param name="aPipingLibraryModel">规格集所在的管件库模型</param>
        /// <param name="aOptions">规格选项</param>
        /// <returns>符合时返回true</returns>
        public bool IsRespectedBy(Tee aTee, Model aModel, PipingLibraryModel aPipingLibraryModel, SpecOptions aOptions)
        {
            // The stored values are taken to be in the library's unit system. They are converted
            // to MKS here and compared directly with the tee's values below, so the tee's values
            // are expected to be in MKS.
            Units pUnit = new Units(aPipingLibraryModel.Units);
            double tn = pUnit.ConvertToMKS(UNIT.Diameter, TN_TB_Y);
            double l1 = pUnit.ConvertToMKS(UNIT.Diameter, L1);
            double r2 = pUnit.ConvertToMKS(UNIT.Diameter, R2);
            double re = pUnit.ConvertToMKS(UNIT.Diameter, RE);
            double rp = pUnit.ConvertToMKS(UNIT.Diameter, RP);
            double rx = pUnit.ConvertToMKS(UNIT.Diameter, RX);
            double pd = pUnit.ConvertToMKS(UNIT.Diameter, PD);
            double lCollector = pUnit.ConvertToMKS(UNIT.Length, CollectorLength);
            double lBranch = pUnit.ConvertToMKS(UNIT.Length, BranchLength);

            // A type mismatch rejects the tee before any dimension is checked.
            if (aTee.Type != Type) return false;
            // Only welding tees have their Run1 and Branch DL vector lengths checked against
            // CollectorLength and BranchLength. For other types these two values play no part.
            if (aTee.Type == TeeType.WeldingTee)
            {
                Vector3D vCollector = aTee.Run1.DL;
                if (!Compare.Equal(vCollector.Length, lCollector, 1e-9)) return false;
                Vector3D vBranch = aTee.Branch.DL;
                if (!Compare.Equal(vBranch.Length, lBranch, 1e-9)) return false;
            }
            // Each dimension is checked with Compare.Equal at a 1e-9 tolerance, and the first
            // mismatch returns false. Mass and ThicknessType are not compared.
            if (!Compare.Equal(aTee.TN, tn, 1e-9)) return false;
            if (!Compare.Equal(aTee.L1, l1, 1e-9)) return false;
            if (!Compare.Equal(aTee.R2, r2, 1e-9)) return false;
            if (!Compare.Equal(aTee.RE, re, 1e-9)) return false;
            // RP and RX must both match for the tee to pass.
            if (!Compare.Equal(aTee.RP, rp, 1e-9) || !Compare.Equal(aTee.RX, rx, 1e-9)) return false;
            if (!Compare.Equal(aTee.PD, pd, 1e-9)) return false;
            return true;
        }
    }
}
