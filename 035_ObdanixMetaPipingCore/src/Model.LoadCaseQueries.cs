/*
 * Answers lookup and layout questions about the model's nodes and load cases, reading only the
 * model's lists and flags. Case lookups scan the typed case lists in a fixed order and stop at the
 * first match by number. Combination and stress cases are merged into one line-ordered list that
 * is appended after the primary cases. Reference-case resolution falls back through modal sets to
 * the modal reference case. The extent and up-vector helpers serve view setup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        // Searching node through their coordinates
        public Node FindNodeByCoordinates(double aX, double aY, double aZ, double tolerance)
        {
            foreach (var node in Nodes)
            {
                var position = node.Coor;
                // Box test per axis rather than a distance: with tolerance 0.1, a node at (1.05,
                // 2, 3) matches (1, 2, 3); tolerance 0 needs exact equality.
                if (Math.Abs(position.X - aX) <= tolerance && Math.Abs(position.Y - aY) <= tolerance && Math.Abs(position.Z - aZ) <= tolerance)
                {
                    // The first matching node in list order wins when several fall inside the
                    // tolerance.
                    return node;
                }
            }
            return null;
        }

        // Checking if a case number is being used.
        public bool IsCaseNumberUsed(int number)
        {
            // Any list holding the number counts, so a number is used if it appears in any of
            // these eight lists.
            if (StaticCases.Find(c => c.Number == number) != null) return true;
            if (THFCases.Find(c => c.Number == number) != null) return true;
            if (RPrimCases.Find(c => c.Number == number) != null) return true;
            if (RSecCases.Find(c => c.Number == number) != null) return true;
            if (CombiCases.Find(c => c.Number == number) != null) return true;
            if (StressCases.Find(c => c.Number == number) != null) return true;
            if (ExternalCases.Find(c => c.Number == number) != null) return true;
            if (ThermalCases.Find(c => c.Number == number) != null) return true;
            return false;
        }

        // Finding Load Case by number.
        public LoadCase FindLoadCase(int number)
        {
            LoadCase LoadCase = null;

            // Lists are searched in this order, so if two lists hold the same number, the earlier
            // list's case is returned.
            LoadCase = StaticCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = THFCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = RPrimCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = RSecCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = CombiCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = StressCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            LoadCase = ExternalCases.Find(c => c.Number == number);
            if (LoadCase != null) return LoadCase;

            // Reached only when no list matched, so this returns null.
            return LoadCase;
        }

        public List<LoadCase> GetAllLoadCases()
        {
            // The order is static, RPRIM, RSEC and THF cases, then combinations and stress cases
            // as ordered by GetCombinationsOrderedByLine.
            var loadCases = new List<LoadCase>(StaticCases);
            loadCases.AddRange(RPrimCases);
            loadCases.AddRange(RSecCases);
            loadCases.AddRange(THFCases);

            loadCases.AddRange(GetCombinationsOrderedByLine());

            return loadCases;
        }

        public List<LoadCase> GetCombinationsOrderedByLine()
        {
            // Combination cases keep their existing order, and each stress case is inserted among
            // them.
            var result = new List<LoadCase>(CombiCases);

            foreach (var item in StressCases)
            {
                int itemLine = item.Line;
                // A line of -1 sends the stress case to the end.
                if (itemLine == -1)
                {
                    result.Add(item);
                    continue;
                }

                int insertIndex = 0;
                for (int i = result.Count - 1; i >= 0; i--)
                {
                    if (result[i].Line <= itemLine)
                    {
                        insertIndex = i + 1;
                        break;
                    }
                }

                result.Insert(insertIndex, item);
            }

            return result;
        }

        // Gets the reference case for a Load Case (used for RPRIM, RSEC derivatives)
        public StaticCase GetRefCase(LoadCase lc)
        {
            StaticCase ret;

            if (lc is StaticCase)
            {
                ret = lc as StaticCase;
                // A static case with no reference case is its own reference.
                if (ret.RefCase != null) return ret.RefCase;
                return ret;
            }

            var dc = lc as DynamicCase;
            // Neither static nor dynamic: the case's own RefCase is used.
            if (dc == null) return lc.RefCase;

            if (!string.IsNullOrEmpty(dc.ModalSet))
            {
                var ms = ModalSets.Find(m => m.Name == dc.ModalSet);
                if (ms != null) { return ms.RefCase; }
                // A named modal set that is not found yields null rather than the modal fallback.
                return null;
            }

            // No reference case, for modal analysis only
            return ModalRefCase;
        }

        public double GetMaxExtent()
        {
            // Distance computations (to set up the distant view ).
            double d, x, y, z, MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
            MinX = double.MaxValue;
            MaxX = double.MinValue;
            MinY = double.MaxValue;
            MaxY = double.MinValue;
            MinZ = double.MaxValue;
            MaxZ = double.MinValue;
            foreach (var n in Nodes)
            {
                x = n.Coor.X;
                y = n.Coor.Y;
                z = n.Coor.Z;
                MinX = Math.Min(MinX, x);
                MaxX = Math.Max(MaxX, x);
                MinY = Math.Min(MinY, y);
                MaxY = Math.Max(MaxY, y);
                MinZ = Math.Min(MinZ, z);
                MaxZ = Math.Max(MaxZ, z);
            }
            // The result is the largest axis span: x 0..10, y 0..4, z 0..2 gives 10. With no
            // nodes, the subtraction gives negative infinity.
            d = Math.Max(MaxX - MinX, MaxY - MinY);
            d = Math.Max(d, MaxZ - MinZ);
            return d;
        }

        public Vector3D GetUpVector()
        {
            // ZVertical chooses Z as up; otherwise Y is up.
            if (ZVertical) return new Vector3D(0, 0, 1);
            else return new Vector3D(0, 1, 0);
        }
    }
}
