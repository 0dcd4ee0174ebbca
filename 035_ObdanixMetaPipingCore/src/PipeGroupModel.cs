/*
 * Keeps a list of pipe records that share one denomination string (DN). Pipes arrive by copying
 * another group, by importing a PipeSection converted out of MKS units, or through AddPipe. They
 * are found by PN name or by their three dimensions. Copying relies on PipeModel.Clone and value
 * lookups rely on PipeModel.Equal. Every member assumes Pipes is non-null; the constructor sets it
 * that way, but the setter allows it to be replaced.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    // Класс является контейнером для одного диаметра
    // содержит массив с трубами для этого диаметра
    public class PipeGroupModel
    {
        /// <summary>
        /// Starts with an empty list so the lookup and add methods work before any pipe exists.
        /// </summary>
        public PipeGroupModel(string aDN)
        {
            DN = aDN;
            Pipes = new List<PipeModel>();
        }

        // Properies
        private string _dn;
        public string DN
        {
            get { return _dn; }
            set { _dn = value; }
        }

        private List<PipeModel> _pipes;
        public List<PipeModel> Pipes
        {
            get { return _pipes; }
            set { _pipes = value; }
        }

        // Static method

        // Build denomination
        public static string BuildDenomination(double aDiameter, int aDecimalNumber = 4)
        {
            // Rounds to aDecimalNumber places before formatting, so small conversion noise does
            // not reach the text. For example, 114.300049 with the default 4 becomes 114.3 before
            // it is handed to the format.
            return string.Format(AnnotationInterpreter.HiddenString(6908), Math.Round(aDiameter, aDecimalNumber));
        }

        // Clone Object
        public void Clone(PipeGroupModel source)
        {
            DN = source.DN;
            // Replaces the contents instead of merging them. Each copy is built with the group's
            // DN, and PipeModel.Clone overwrites that DN only when the source pipe's DN is
            // non-null. A pipe with a null DN therefore ends up carrying the group's DN.
            Pipes.Clear();
            foreach (var item in source.Pipes)
            {
                PipeModel pipeModel = new PipeModel("", DN);
                pipeModel.Clone(item);
                Pipes.Add(pipeModel);
            }
        }

        // Clone Object
        public void Clone(Model aModel, PipeSection source)
        {
            // When PrepareIssuer(1744) returns true, the group is left untouched.
            if (AnnotationInterpreter.PrepareIssuer(1744))
                return;

            double diameter = aModel.Units.ConvertFromMKS(UNIT.Diameter, source.Diameter);
            double thickness = aModel.Units.ConvertFromMKS(UNIT.Diameter, source.Thickness);
            double linearMass = aModel.Units.ConvertFromMKS(UNIT.LinearMass, source.LinearMass);

            // If a pipe already matches all three converted values, nothing changes, not even DN,
            // so repeating the same import adds nothing.
            PipeModel pipeModel = GetPipeModelByDimensions(diameter, thickness, linearMass);
            if (pipeModel != null)
                return;

            // The whole group's DN is reset from the imported diameter, while pipes already in the
            // list keep the DN they were built with. The new pipe's PN is formatted from the
            // thickness alone.
            DN = BuildDenomination(diameter, 4);
            pipeModel = new PipeModel(string.Format(AnnotationInterpreter.HiddenString(6912), thickness), DN);
            Pipes.Add(pipeModel);
            pipeModel.OutsideDiameter = diameter;
            pipeModel.Thickness = thickness;
            pipeModel.LinearMass = linearMass;
        }

        // Add pipe
        public PipeModel AddPipe()
        {
            // The new pipe takes the first pipe's outside diameter so the group stays on one size,
            // or 0.0 when the group is empty. Its PN is empty, and its thickness and mass stay 0.
            double diameter = 0.0;
            if (Pipes.Count > 0)
            {
                diameter = Pipes[0].OutsideDiameter;
            }

            PipeModel pipeModel = new PipeModel("", DN);
            pipeModel.OutsideDiameter = diameter;
            Pipes.Add(pipeModel);
            return pipeModel;
        }

        // Add pipe
        public PipeModel AddPipe(string aPN, string aDN, double aDiameter, double aThickness, double aLinearMass)
        {
            // No check is made for an existing PN or matching dimensions, so duplicates can be
            // added.
            PipeModel pipeModel = new PipeModel(aPN, aDN);
            pipeModel.OutsideDiameter = aDiameter;
            pipeModel.Thickness = aThickness;
            pipeModel.LinearMass = aLinearMass;
            Pipes.Add(pipeModel);
            return pipeModel;
        }

        // Get pipeModel
        public PipeModel GetPipeModelByName(string aPN)
        {
            // Returns the first pipe whose PN matches by ordinal comparison, or null. If names are
            // duplicated, later pipes with that name are never returned.
            foreach (var item in Pipes)
            {
                if (item.PN == aPN)
                    return item;
            }

            return null;
        }

        // Get pipeModel
        public PipeModel GetPipeModelByDimensions(double aDiameter, double aThickness, double aLinearMass)
        {
            // All three values must pass Compare.Equal with 0.0001, and the first such pipe is
            // returned. PipeModel.Equal, which PipeModelExists(PipeModel) uses, passes 0.001
            // instead.
            foreach (var item in Pipes)
            {
                if (!Obdanix.Helper.Compare.Equal(item.OutsideDiameter, aDiameter, 0.0001))
                    continue;
                if (!Obdanix.Helper.Compare.Equal(item.Thickness, aThickness, 0.0001))
                    continue;
                if (!Obdanix.Helper.Compare.Equal(item.LinearMass, aLinearMass, 0.0001))
                    continue;
                return item;
            }

            return null;
        }

        // Pipe Model exists
        public bool PipeModelExists(string aPN)
        {
            foreach (var item in Pipes)
            {
                if (item.PN == aPN)
                    return true;
            }

            return false;
        }

        // Delete Pipe
        public void DeletePipe(PipeModel aPipe)
        {
            Pipes.Remove(aPipe);
        }

        // Get first model
        public string GetFirstModelPN()
        {
            // Returns an empty string, not null, when the group has no pipes.
            string result = "";
            if (Pipes.Count > 0)
            {
                result = Pipes[0].PN;
            }
            return result;
        }

        // Equal
        public bool Equal(PipeGroupModel other, bool checkName = false)
        {
            // Pipe contents are not compared, only the counts. Two groups each holding two
            // different pipes are equal when checkName is false.
            if (checkName && DN != other.DN)
                return false;

            return Pipes.Count == other.Pipes.Count;
        }

        // Pipe Model exists
        public bool PipeModelExists(PipeModel aPipe)
        {
            foreach (var item in Pipes)
            {
                // Compares dimensions only and ignores PN and DN, so a pipe with another name but
                // the same sizes counts as present.
                if (item.Equal(aPipe, false))
                    return true;
            }

            return false;
        }

        // Get name list
        public List<string> GetPipeNameList()
        {
            List<string> list = new List<string>();
            foreach (var item in Pipes)
            {
                list.Add(item.PN);
            }

            return list;
        }
    }
}
