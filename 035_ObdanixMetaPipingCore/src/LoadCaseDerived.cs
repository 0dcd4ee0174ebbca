using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// 조합된 하중 케이스 클래스입니다.
    /// </summary>
    public class CombiCase : LoadCase, IDuplicatable
    {
        // SetProperties clears and refills Cases and Multipliers, so both start empty, not null.
        public CombiCase()
        {
            Cases = new List<LoadCase>();
            Multipliers = new List<double>();
        }

        public CombiCase(int aLineNumber, int aCaseNumber, string aTitle, char aEquation)
            : base(aLineNumber, aCaseNumber, aTitle, aEquation)
        {
            Cases = new List<LoadCase>();
            Multipliers = new List<double>();
        }

        /// <summary>
        /// 하중 케이스 리스트를 가져오거나 설정합니다.
        /// </summary>
        public List<LoadCase> Cases
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 계수 리스트를 가져오거나 설정합니다.
        /// </summary>
        public List<double> Multipliers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 조합 방법을 가져오거나 설정합니다.
        /// </summary>
        public CombinationMethod Method
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Holds two cycle counts; ShallowCopy does not copy this array, and MemberwiseClone shares
        /// the same array instance with the clone.
        /// </summary>
        public int[] ElementCycles = new int[2];

        /// <summary>
        /// Drawing 관련 설정값. Spectrum에서 사용함!!
        /// </summary>
        public int Flag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Drawing 관련 설정값. Spectrum에서 사용함!!
        /// </summary>
        public int TY
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// 동적 조합하중 여부
        /// </summary>
        public override bool IsDynamic
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // One dynamic case makes the whole combination dynamic; an empty Cases list gives
                // false.
                foreach (LoadCase loadcase in Cases)
                    if (loadcase.IsDynamic)
                        return true;

                return false;
            }
        }

        /// <summary>
        /// 부호가 있는가?
        /// </summary>
        public override bool IsSigned
        {
            // Methods numbered 8 or above are never signed, and neither are Absolute or SRSS,
            // since those yield only non-negative results; every other method below 8 keeps signs.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (int)Method < 8 && Method != CombinationMethod.Absolute && Method != CombinationMethod.SRSS; }
        }

        /// <summary>
        /// 대수합 여부를 확인하는 속성입니다.
        /// 대수합 방법이고 모든 하중 케이스가 대수합인 경우 true 를 반환합니다.
        /// 아닌 경우 false 를 반환합니다.
        /// </summary>
        public override bool IsAlgebraic
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Algebraic holds only if the method is Algebraic and every member case is itself
                // algebraic; an empty Cases list with the Algebraic method gives true.
                if (Method != CombinationMethod.Algebraic)
                    return false;

                foreach (LoadCase loadcase in Cases)
                    if (!loadcase.IsAlgebraic)
                        return false;

                return true;
            }
        }

        /// <summary>
        /// 얕은 복사를 수행합니다 (System.Object를 반환)
        /// </summary>
        /// <returns>얕은 복사된 CombiCase 개체를 반환합니다.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 깊은 복사본을 생성합니다.
        /// Cases와 Multipliers 리스트만 새로 생성하여 깊은 복사를 수행합니다.
        /// </summary>
        /// <returns>깊은 복사본은 System.Object로 반환됩니다.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object DeepClone()
        {
            // The clone gets new Cases and Multipliers lists, so adding or removing entries on it
            // leaves the source lists untouched; the LoadCase objects inside are the same
            // instances as in the source.
            CombiCase clone = (CombiCase)this.MemberwiseClone();
            clone.Cases = new List<LoadCase>(this.Cases);
            clone.Multipliers = new List<double>(this.Multipliers);
            return clone;
        }

        /// <summary>
        /// 얕은 복사를 수행합니다 (System.Object 파라미터)
        /// </summary>
        /// <param name="other">복사할 객체 (System.Object로 전달)</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            base.ShallowCopy(other);
            CombiCase casted = (CombiCase)other;

            this.Method = casted.Method;
            // Unlike DeepClone, this shares the very same list instances with other, so a later
            // edit to either case's Cases or Multipliers shows up in both.
            this.Cases = casted.Cases;
            this.Multipliers = casted.Multipliers;
            this.Flag = casted.Flag;
            this.TY = casted.TY;
        }

        /// <summary>
        /// 구성요소 속성 정보를 Dictionary형태로 반환
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model? aModel)
        {
            var dict = base.GetProperties(aModel);

            // 하중 케이스 및 계수 정보
            var caseNumbers = new List<int>();
            var multipliers = new List<double>();

            // Multipliers is read by the same index as Cases, so the two lists must stay the same
            // length and in step; a null entry in Cases drops its factor too, keeping the saved
            // lists paired.
            for (var i = 0; i < Cases.Count; i++)
            {
                var loadCase = Cases[i];
                if (loadCase is not null)
                {
                    caseNumbers.Add(loadCase.Number);
                    multipliers.Add(Multipliers[i]);
                }
            }

            dict.Add("CaseNumbers", caseNumbers);
            dict.Add("Multipliers", multipliers);

            dict.Add("Method", Method);

            // Flag and TY are written only when non-zero; SetProperties reads a missing key back
            // as 0, so the round trip keeps the value.
            if (Flag != 0)
                dict.Add("Flag", Flag);
            if (TY != 0)
                dict.Add("TY", TY);

            return dict;
        }

        /// <summary>
        /// Dictionary에서 속성 정보를 읽어 구성요소 속성을 설정합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model? aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Both lists are cleared before loading, so an existing CombiCase is fully replaced
            // rather than appended to; this needs Cases and Multipliers to be non-null already.
            Cases.Clear();
            Multipliers.Clear();
            // The lists are cast to List<object> and each item is unboxed as int or double, so the
            // stored values must be boxed with exactly those types; a long or float throws
            // InvalidCastException.
            List<object> caseNumbers = (List<object>)aProperties["CaseNumbers"];
            List<object> multipliers = (List<object>)aProperties["Multipliers"];

            for (int i = 0; i < caseNumbers.Count; i++)
            {
                // A case number that the model no longer holds is skipped along with its factor,
                // so loading can yield fewer cases than were saved, but the pairs stay aligned.
                LoadCase? loadCase = aModel.FindLoadCase((int)caseNumbers[i]);
                if (loadCase is not null)
                {
                    Cases.Add(loadCase);
                    Multipliers.Add((double)multipliers[i]);
                }
            }

            // Method must be present in every saved dictionary; unlike Flag and TY it has no
            // default, and a missing key throws.
            Method = (CombinationMethod)aProperties["Method"];

            Flag = aProperties.TryGetValue("Flag", out var flagObj) ? (int)flagObj : 0;
            TY = aProperties.TryGetValue("TY", out var tyObj) ? (int)tyObj : 0;
        }
    }

    /// <summary>
    /// 조합된 하중 케이스 클래스입니다.
    /// </summary>
    public class StressCase : LoadCase, IDuplicatable
    {
        // Three slots (A, B, C) that GetProperties and SetProperties address by index.
        public StressCase()
        {
            Cases = new List<LoadCase> { null, null, null };
            Multipliers = new List<double> { 0, 0, 0 };
        }

        public StressCase(int aLineNumber, int aCaseNumber, string aTitle, char aEquation)
            : base(aLineNumber, aCaseNumber, aTitle, aEquation)
        {
            Cases = new List<LoadCase> { null, null, null };
            Multipliers = new List<double> { 0, 0, 0 };
        }

        /// <summary>
        /// 하중 케이스 리스트를 가져오거나 설정합니다.
        /// </summary>
        public List<LoadCase>? Cases
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 계수 리스트를 가져오거나 설정합니다.
        /// </summary>
        public List<double>? Multipliers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 조합 방법을 가져오거나 설정합니다.
        /// </summary>
        public CombinationMethod Method
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 허용 응력 안전계수를 가져오거나 설정합니다.
        /// </summary>
        public double FS
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// 동적 조합하중 여부
        /// </summary>
        public override bool IsDynamic
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// 부호가 있는가?
        /// </summary>
        public override bool IsSigned
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// 대수합 여부를 확인하는 속성입니다.
        /// 항상 false 를 반환합니다.
        /// </summary>
        public override bool IsAlgebraic
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// 얕은 복사를 수행합니다 (System.Object를 반환)
        /// </summary>
        /// <returns>얕은 복사된 StressCase 개체를 반환합니다.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object ShallowClone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 깊은 복사본을 생성합니다.
        /// Cases와 Multipliers 리스트만 새로 생성하여 깊은 복사를 수행합니다.
        /// </summary>
        /// <returns>깊은 복사본은 System.Object로 반환됩니다.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object DeepClone()
        {
            StressCase clone = (StressCase)this.MemberwiseClone();
            // The clone gets new lists of the same LoadCase instances and factors; with Cases or
            // Multipliers null, the List constructor throws ArgumentNullException.
            clone.Cases = new List<LoadCase>(this.Cases);
            clone.Multipliers = new List<double>(this.Multipliers);
            return clone;
        }

        /// <summary>
        /// 얕은 복사를 수행합니다 (System.Object 파라미터)
        /// </summary>
        /// <param name="other">복사할 객체 (System.Object로 전달)</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShallowCopy(object other)
        {
            base.ShallowCopy(other);
            StressCase casted = (StressCase)other;

            this.Method = casted.Method;
            // The lists are shared with other, not copied, so changes through either case affect
            // both.
            this.Cases = casted.Cases;
            this.Multipliers = casted.Multipliers;
            this.FS = casted.FS;
        }


        /// <summary>
        /// 구성요소 속성 정보를 Dictionary형태로 반환
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, object> GetProperties(Model? aModel)
        {
            var dict = base.GetProperties(aModel);

            // Slots 0 to 2 are saved under suffixes A, B and C, e.g. slot 1 gives "CaseB" and
            // "MultiplierB"; Cases and Multipliers must therefore hold at least three entries, and
            // an empty slot is left out of the dictionary.
            for (int i = 0; i < 3; i++)
            {
                if (Cases[i] is not null)
                {
                    char c = (char)('A' + i);

                    // The case is saved by its Number, not by reference, so SetProperties must
                    // look it up again in the model.
                    dict.Add("Case" + c, Cases[i].Number);
                    dict.Add("Multiplier" + c, Multipliers[i]);
                }
            }

            dict.Add("Method", Method);
            // An FS of 0 is not written, and reading back treats a missing FS as 0, so both forms
            // load the same.
            if (FS != 0)
                dict.Add("FS", FS);

            return dict;
        }

        /// <summary>
        /// Dictionary에서 속성 정보를 읽어 구성요소 속성을 설정합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetProperties(Dictionary<string, object> aProperties, Model? aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Slots are assigned by index rather than added, so Cases and Multipliers must already
            // contain three entries; a slot whose key is absent keeps whatever value it held
            // before.
            for (int i = 0; i < 3; i++)
            {
                char c = (char)('A' + i);

                if (aProperties.TryGetValue("Case" + c, out var caseNumber))
                {
                    // FindLoadCase may return null for a number the model does not hold; the slot
                    // is then empty, while its multiplier is still read and stored.
                    Cases[i] = aModel.FindLoadCase((int)caseNumber);
                    // A "Multiplier" key with the same suffix must exist whenever the "Case" key
                    // does, or the indexer throws KeyNotFoundException.
                    Multipliers[i] = (double)aProperties["Multiplier" + c];
                }
            }

            Method = (CombinationMethod)aProperties["Method"];
            FS = aProperties.TryGetValue("FS", out var fs) ? (double)fs : 0;
        }
    }
}
