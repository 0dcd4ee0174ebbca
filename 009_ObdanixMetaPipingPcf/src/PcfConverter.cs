/*
 * Converts a line-based piping component text file into an Obdanix piping Model, saves it, and can
 * also write a second file through WriteFreFile. ConvertToMetal loads every line into a shared
 * static list. FindSections splits that list into header, reference, component and material
 * ranges. The header, material and component readers then fill the model in that order, and
 * FinalizeModel attaches restraints, drops unused materials and assigns the layer. The unit codes,
 * the material key map and the line cursor are static fields, so they persist between calls and
 * each reader depends on the earlier ones having run. A component reader reports a malformed block
 * by returning false, which stops the save.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pcf.Resolver;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Material = Obdanix.MetaPiping.Core.Material;

namespace Obdanix.MetaPiping.Pcf
{
    /// <summary>
    /// All state lives in static fields, so every call to ConvertToMetal works on the same lines,
    /// cursor, unit codes and material map.
    /// </summary>
    public static class PcfConverter
    {
        /// <summary>
        /// Holds the whole input file. lineIndex is the cursor that ReadNextLine advances, and
        /// FindSections resets it to -1.
        /// </summary>
        static List<String> lines;
        static Int32 lineIndex;
        /// <summary>
        /// Unit code for bores and bend radii in ParseEndPoint and ParseRadius. Code 1 multiplies
        /// by 0.0254, code 2 divides by 16 and then multiplies by 0.0254, and code 3 divides by
        /// 1000. ReadHeader sets it through ParseLengthUnit.
        /// </summary>
        static Int32 boreUnit;
        /// <summary>
        /// Unit code for coordinates in ParseCoordinates. In ReadHeader it also decides whether the
        /// model gets USA or metric units and which axis is vertical.
        /// </summary>
        static Int32 coordinateUnit;
        static Single tolerance;
        /// <summary>
        /// Further header unit codes. Each one is filled by its own Parse method when the header
        /// has the matching tag, and otherwise keeps its default.
        /// </summary>
        static Int32 secondLengthUnit;
        static Int32 secondCoordinateUnit;
        static Int32 unitSettingA;
        static Int32 unitSettingB;
        /// <summary>
        /// Scales ParseWeight results: code 1 leaves the value as read, and code 2 multiplies it by
        /// the pound factor 0.45359236.
        /// </summary>
        static Int32 weightUnit;
        static Int32 unitSettingC;
        /// <summary>
        /// Maps a material key, as written after a material tag, to the numeric id used to format
        /// that material's name. ReadMaterials rebuilds it for each file and AssignMaterial extends
        /// it.
        /// </summary>
        static Dictionary<String, Int32> materialIds;
        /// <summary>
        /// Wall thickness and linear mass given to every section that FindOrCreateSection creates.
        /// They are also part of the key it matches existing sections on.
        /// </summary>
        static Double defaultThickness;
        static Double linearMass;

        /// <summary>
        /// Runs once per process, so these values are the defaults only for the first conversion.
        /// Later calls start from whatever the previous file's header left in the fields. With
        /// these defaults, both bores and coordinates are divided by 1000.
        /// </summary>
        static PcfConverter()
        {
            boreUnit = 3;

            coordinateUnit = 2;

            tolerance = 0.025f;

            secondLengthUnit = 3;

            secondCoordinateUnit = 2;

            unitSettingA = 1;

            unitSettingB = 1;

            weightUnit = 1;

            unitSettingC = 2;

            defaultThickness = 0.001;

            linearMass = 0.0;
        }

        /// <summary>
        /// Builds the model in a fixed order. Units come first because every coordinate and bore
        /// parse reads them. Materials come before components because AssignMaterial and ReadTee
        /// look up keys in materialIds. FinalizeModel runs last because it needs every element and
        /// restraint. If DatabaseValue.SetMerchant(0) is false, the method returns without reading
        /// or writing anything.
        /// </summary>
        public static void ConvertToMetal(String inputFile, String outputFile, Boolean createFre)
        {
            if (!DatabaseValue.SetMerchant(0))
            {
                return;
            }

            Model model = new Model(ObdanixModule.Piping);
            // This is the only layer. FinalizeModel fetches it back as Layers[0] and assigns it to
            // every element and restraint.
            var layer = new Layer(DatabaseValue.HiddenString(0), true);
            model.Layers.Add(layer);

            // Any failed step sets this flag. The finally block writes output only if it is still
            // false.
            Boolean error = false;

            try
            {
                // Every later reader indexes into this shared list by line number.
                lines = File.ReadAllLines(inputFile).ToList();

                Int32 headerBegin;
                Int32 headerEnd;

                Int32 referenceBegin;
                Int32 referenceEnd;

                Int32 componentBegin;
                Int32 componentEnd;

                Int32 materialBegin;
                Int32 materialEnd;

                // Must run before the readers: it resets the shared cursor and computes the
                // inclusive index ranges they loop over.
                FindSections(out headerBegin, out headerEnd, out referenceBegin, out referenceEnd, out componentBegin, out componentEnd, out materialBegin, out materialEnd);

                ReadHeader(model, headerBegin, headerEnd);

                ReadPipelineReference(model, referenceBegin, referenceEnd);

                ReadMaterials(model, materialBegin, materialEnd);

                if (!ReadComponents(model, componentBegin, componentEnd))
                {
                    error = true;
                }

                if (!FinalizeModel(model))
                {
                    error = true;
                }
            }
            catch (Exception)
            {
                // Setting the flag before rethrowing stops the finally block from saving a
                // half-built model. The exception still reaches the caller.
                error = true;
                throw;
            }
            finally
            {
                if (!error)
                {
                    // Reached only when every reader and FinalizeModel succeeded.
                    model.SaveToFile(outputFile);

                    if (createFre)
                    {
                        // The second file keeps the output path and only replaces its extension.
                        String freFile = Path.ChangeExtension(outputFile, DatabaseValue.HiddenString(4));
                        model.WriteFreFile(freFile, null, 15, 2, true, false, true, true, true, false, null, null);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static String ReadNextLine()
        {
            lineIndex++;
            String result = lines[lineIndex];
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void FindSections(out Int32 headerBegin, out Int32 headerEnd, out Int32 referenceBegin, out Int32 referenceEnd, out Int32 componentBegin, out Int32 componentEnd, out Int32 materialBegin, out Int32 materialEnd)
        {
            String s;

            lineIndex = -1;

            do
            {
                s = ReadNextLine();
            }
            while (!s.Contains(DatabaseValue.HiddenString(8)));

            headerBegin = lineIndex;

            do
            {
                s = ReadNextLine();
            }
            while (!s.Contains(DatabaseValue.HiddenString(12)));

            headerEnd = lineIndex - 1;
            referenceBegin = lineIndex;

            // The test first runs on the line after the marker, so the marker line is always
            // inside the reference range. A line shorter than four characters also ends the range.
            do
            {
                s = ReadNextLine();
            }
            while (s.Length > 3 && s.Substring(0, 4) == DatabaseValue.HiddenString(16));

            referenceEnd = lineIndex - 1;
            componentBegin = lineIndex;

            // Stops at the material marker or at the last line, whichever comes first, so a file
            // without materials does not read past its end here.
            do
            {
                s = ReadNextLine();
            }
            while (!s.Contains(DatabaseValue.HiddenString(20)) && lineIndex != lines.Count - 1);

            // If the material marker was found, the components end just before it. If the scan
            // reached the last line, that line belongs to the components, and the material range
            // is empty.
            if (lineIndex != lines.Count - 1)
            {
                componentEnd = lineIndex - 1;
            }
            else
            {
                componentEnd = lineIndex;
            }

            // In a 50-line file with no material marker, componentEnd is 49, so materialBegin is
            // 50 and materialEnd is 49. The inclusive loop in ReadMaterials then runs zero times.
            materialBegin = componentEnd + 1;
            materialEnd = lines.Count - 1;
        }

        /// <summary>
        /// Splits on single spaces only and drops the empty pieces that runs of spaces leave, so "
        /// A  12 " gives ["A", "12"]. Tabs are not separators and stay inside tokens.
        /// </summary>
        static List<String> SplitLine(String line)
        {
            return line.Split(' ').ToList().Where(t => !String.IsNullOrWhiteSpace(t)).ToList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseLengthUnit(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(24):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(28):
                    w = 2;
                    break;

                case var case2 when case2 == DatabaseValue.HiddenString(32):
                    w = 3;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseCoordinateUnit(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(24):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(32):
                    w = 2;
                    break;

                case var case2 when case2 == DatabaseValue.HiddenString(36):
                    w = 3;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseUnitSettingA(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(40):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(44):
                    w = 2;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseUnitSettingB(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(48):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(52):
                    w = 2;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseWeightUnit(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(56):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(60):
                    w = 2;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ParseUnitSettingC(Model s, List<String> v, ref Int32 w)
        {
            if (v.Count < 2)
            {
                return;
            }

            String t = v[1];

            switch (t)
            {
                case var @case when @case == DatabaseValue.HiddenString(24):
                    w = 1;
                    break;

                case var case1 when case1 == DatabaseValue.HiddenString(64):
                case var case2 when case2 == DatabaseValue.HiddenString(68):
                    w = 2;
                    break;

                case var case3 when case3 == DatabaseValue.HiddenString(72):
                    w = 3;
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Vector3D ParseDirection(Model s, String v)
        {
            if (v == DatabaseValue.HiddenString(76))
            {
                return new Vector3D(1, 0, 0);
            }

            if (v == DatabaseValue.HiddenString(80))
            {
                return new Vector3D(-1, 0, 0);
            }

            if (v == DatabaseValue.HiddenString(84))
            {
                return s.ZVertical ? new Vector3D(0, 1, 0) : new Vector3D(0, 0, 1);
            }

            if (v == DatabaseValue.HiddenString(88))
            {
                return s.ZVertical ? new Vector3D(0, -1, 0) : new Vector3D(0, 0, -1);
            }

            if (v == DatabaseValue.HiddenString(92))
            {
                return s.ZVertical ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0);
            }

            if (v == DatabaseValue.HiddenString(96))
            {
                return s.ZVertical ? new Vector3D(0, 0, -1) : new Vector3D(0, -1, 0);
            }

            return new Vector3D(1, 0, 0);
        }

        static Node FindOrCreateNode(Model s, Point3D point)
        {
            // Reuses any node that ModelHelper.FindNode finds within 1e-3 of the point, so end
            // points shared by neighbouring components merge into one node. Otherwise the new node
            // is named from the node count plus one, so the fourth node gets 4 in its name.
            Node node = ModelHelper.FindNode(s, point.X, point.Y, point.Z, 1e-3);
            if (node == null)
            {
                node = new Node(String.Format(DatabaseValue.HiddenString(112), s.Nodes.Count + 1));
                node.Coor = point;
                s.Nodes.Add(node);
            }
            return node;
        }

        static PipeSection FindOrCreateSection(Model s, Single bore)
        {
            // Sections match on bore plus the shared default thickness and linear mass, within
            // 1e-4, so bores of 0.15 and 0.15005 share one section. A new section is named from
            // the section count plus one and gets id -1.
            PipeSection section = ModelHelper.FindSection(s, bore, defaultThickness, linearMass, 1e-4);
            if (section == null)
            {
                String name = String.Format(DatabaseValue.HiddenString(112), s.Sections.Count + 1);
                section = new PipeSection(-1, name, bore, defaultThickness);
                section.LinearMass = linearMass;
                s.Sections.Add(section);
            }
            return section;
        }

        static Pipe CreatePipe(Model s, Node node1, Node node2, PipeSection section, Material material)
        {
            Pipe pipe = new Pipe();
            pipe.Node1 = node1;
            node1.Elements.Add(pipe);
            pipe.Node2 = node2;
            node2.Elements.Add(pipe);
            pipe.DL = pipe.Node2.Coor - pipe.Node1.Coor;

            pipe.Section = section;
            pipe.Material = material;
            s.Elements.Add(pipe);
            return pipe;
        }

        static Boolean AssignMaterial(Model s, String key, Element w)
        {
            Int32 id;
            if (materialIds.TryGetValue(key, out id))
            {
                String materialName = String.Format(DatabaseValue.HiddenString(112), id);
                w.Material = ModelHelper.FindMaterial(s, materialName);
                return w.Material != null;
            }

            id = s.Materials.Count + 100;
            Material material = new RegularMaterial();
            materialIds.Add(key, id);
            material.Name = String.Format(DatabaseValue.HiddenString(112), id);
            material.Description = key;
            s.Materials.Add(material);
            w.Material = material;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ReadSimpleElement(Model s, List<String> v, Element w)
        {
            Boolean first = true;

            foreach (var item in v)
            {
                List<String> list = SplitLine(item);

                if (list.Count > 0)
                {
                    String tag = list[0];

                    if (tag == DatabaseValue.HiddenString(100) || tag == DatabaseValue.HiddenString(104))
                    {
                        if (!AssignMaterial(s, list[1], w))
                        {
                            return false;
                        }
                    }
                    else if (tag == DatabaseValue.HiddenString(108))
                    {
                        Single x, y, z;
                        if (!ParseCoordinates(s, list, out x, out y, out z))
                        {
                            return false;
                        }

                        Node node = FindOrCreateNode(s, new Point3D(x, y, z));

                        if (first)
                        {
                            w.Node1 = node;
                            node.Elements.Add(w);
                            first = false;
                        }
                        else
                        {
                            w.Node2 = node;
                            node.Elements.Add(w);
                            w.DL = w.Node2.Coor - w.Node1.Coor;
                        }
                    }
                }
            }

            // Without a material line, the element gets the material with the default name that
            // ReadMaterials guarantees when the file has none.
            if (w.Material == null)
            {
                w.Material = ModelHelper.FindMaterial(s, DatabaseValue.HiddenString(116));
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ReadPiping(Model s, List<String> v, Piping w)
        {
            Boolean first = true;
            PipeSection firstSection = null;

            foreach (var item in v)
            {
                List<String> list = SplitLine(item);

                if (list.Count <= 0)
                {
                    continue;
                }

                String tag = list[0];

                if (tag == DatabaseValue.HiddenString(100) || tag == DatabaseValue.HiddenString(104))
                {
                    if (!AssignMaterial(s, list[1], w))
                    {
                        return false;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(108))
                {
                    Single x, y, z, bore;
                    if (!ParseEndPoint(s, list, out x, out y, out z, out bore))
                    {
                        return false;
                    }

                    Node node = FindOrCreateNode(s, new Point3D(x, y, z));

                    if (first)
                    {
                        w.Node1 = node;
                        node.Elements.Add(w);

                        // Only the first end point's bore sets Section. Later bores matter only
                        // for a reducer.
                        firstSection = FindOrCreateSection(s, bore);
                        w.Section = firstSection;
                        first = false;
                    }
                    else
                    {
                        w.Node2 = node;
                        node.Elements.Add(w);

                        PipeSection section = FindOrCreateSection(s, bore);
                        // Section2 is set only when the second bore resolves to a different
                        // section object, so a reducer with equal bores leaves Section2 untouched.
                        if (section != firstSection && w is Reducer reducer)
                        {
                            reducer.Section2 = section;
                        }

                        w.DL = w.Node2.Coor - w.Node1.Coor;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(120))
                {
                    Single x1, y1, z1;
                    if (!ParseCoordinates(s, list, out x1, out y1, out z1))
                    {
                        return false;
                    }

                    Node node3 = FindOrCreateNode(s, new Point3D(x1, y1, z1));
                    // The node lists the element whatever the element type, but only bends and
                    // valves store the node.
                    node3.Elements.Add(w);

                    if (w is Bend)
                    {
                        ((Bend)w).Node3 = node3;
                    }
                    else if (w is Valve)
                    {
                        ((Valve)w).PB = node3;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(124))
                {
                    // An angle line on anything but a bend returns false, which makes
                    // ReadComponents and the whole conversion fail.
                    if (!(w is Bend) || !ParseAngle(s, list[1], out _))
                    {
                        return false;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(128))
                {
                    Single radius;
                    // A radius line is likewise allowed only on a bend. Unparseable radius text
                    // becomes 0 in ParseRadius, so the geometric radius computed below takes over.
                    if (!(w is Bend) || !ParseRadius(s, list[1], out radius))
                    {
                        return false;
                    }
                    ((Bend)w).Radius = radius;
                }
                else if (tag == DatabaseValue.HiddenString(136))
                {
                    ParseWeight(s, list[1], out _);
                }
                else if (tag == DatabaseValue.HiddenString(132) || tag == DatabaseValue.HiddenString(140))
                {
                    // Joins every token after the tag, each followed by the separator string, then
                    // turns forward slashes into backslashes. For example, tokens "A/B" and "C"
                    // give "A\B" and "C", each followed by the separator.
                    String label = String.Empty;
                    for (int i = 1; i < list.Count; i++)
                    {
                        label += list[i] + DatabaseValue.HiddenString(144);
                    }
                    label = label.Replace('/', '\\');
                    w.Label = label;
                }
            }

            if (w.Material == null)
            {
                w.Material = ModelHelper.FindMaterial(s, DatabaseValue.HiddenString(116));
            }

            // A bend is built as a round bend. DL1 runs from the start to the corner node Node3,
            // and DL2 from the corner to the end, so the block needs a centre-point line.
            if (w is Bend b3)
            {
                b3.Miter = false;
                b3.DL1 = b3.Node3.Coor - b3.Node1.Coor;
                b3.DL2 = b3.Node2.Coor - b3.Node3.Coor;

                // Vector3D.AngleBetween returns degrees, which are converted to radians here. For
                // DL1 (1,0,0) and DL2 (0,1,0) that is 90°, stored as π/2.
                if (b3.Angle == 0.0)
                {
                    var angle = Vector3D.AngleBetween(b3.DL1, b3.DL2);
                    b3.Angle = Geometry.DegreeToRadian(angle);
                }

                // Derives the radius from tangent length and angle as R = |DL1| / tan(angle/2).
                // With |DL1| = 1 and π/2, that gives 1 / tan(π/4) = 1.
                if (b3.Radius == 0.0)
                {
                    b3.Radius = b3.DL1.Length / Math.Tan(b3.Angle / 2.0);
                }
            }

            // A valve without a centre-point line gets a node at the midpoint of its ends. For
            // example, ends (0,0,0) and (2,0,4) give (1,0,2), and an existing node there is
            // reused.
            if (w is Valve v1)
            {
                if (v1.PB == null)
                {
                    Double centerX = (v1.Node1.Coor.X + v1.Node2.Coor.X) / 2.0;
                    Double centerY = (v1.Node1.Coor.Y + v1.Node2.Coor.Y) / 2.0;
                    Double centerZ = (v1.Node1.Coor.Z + v1.Node2.Coor.Z) / 2.0;

                    v1.PB = FindOrCreateNode(s, new Point3D(centerX, centerY, centerZ));

                    v1.PB.Elements.Add(v1);
                }
            }

            w.ThicknessFactor = 0.0;

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ReadSupport(Model s, List<String> v)
        {
            Boolean found = false;
            Boolean dof = false;
            Point3D node = new Point3D(0, 0, 0);
            Vector3D direction = new Vector3D(0, 0, 0);

            foreach (var item in v)
            {
                List<String> list = SplitLine(item);

                if (list.Count > 0)
                {
                    String tag = list[0];

                    if (tag == DatabaseValue.HiddenString(148))
                    {
                        Single x, y, z;
                        if (!ParseEndPoint(s, list, out x, out y, out z, out _))
                        {
                            return false;
                        }
                        node = new Point3D(x, y, z);
                        found = true;
                    }
                    else if (tag == DatabaseValue.HiddenString(156))
                    {
                        direction = ParseDirection(s, list[1]);
                        dof = true;
                    }
                }
            }

            if (!found)
            {
                return false;
            }

            // Only the node is resolved here. FinalizeModel later ties the restraint to an element
            // or splits a pipe at this node.
            Node node1 = FindOrCreateNode(s, node);

            if (dof)
            {
                LinearRestraint res = new LinearRestraint();
                res.Node = node1;
                res.LCS = CoordinateSystem.Global;
                res.Direction = direction;
                res.Type = LinearRestraintType.Translational;
                res.Level = String.Empty;
                s.Restraints.Add(res);
            }
            else
            {
                Anchor res = new Anchor();
                res.Node = node1;
                res.LCS = CoordinateSystem.Global;
                res.Level = String.Empty;
                s.Restraints.Add(res);
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ReadTee(Model s, List<String> v)
        {
            Boolean left = true;
            Point3D node1 = new Point3D(0, 0, 0);
            Point3D node2 = new Point3D(0, 0, 0);
            Point3D node3 = new Point3D(0, 0, 0);
            Point3D node4 = new Point3D(0, 0, 0);
            Point3D branch = new Point3D(0, 0, 0);

            Boolean leftbool = false;
            Boolean rightbool = false;
            Boolean branchbool = false;
            Boolean b4bool = false;
            Boolean b5bool = false;

            PipeSection section1 = null;
            PipeSection section2 = null;
            PipeSection section3 = null;

            Material material = null;

            Single x, y, z, bore;

            foreach (var item in v)
            {
                List<String> list = SplitLine(item);

                if (list.Count <= 0)
                {
                    continue;
                }

                String tag = list[0];

                if (tag == DatabaseValue.HiddenString(100) || tag == DatabaseValue.HiddenString(104))
                {
                    Int32 count;
                    if (!materialIds.TryGetValue(list[1], out count))
                    {
                        continue;
                    }

                    String materialName = String.Format(DatabaseValue.HiddenString(112), count);
                    material = ModelHelper.FindMaterial(s, materialName);
                }
                else if (tag == DatabaseValue.HiddenString(108))
                {
                    if (!ParseEndPoint(s, list, out x, out y, out z, out bore))
                    {
                        return false;
                    }

                    // The first end-point line is the left run end. Every later one overwrites the
                    // right run end, and its bore is not read.
                    if (left)
                    {
                        node1 = new Point3D(x, y, z);
                        leftbool = true;
                        section1 = FindOrCreateSection(s, bore);
                        left = false;
                    }
                    else
                    {
                        node2 = new Point3D(x, y, z);
                        rightbool = true;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(120))
                {
                    if (!ParseCoordinates(s, list, out x, out y, out z))
                    {
                        return false;
                    }
                    branch = new Point3D(x, y, z);
                    branchbool = true;
                }
                else if (tag == DatabaseValue.HiddenString(160))
                {
                    if (!ParseEndPoint(s, list, out x, out y, out z, out bore))
                    {
                        return false;
                    }
                    node3 = new Point3D(x, y, z);
                    b4bool = true;
                    section2 = FindOrCreateSection(s, bore);
                }
                else if (tag == DatabaseValue.HiddenString(164))
                {
                    if (!ParseEndPoint(s, list, out x, out y, out z, out bore))
                    {
                        return false;
                    }
                    node4 = new Point3D(x, y, z);
                    b5bool = true;
                    section3 = FindOrCreateSection(s, bore);
                }
            }

            if (material == null)
            {
                material = ModelHelper.FindMaterial(s, DatabaseValue.HiddenString(116));
            }

            // Full tee: both run ends, the centre and the first branch. Run1 goes from the left
            // end to the centre and Run2 from the centre to the right end, both with the run
            // section. The branch runs from the centre to the branch end with the branch section.
            // A second branch point, if present, is not used in this layout.
            if (leftbool & rightbool & branchbool & b4bool && section1 != null && section2 != null)
            {
                Node n1 = FindOrCreateNode(s, node1);
                Node n2 = FindOrCreateNode(s, node2);
                Node n3 = FindOrCreateNode(s, branch);
                Node n4 = FindOrCreateNode(s, node3);

                Pipe pipe1 = CreatePipe(s, n1, n3, section1, material);
                Pipe pipe2 = CreatePipe(s, n3, n2, section1, material);
                Pipe pipe3 = CreatePipe(s, n3, n4, section2, material);

                Tee tee = new Tee();
                tee.Node = n3;
                tee.Run1 = pipe1;
                tee.Run2 = pipe2;
                tee.Branch = pipe3;
                tee.Type = TeeType.WeldingTee;
                tee.Angle = ModelHelper.CalculateAngle(tee.Branch, tee.Run1, false);

                if (!s.Tees.TryGetValue(n3, out _))
                {
                    s.Tees.Add(n3, tee);
                }
            }
            else if (branchbool & b4bool & !b5bool && section1 == null && section2 != null)
            {
                Node n3 = FindOrCreateNode(s, branch);
                Node n4 = FindOrCreateNode(s, node3);

                Pipe pipe1 = null;
                Pipe pipe2 = null;

                if (n3.Elements.Count == 2 && n3.Elements[0] is Pipe && n3.Elements[1] is Pipe)
                {
                    pipe1 = (Pipe)n3.Elements[0];
                    pipe2 = (Pipe)n3.Elements[1];
                }

                Pipe pipe3 = CreatePipe(s, n3, n4, section2, material);

                if (pipe1 != null && pipe2 != null)
                {
                    Tee tee = new Tee();
                    tee.Node = n3;
                    tee.Run1 = pipe1;
                    tee.Run2 = pipe2;
                    tee.Branch = pipe3;
                    tee.Type = TeeType.WeldingTee;

                    if (tee.Run1 != null)
                    {
                        tee.Angle = ModelHelper.CalculateAngle(tee.Branch, tee.Run1, false);
                    }

                    if (!s.Tees.TryGetValue(n3, out _))
                    {
                        s.Tees.Add(n3, tee);
                    }
                }
            }
            else if (branchbool & b4bool & b5bool && section1 == null && section2 != null && section3 != null)
            {
                Node n3 = FindOrCreateNode(s, branch);
                Node n4 = FindOrCreateNode(s, node3);
                Node n5 = FindOrCreateNode(s, node4);

                CreatePipe(s, n3, n4, section2, material);
                CreatePipe(s, n3, n5, section3, material);
            }
            else if (leftbool & branchbool & b4bool & b5bool && section1 != null && section2 != null && section3 != null)
            {
                Node n1 = FindOrCreateNode(s, node1);
                Node n3 = FindOrCreateNode(s, branch);
                Node n4 = FindOrCreateNode(s, node3);
                Node n5 = FindOrCreateNode(s, node4);

                Pipe pipe3 = CreatePipe(s, n1, n3, section1, material);
                Pipe pipe1 = CreatePipe(s, n3, n4, section2, material);
                Pipe pipe2 = CreatePipe(s, n3, n5, section3, material);

                Tee tee = new Tee();
                tee.Node = n3;
                tee.Run1 = pipe1;
                tee.Run2 = pipe2;
                tee.Branch = pipe3;
                tee.Type = TeeType.WeldingTee;

                if (!s.Tees.TryGetValue(n3, out _))
                {
                    s.Tees.Add(n3, tee);
                }
            }
            else
            {
                // Any other combination fails, and ReadComponents then stops the conversion.
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ParseCoordinates(Model s, List<String> v, out Single x, out Single y, out Single z)
        {
            if (v.Count > 3)
            {
                x = Convert.ToSingle(v[1], CultureInfo.InvariantCulture);
                y = Convert.ToSingle(v[2], CultureInfo.InvariantCulture);
                z = Convert.ToSingle(v[3], CultureInfo.InvariantCulture);

                switch (coordinateUnit)
                {
                    case 1:
                        x *= 0.0254f;
                        y *= 0.0254f;
                        z *= 0.0254f;
                        break;

                    case 2:
                        x /= 1000f;
                        y /= 1000f;
                        z /= 1000f;
                        break;

                    case 3:
                        x /= 100000f;
                        y /= 100000f;
                        z /= 100000f;
                        break;
                }

                // When the model is not Z-vertical, the scaled point is rotated 90° about X by
                // Geometry.RotateX and the doubles are narrowed back to Single.
                if (!s.ZVertical)
                {
                    Double xx = 0, yy = 0, zz = 0;
                    Geometry.RotateX(x, y, z, 90, out xx, out yy, out zz);
                    x = (Single)xx;
                    y = (Single)yy;
                    z = (Single)zz;
                }

                return true;
            }

            x = y = z = 0;

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ParseEndPoint(Model s, List<String> v, out Single x, out Single y, out Single z, out Single bore)
        {
            if (v.Count <= 4 || !ParseCoordinates(s, v, out x, out y, out z))
            {
                x = y = z = bore = 0.0f;
                return false;
            }

            bore = Convert.ToSingle(v[4], CultureInfo.InvariantCulture);

            switch (boreUnit)
            {
                case 3:
                    bore /= 1000.0f;
                    break;

                case 1:
                    bore *= 0.0254f;
                    break;

                case 2:
                    bore /= 16.0f;
                    bore *= 0.0254f;
                    break;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ParseAngle(Model s, String v, out Single w)
        {
            w = Convert.ToSingle(v, CultureInfo.InvariantCulture);
            w = w / 100.0f;

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ParseRadius(Model s, String v, out Single w)
        {
            if (!Single.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out w))
            {
                w = 0.0f;
            }

            switch (boreUnit)
            {
                case 3:
                    w /= 1000;
                    break;

                case 2:
                    w /= 16.0f;
                    w = w * 0.0254f;
                    break;

                case 1:
                    w = w * 0.0254f;
                    break;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ParseWeight(Model s, String v, out Single w)
        {
            if (!Single.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out w))
            {
                w = 0.0f;
            }

            switch (weightUnit)
            {
                case 1:
                    w = w * 1.0f;
                    break;

                case 2:
                    w = w * 0.45359236f;
                    break;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ReadHeader(Model s, Int32 begin, Int32 end)
        {
            for (Int32 i = begin; i < end + 1; i++)
            {
                List<String> list = SplitLine(lines[i]);

                if (list.Count <= 0)
                {
                    continue;
                }

                String tag = list[0];

                if (tag == DatabaseValue.HiddenString(168))
                {
                    ParseLengthUnit(s, list, ref boreUnit);
                }
                else if (tag == DatabaseValue.HiddenString(172))
                {
                    ParseCoordinateUnit(s, list, ref coordinateUnit);

                    // Runs whenever the coordinate tag appears, even if ParseCoordinateUnit did
                    // not recognise the token, in which case the old code decides. Only code 1
                    // selects USA units with ZVertical false; every other code, including the
                    // default 2, selects metric with Z vertical. This has to happen before
                    // ReadComponents, because ParseCoordinates and ParseDirection read ZVertical.
                    if (coordinateUnit == 1)
                    {
                        s.Units = new Units(UNITSYSTEM.USA);
                        s.OutUnits = s.Units;
                        s.ZVertical = false;
                        tolerance = 0.01f;
                    }
                    else
                    {
                        s.Units = new Units(UNITSYSTEM.Metric);
                        s.OutUnits = s.Units;
                        s.ZVertical = true;
                        tolerance = 0.025f;
                    }
                }
                else if (tag == DatabaseValue.HiddenString(176))
                {
                    ParseLengthUnit(s, list, ref secondLengthUnit);
                }
                else if (tag == DatabaseValue.HiddenString(180))
                {
                    ParseUnitSettingA(s, list, ref unitSettingA);
                }
                else if (tag == DatabaseValue.HiddenString(184))
                {
                    ParseCoordinateUnit(s, list, ref secondCoordinateUnit);
                }
                else if (tag == DatabaseValue.HiddenString(188))
                {
                    ParseUnitSettingB(s, list, ref unitSettingB);
                }
                else if (tag == DatabaseValue.HiddenString(192))
                {
                    ParseWeightUnit(s, list, ref weightUnit);
                }
                else if (tag == DatabaseValue.HiddenString(196))
                {
                    ParseUnitSettingC(s, list, ref unitSettingC);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ReadPipelineReference(Model s, Int32 begin, Int32 end)
        {
            for (Int32 i = begin; i < end + 1; i++)
            {
                String t = lines[i];
            }
        }

        static Boolean IsTag(String tag, params Int32[] ids)
        {
            return ids.Any(id => tag == DatabaseValue.HiddenString(id));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean ReadComponents(Model s, Int32 begin, Int32 end)
        {
            List<KeyValuePair<String, List<String>>> components = new List<KeyValuePair<String, List<String>>>();
            List<String> current = null;

            for (Int32 i = begin; i < end + 1; i++)
            {
                String line = lines[i];

                Boolean indented = line.Length > 3 && line.Substring(0, 4) == DatabaseValue.HiddenString(16);

                List<String> list = SplitLine(line);

                if (list.Count <= 0)
                {
                    continue;
                }

                if (indented)
                {
                    current.Add(line);
                }
                else
                {
                    current = new List<String>();
                    // The opening line supplies only the key; the block's list holds just the
                    // prefixed lines that follow it.
                    components.Add(new KeyValuePair<String, List<String>>(list[0], current));
                }
            }

            foreach (var pair in components)
            {
                String tag = pair.Key;

                if (IsTag(tag, 200, 220, 224, 228))
                {
                    Pipe pipe = new Pipe();
                    if (!ReadPiping(s, pair.Value, pipe))
                    {
                        return false;
                    }
                    // Pipes whose DL has zero length, such as those whose two end points merged
                    // into one node, are not added to the model.
                    if (pipe.DL.Length > 0)
                    {
                        s.Elements.Add(pipe);
                    }
                }
                else if (IsTag(tag, 204, 252))
                {
                    Bend bend = new Bend();
                    if (!ReadPiping(s, pair.Value, bend))
                    {
                        return false;
                    }
                    // Bends are added without the length check that the other element kinds get.
                    s.Elements.Add(bend);
                }
                else if (IsTag(tag, 208, 232, 244, 276, 284, 292))
                {
                    // ReadTee adds its own pipes and tee to the model, so nothing is added here.
                    if (!ReadTee(s, pair.Value))
                    {
                        return false;
                    }
                }
                else if (IsTag(tag, 212, 216, 236, 260, 268, 272, 280, 288))
                {
                    Rigid rigid = new Rigid();
                    if (!ReadSimpleElement(s, pair.Value, rigid))
                    {
                        return false;
                    }
                    if (rigid.DL.Length > 0)
                    {
                        s.Elements.Add(rigid);
                    }
                }
                else if (IsTag(tag, 240, 248))
                {
                    Reducer reducer = new Reducer();
                    if (!ReadPiping(s, pair.Value, reducer))
                    {
                        return false;
                    }
                    if (reducer.DL.Length > 0)
                    {
                        s.Elements.Add(reducer);
                    }
                }
                else if (IsTag(tag, 264))
                {
                    Flange flange = new Flange();
                    if (!ReadPiping(s, pair.Value, flange))
                    {
                        return false;
                    }
                    if (flange.DL.Length > 0)
                    {
                        s.Elements.Add(flange);
                    }
                }
                else if (IsTag(tag, 256))
                {
                    Valve valve = new Valve();
                    valve.Type = ValveType.Valve;
                    if (!ReadPiping(s, pair.Value, valve))
                    {
                        return false;
                    }
                    if (valve.DL.Length > 0)
                    {
                        s.Elements.Add(valve);
                    }
                }
                else if (IsTag(tag, 296))
                {
                    if (!ReadSupport(s, pair.Value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ReadMaterials(Model s, Int32 begin, Int32 end)
        {
            Material material = null;

            materialIds = new Dictionary<String, Int32>();
            Int32 id = 100;

            for (Int32 i = begin; i < end + 1; i++)
            {
                String line = lines[i];

                Boolean on = line.Length > 3 && line.Substring(0, 4) == DatabaseValue.HiddenString(16);

                List<String> list = SplitLine(line);

                if (list.Count <= 0)
                {
                    continue;
                }

                String tag = list[0];

                if (tag == DatabaseValue.HiddenString(104))
                {
                    material = new RegularMaterial();
                    // Dictionary.Add throws ArgumentException for a key that appeared earlier in
                    // the file, and ConvertToMetal rethrows it without saving.
                    materialIds.Add(list[1], id);
                    material.Name = String.Format(DatabaseValue.HiddenString(112), id);
                    id++;
                    s.Materials.Add(material);
                }
                else if (tag == DatabaseValue.HiddenString(100))
                {
                    if (on)
                    {
                        continue;
                    }

                    material = new RegularMaterial();
                    materialIds.Add(list[1], id);
                    material.Name = String.Format(DatabaseValue.HiddenString(112), id);
                    material.Description = list[1];
                    id++;
                    s.Materials.Add(material);
                }
                else if (tag == DatabaseValue.HiddenString(132) || tag == DatabaseValue.HiddenString(140))
                {
                    String text = String.Empty;
                    for (Int32 index = 1; index < list.Count; index++)
                    {
                        text = text + list[index] + DatabaseValue.HiddenString(144);
                    }

                    // Appends the suffix string until no existing material has that description. A
                    // second material with the same label text gets one suffix, and a third gets
                    // two.
                    while (ModelHelper.FindMaterialByDescription(s, text) != null)
                    {
                        text += DatabaseValue.HiddenString(300);
                    }

                    material.Description = text;
                }
            }

            // The default name created here is the one that ReadSimpleElement, ReadPiping and
            // ReadTee look up when a component names no material.
            if (s.Materials.Count == 0)
            {
                material = new RegularMaterial();
                material.Name = DatabaseValue.HiddenString(116);
                s.Materials.Add(material);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean FinalizeModel(Model s)
        {
            // Walks backwards because restraints without a pipe are removed from the list in
            // place.
            for (Int32 i = s.Restraints.Count - 1; i >= 0; i--)
            {
                Restraint r = s.Restraints[i];

                r.AttachedElement = ModelHelper.FindAttachedElementOnNode(r.Node, CoordinateSystem.Global);

                if (r.AttachedElement != null)
                {
                    continue;
                }

                // A restraint that sits on no element end but on a pipe's span splits that pipe at
                // its node. The original keeps Node1 and now ends at the restraint, and a clone
                // runs from the restraint to the old Node2. For a pipe from (0,0,0) to (4,0,0) and
                // a restraint at (1,0,0), the original's DL becomes (1,0,0) and the clone's DL is
                // (3,0,0).
                Pipe pipe = ModelHelper.FindPipeIntersectingNode(s, r.Node);
                if (pipe == null)
                {
                    s.Restraints.Remove(r);
                    continue;
                }

                Pipe newpipe = (Pipe)pipe.ShallowClone();
                newpipe.Node1 = r.Node;
                newpipe.DL = pipe.Node2.Coor - r.Node.Coor;
                s.Elements.Add(newpipe);
                // The old end node swaps the original pipe for the clone before Node2 moves, so
                // each node's element list matches the pipes that now end there.
                pipe.Node2.Elements.Remove(pipe);
                pipe.Node2.Elements.Add(newpipe);
                pipe.Node2 = r.Node;
                pipe.DL = r.Node.Coor - pipe.Node1.Coor;
                r.Node.Elements.Add(pipe);
                r.Node.Elements.Add(newpipe);
                r.AttachedElement = pipe;
            }

            // Walks backwards again because unused materials are removed in place.
            for (Int32 i = s.Materials.Count - 1; i >= 0; i--)
            {
                Material material = s.Materials[i];
                if (!IsMaterialUsed(s, material))
                {
                    s.Materials.Remove(material);
                }
            }

            // Called only after the restraint list is final, since restraints may have been
            // removed above.
            s.CreateRestrainedNodeList();

            // This is the layer ConvertToMetal added, the only one in the model.
            Layer layer = s.Layers[0];

            foreach (Element element in s.Elements)
            {
                element.Layer = layer;
            }

            foreach (var item1 in s.Restraints)
            {
                item1.Layer = layer;
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Boolean IsMaterialUsed(Model s, Material m)
        {
            foreach (var item in s.Elements)
            {
                if (item.Material == m)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
