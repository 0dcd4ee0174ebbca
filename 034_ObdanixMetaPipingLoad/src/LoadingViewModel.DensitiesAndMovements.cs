/*
 * Edits, tabulates and draws the loads of the current static case for the selected objects:
 * content densities on elements, movements on restraints, and distributed loads. The create and
 * remove methods wrap the current selection in a GenericLoadCommand and queue it on the command
 * controller. ShowSelectedMovement and ShowSelectedDistributed use FindSharedLoad to fill
 * m_SharedLoad and _SharedLoadLine. CreateDensity and CreateMovement then read those two fields,
 * so the show step has to run first. UpdateLoadingPageMovement fills the grid with one row per
 * group of matching movements and sets _MaxMovement; DrawMovements draws scaled arrows and labels.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        #region Methods

        /// <summary>
        /// Returns with no command when the new density is equivalent to the shared load found for
        /// the selection, so submitting the value already shown changes nothing. Every selected
        /// object must be an Element, or the Cast fails with InvalidCastException when ToList
        /// enumerates it.
        /// </summary>
        public void CreateDensity(ContentDensity aDensity)
        {
            if (m_SharedLoad != null &&
                aDensity.IsEquivalent(m_SharedLoad))
                return;

            // Gives the new density the line found with the shared load.
            aDensity.Line = this._SharedLoadLine;

            commandController.AddCommand(
                new GenericLoadCommand<Element, ContentDensity>(
                    model,
                    _SelectionController.selectedList.Cast<Element>().ToList(),
                    model.StaticCases[currentCase].ContentDensities,
                    aDensity
                    ));
        }

        /// <summary>
        /// Builds the same command as CreateDensity, but with null in place of a density.
        /// </summary>
        public void RemoveDensity()
        {
            commandController.AddCommand(
                new GenericLoadCommand<Element, ContentDensity>(
                    model,
                    _SelectionController.selectedList.Cast<Element>().ToList(),
                    model.StaticCases[currentCase].ContentDensities, null));
        }

        private void ShowSelectedMovement()
        {
            movementPage.SetTitleDescription($"Movement ({_SelectionController.selectedList.Count})");

            // The result is kept in m_SharedLoad so that CreateMovement can compare against it
            // later.
            m_SharedLoad = FindSharedLoad(
                _SelectionController.selectedList.Cast<Restraint>().ToList(),
                model.StaticCases[currentCase].RestraintMovements,
                out _SharedLoadLine);

            // When m_SharedLoad is null, the cast passes null on to the page.
            movementPage.SetMovement((RestraintMovement)m_SharedLoad);
        }

        /// <summary>
        /// Clears the grid and rebuilds it: the columns are bound to Name, F1 to F6 and Text, and
        /// there is one row per group of restraints whose movements match.
        /// </summary>
        public void UpdateLoadingPageMovement()
        {
            string rotationUnit = "Rotation";

            string moveUnit = string.Format(
                "Movement [{0}]", model.Units.GetUnitLabel(UNIT.Length));

            _LoadingPage.ClearDataGrid();

            _LoadingPage.AddColumn(
                "Name", "Name", 50, "");

            _LoadingPage.AddColumn(
                "X (Global)" + moveUnit, "F1", 50, "");
            _LoadingPage.AddColumn(
                "Y (Global)" + moveUnit, "F2", 50, "");
            _LoadingPage.AddColumn(
                "Z (Global)" + moveUnit, "F3", 50, "");

            _LoadingPage.AddColumn(
                "X (Rotation)" + rotationUnit, "F4", 50, "");
            _LoadingPage.AddColumn(
                "Y (Rotation)" + rotationUnit, "F5", 50, "");
            _LoadingPage.AddColumn(
                "Z (Rotation)" + rotationUnit, "F6", 50, "");

            _LoadingPage.AddColumn(
                "Local", "Text", 50, "");

            List<LoadRow<Restraint, RestraintMovement>> rows =
                new List<LoadRow<Restraint, RestraintMovement>>();

            // Restraints with matching movements share one grid row: a row is reused when
            // MovementRowFinder's predicate matches a row already collected, and the restraint is added
            // to it.
            foreach (var pair in model.StaticCases[currentCase].RestraintMovements)
            {
                LoadRow<Restraint, RestraintMovement> row = null;
                Restraint restraint = pair.Key;
                MovementRowFinder finder = new MovementRowFinder();
                finder.movement = pair.Value;
                // List.Find returns the first collected row that satisfies the predicate, or null
                // when no row does.
                row = rows.Find(finder.HoldsSameLoad);
                if (row == null)
                {
                    row = new LoadRow<Restraint, RestraintMovement>();
                    row.m_Objects.Add(restraint);
                    // The row takes its name and value from the first restraint in its group.
                    row.Name = restraint.Node.Name;
                    rows.Add(row);
                    row.m_Value = finder.movement;
                }
                else
                    row.m_Objects.Add(restraint);
            }

            // Divides by the unit multiplier to give display units; for example, with a multiplier
            // of 1000, a stored translation of 2500 shows as 2.5.
            double translationUnitMultiplier = 1.0 / model.Units.GetUnitMultiplier(
                        UNIT.Length);
            // Rotations are shown as stored, without unit conversion.
            double rotationUnitMultiplier = 1.0;

            // _MaxMovement becomes the larger of every rotation length times 1000 and every
            // translation length in display units. For example, a rotation of (0.002, 0, 0) gives
            // 2, and a 2500 translation with a multiplier of 1000 gives 2.5, so the result is 2.5.
            _MaxMovement = 0;
            foreach (var row in rows)
            {
                _MaxMovement = Math.Max(_MaxMovement, row.m_Value.Rotation.Length * 1000);

                // Only the first and last node names are shown: restraints at N1, N2 and N3 give
                // the name "N1 or N3".
                if (row.m_Objects.Count > 1)
                    row.Name = row.Name + " or " +
                        row.m_Objects.Last().Node.Name;

                if (row.m_Value.Local)
                {
                    row.Text = "Local";

                }
                else
                {
                    row.Text = "";
                }

                row.F1 = row.m_Value.Translation.X * translationUnitMultiplier;
                row.F2 = row.m_Value.Translation.Y * translationUnitMultiplier;
                row.F3 = row.m_Value.Translation.Z * translationUnitMultiplier;

                row.F4 = row.m_Value.Rotation.X * rotationUnitMultiplier;
                row.F5 = row.m_Value.Rotation.Y * rotationUnitMultiplier;
                row.F6 = row.m_Value.Rotation.Z * rotationUnitMultiplier;
                _LoadingPage.dataGrid.Items.Add(row);
                _MaxMovement = Math.Max(_MaxMovement, row.m_Value.Translation.Length * translationUnitMultiplier);
            }
        }

        /// <summary>
        /// Follows the same pattern as CreateDensity, for restraints: it returns early on an
        /// equivalent shared load and stamps _SharedLoadLine on the movement. Every selected object
        /// must be a Restraint.
        /// </summary>
        public void CreateMovement(RestraintMovement aMovement)
        {
            if (m_SharedLoad != null &&
                aMovement.IsEquivalent(m_SharedLoad))
                return;

            aMovement.Line = this._SharedLoadLine;

            commandController.AddCommand(
                new GenericLoadCommand<Restraint, RestraintMovement>(
                    model,
                    _SelectionController.selectedList.Cast<Restraint>().ToList(),
                    model.StaticCases[currentCase].RestraintMovements,
                    aMovement));
        }

        /// <summary>
        /// Uses the movement map, and null in place of a movement.
        /// </summary>
        public void RemoveMovement()
        {
            commandController.AddCommand(
                new GenericLoadCommand<Restraint, RestraintMovement>(
                    model,
                    _SelectionController.selectedList.Cast<Restraint>().ToList(),
                    model.StaticCases[currentCase].RestraintMovements, null));
        }

        /// <summary>
        /// Draws each movement in the current case at its node. loadFactor converts a stored
        /// translation to display units and multiplies it by _MovementScale. Rotations are scaled
        /// by 1000 times _MovementScale, which matches the factor of 1000 used for _MaxMovement.
        /// </summary>
        private void DrawMovements()
        {
            double loadFactor = _MovementScale / model.Units.GetUnitMultiplier(
                        UNIT.Length);

            double resizeFactor = 1000 * _MovementScale;

            foreach (var pair in model.StaticCases[currentCase].RestraintMovements)
            {
                Vector3D localZ = new Vector3D();
                Vector3D localY = new Vector3D();
                Vector3D localX = new Vector3D();

                var node = pair.Key.Node;

                var trans = pair.Value.Translation;

                var rot = pair.Value.Rotation;

                // A local movement stores its components along the node's local axes, so each
                // vector is rebuilt in global coordinates as the sum of its components times the
                // axes.
                if (pair.Value.Local)
                {
                    model.GetLocalAxesAtNode(node, out localX, out localY, out localZ);

                    trans = trans.X * localX + trans.Y * localY + trans.Z * localZ;

                    rot = rot.X * localX + rot.Y * localY + rot.Z * localZ;
                }

                // The arrow runs from the scaled, displaced point back to the node.
                _DrawController.DrawArrowOverlay(
                    node.Coor.X + trans.X * loadFactor,
                    node.Coor.Y + trans.Y * loadFactor,
                    node.Coor.Z + trans.Z * loadFactor,
                    node.Coor.X,
                    node.Coor.Y,
                    node.Coor.Z,
                    System.Drawing.Color.Chocolate, 3, 0.25
                    );

                // Rotation is drawn as a double arrow with its own scale, so it does not overlap
                // the translation arrow unless the directions and sizes coincide.
                _DrawController.DrawDoubleArrowOverlay(
                    node.Coor.X + rot.X * resizeFactor,
                    node.Coor.Y + rot.Y * resizeFactor,
                    node.Coor.Z + rot.Z * resizeFactor,
                    node.Coor.X,
                    node.Coor.Y,
                    node.Coor.Z,
                    System.Drawing.Color.Chocolate, 3, 0.25
                    );

                // The label is drawn only for a non-zero translation. It shows the length
                // converted to display units, rounded to three decimals, followed by the length
                // unit label.
                if (trans.LengthSquared > 0)
                {
                    _DrawController.DrawTextOverlay(
                        node.Coor.X + trans.X * loadFactor,
                        node.Coor.Y + trans.Y * loadFactor,
                        node.Coor.Z + trans.Z * loadFactor,
                        System.Math.Round(trans.Length / model.Units.GetUnitMultiplier(
                    UNIT.Length), 3).ToString() + model.Units.GetUnitLabel(
                    UNIT.Length),
                   10.0f,
                        System.Drawing.Color.Chocolate,
                        10, 10
                        );

                }

                // The rotation label shows the stored length rounded to three decimals, followed
                // by the label of UNIT.Moment.
                if (rot.LengthSquared > 0)
                {
                    _DrawController.DrawTextOverlay(
                      node.Coor.X + rot.X * resizeFactor,
                      node.Coor.Y + rot.Y * resizeFactor,
                      node.Coor.Z + rot.Z * resizeFactor,
                      System.Math.Round(rot.Length, 3).ToString() + model.Units.GetUnitLabel(
                    UNIT.Moment),
                      10.0f,
                      System.Drawing.Color.Chocolate,
                      10, 10
                      );
                }

            }
        }

        /// <summary>
        /// Unlike the movement version, this passes the case's DefaultDistributedLoad to
        /// FindSharedLoad.
        /// </summary>
        private void ShowSelectedDistributed()
        {
            distributedPage.SetTitleDescription($"Distributed ({_SelectionController.selectedList.Count})");
            var staticCase = model.StaticCases[currentCase];

            m_SharedLoad = FindSharedLoad(
                _SelectionController.selectedList.Cast<Element>().ToList(),
                staticCase.DistributedLoads,
                out _SharedLoadLine,
                staticCase.DefaultDistributedLoad);

            // The page also receives the case's DistributedLoadType along with the shared load,
            // which may be null.
            distributedPage.SetDistributed((DistributedLoad)m_SharedLoad, staticCase.DistributedLoadType);
        }
        #endregion
    }
}
