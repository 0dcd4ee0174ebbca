using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Soil is like property of Support
    /// </summary>
    public class Soil : PSObject, ISerializable, IDuplicatable
    {
        /// <summary>
        /// Free length of pile 
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Lf;

        /// <summary>
        /// Pile penetration 
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Lk;

        /// <summary>
        /// Horizontal stiffness coefficient of pile
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Kh;

        /// <summary>
        /// Vertical downward stiffness coefficient of pile
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Kd;

        /// <summary>
        /// Vertical upward stiffness coefficient of pile
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Ku;

        /// <summary>
        /// Axial load capacity of pile
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Ff;

        /// <summary>
        /// Horizontal stiffness coefficient of soil
        /// 
        /// <remarks>Between 0 to 1 inclusive
        /// 
        ///     <para>Default value set 1/3 in BeamSettings</para>
        /// </remarks>
        /// </summary>
        public double Gh;

        /// <summary>
        /// Vertical downward stiffness coefficient of soil
        /// 
        /// <remarks>Between 0 to 1 inclusive
        /// 
        ///     <para>Default value set 1/3 in BeamSettings</para>
        /// </remarks>
        /// </summary>
        public double Gd;

        /// <summary>
        /// Vertical upward stiffness coefficient of soil
        /// 
        /// <remarks>Between 0 to 1 inclusive
        /// 
        ///     <para>Default value set 2/3 in BeamSettings</para>
        /// </remarks>
        /// </summary>
        public double Gu;

        /// <summary>
        /// Capacity reduce factor of soil
        /// 
        /// <remarks>Between 0 to 1 inclusive
        /// 
        ///     <para>Default value set 1/3 in BeamSettings</para>
        /// </remarks>
        /// </summary>
        public double Gf;

        /// <summary>
        /// Out dia of pile
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Dm;

        /// <summary>
        /// Star dia of pile group
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public double Db;

        /// <summary>
        /// Kick Plate number of pile group
        /// 
        /// <remarks>Defined in API 650</remarks>
        /// </summary>
        public int Nk;

        /// <summary>
        /// Friction Plate number of pile group
        /// 
        /// <remarks>The number is multiple with the pile number to be the amount of friction plate
        /// 
        ///     <para>Friction plate defined in API 650</para>
        /// </remarks>
        /// </summary>
        public int Nf;

        /// <summary>
        /// Label in GUI
        /// </summary>
        public string Label;

        /// <summary>
        /// Returns a clone of this object, using memberwise clone.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            // MemberwiseClone copies every field, so the clone shares the same Label string
            // instance; strings are immutable, so this is harmless for Soil.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Returns a clone of this object, using explicit member properties copy.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public object DeepClone()
        {
            // Every field is a value type or an immutable string, so the MemberwiseClone alone
            // already yields an independent copy; the explicit assignments below only restate it.
            Soil _local = (Soil)MemberwiseClone();
            _local.Lf = this.Lf;
            _local.Lk = this.Lk;
            _local.Kh = this.Kh;
            _local.Kd = this.Kd;
            _local.Ku = this.Ku;
            _local.Ff = this.Ff;
            _local.Gh = this.Gh;
            _local.Gd = this.Gd;
            _local.Gu = this.Gu;
            _local.Gf = this.Gf;
            _local.Dm = this.Dm;
            _local.Db = this.Db;
            _local.Nk = this.Nk;
            _local.Nf = this.Nf;
            _local.Label = this.Label;
            return _local;
        }

        /// <summary>
        /// Members' values will be copied from other object to this object. 
        /// 
        /// <remarks>Generally used in the undo process, don't delete</remarks>
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {


            // Throws InvalidCastException when other is not a Soil, and NullReferenceException
            // when other is null.
            Soil _local = (Soil)other;
            // Every member is overwritten, including Label, so restoring an undo snapshot brings
            // back a null Label as well.
            this.Lf = _local.Lf;
            this.Lk = _local.Lk;
            this.Kh = _local.Kh;
            this.Kd = _local.Kd;
            this.Ku = _local.Ku;
            this.Ff = _local.Ff;
            this.Gh = _local.Gh;
            this.Gd = _local.Gd;
            this.Gu = _local.Gu;
            this.Gf = _local.Gf;
            this.Dm = _local.Dm;
            this.Db = _local.Db;
            this.Nk = _local.Nk;
            this.Nf = _local.Nf;
            this.Label = _local.Label;
        }

        /// <summary>
        /// Serialize class members to be stored as properties
        /// </summary>
        /// <remarks>Just append more code segments if members were added</remarks>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            // The base class entries come first; a key added here that the base also writes would
            // make Dictionary.Add throw ArgumentException.
            Dictionary<string, object> res = base.GetProperties(aModel);
            // The pile values Lf through Ff are always written, even when zero, unlike the soil
            // factors below.
            res.Add("Lf", Lf);
            res.Add("Lk", Lk);
            res.Add("Kh", Kh);
            res.Add("Kd", Kd);
            res.Add("Ku", Ku);
            res.Add("Ff", Ff);

            // A zero value is left out of the set. SetProperties reads a missing key back as 0, so
            // the round trip keeps the value, e.g. Gh = 0 is not stored and loads as 0.
            if (Gh != 0)
                res.Add("Gh", Gh);

            if (Gd != 0)
                res.Add("Gd", Gd);

            if (Gu != 0)
                res.Add("Gu", Gu);

            if (Gf != 0)
                res.Add("Gf", Gf);

            // Leaving out zero here works only because SetProperties uses 0 as the default for a
            // missing key; giving any other default would change the loaded value.
            if (Dm != 0)
                res.Add("Dm", Dm);

            if (Db != 0)
                res.Add("Db", Db);

            if (Nk != 0)
                res.Add("Nk", Nk);

            if (Nf != 0)
                res.Add("Nf", Nf);

            // Null and empty labels are both left out, so an empty Label loads back as null. Equal
            // would then report the loaded object as different from the saved one.
            if (!string.IsNullOrEmpty(Label))
                res.Add("Label", Label);

            return res;
        }

        /// <summary>
        /// Update class members from properties
        /// </summary>
        /// <remarks>Generally used in file loading, don't delete</remarks>
        /// <param name="aVersion">File version number,used for compatible with the loading process</param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);
            object focus;
            // The value is unboxed as an exact double; a stored int or float would throw
            // InvalidCastException, not convert.
            Lf = aProperties.TryGetValue("Lf", out focus) ? (double)focus : 0;
            Lk = aProperties.TryGetValue("Lk", out focus) ? (double)focus : 0;
            Kh = aProperties.TryGetValue("Kh", out focus) ? (double)focus : 0;
            Kd = aProperties.TryGetValue("Kd", out focus) ? (double)focus : 0;
            Ku = aProperties.TryGetValue("Ku", out focus) ? (double)focus : 0;
            Ff = aProperties.TryGetValue("Ff", out focus) ? (double)focus : 0;
            Gh = aProperties.TryGetValue("Gh", out focus) ? (double)focus : 0;
            Gd = aProperties.TryGetValue("Gd", out focus) ? (double)focus : 0;
            Gu = aProperties.TryGetValue("Gu", out focus) ? (double)focus : 0;
            Gf = aProperties.TryGetValue("Gf", out focus) ? (double)focus : 0;
            Dm = aProperties.TryGetValue("Dm", out focus) ? (double)focus : 0;
            Db = aProperties.TryGetValue("Db", out focus) ? (double)focus : 0;
            // Nk and Nf must be stored as boxed int; a stored long or double throws on this
            // unboxing.
            Nk = aProperties.TryGetValue("Nk", out focus) ? (int)focus : 0;
            Nf = aProperties.TryGetValue("Nf", out focus) ? (int)focus : 0;
            // A missing Label becomes null, not an empty string.
            Label = aProperties.TryGetValue("Label", out focus) ? (string)focus : null;
        }

        /// <summary>
        /// Compare the object with another object, determine whether the values of members are equal
        /// 
        /// <remarks>Generally used in mathematics operation, don't delete</remarks>
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool Equal(Soil aOther)
        {
            // Exact floating-point comparison: values that differ only by rounding count as
            // unequal, and a NaN field makes Equal return false even against itself.
            if (Lf != aOther.Lf)
                return false;

            if (Lk != aOther.Lk)
                return false;

            if (Kh != aOther.Kh)
                return false;

            if (Kd != aOther.Kd)
                return false;

            if (Ku != aOther.Ku)
                return false;

            if (Ff != aOther.Ff)
                return false;

            if (Gh != aOther.Gh)
                return false;

            if (Gd != aOther.Gd)
                return false;

            if (Gu != aOther.Gu)
                return false;

            if (Gf != aOther.Gf)
                return false;

            if (Dm != aOther.Dm)
                return false;

            if (Db != aOther.Db)
                return false;

            if (Nk != aOther.Nk)
                return false;

            if (Nf != aOther.Nf)
                return false;

            // String == compares content, not reference, so cloned or loaded labels with the same
            // text count as equal. A null aOther throws NullReferenceException on the first check.
            if (Label != aOther.Label)
                return false;


            return true;
        }
  
    }
}
