/*
 * Holds two solver helpers. MergeWithDefaults builds a per-element dictionary from explicit values
 * plus a default. AddLinkSupport adds a generated centre node at nodeTube2's position and fixes it
 * rigidly to nodeTube1. It then joins that node to nodeTube2 through contacts and a spring. It
 * writes into the shared _solvedModel and advances the shared _nextNodeNumber counter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Aster.Core.Messages;
using Obdanix.Helper;
using Obdanix.SDK.AppSettings;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<T, U> MergeWithDefaults<T, U>(List<T> elemList, Dictionary<T, U> dict1, Dictionary<T, U> dictToSet, U defFrom, U defTo) where U : IEquivalent
        {
            if (dict1 != null)
            {
                if (dictToSet == null)
                    dictToSet = new Dictionary<T, U>();

                // Add throws if dictToSet already holds one of dict1's keys, so a passed-in target
                // must not overlap dict1.
                foreach (var kv in dict1)
                    dictToSet.Add(kv.Key, kv.Value);
            }

            // When dict1 and dictToSet are both null and defaults apply, dictToSet is created
            // before the default pass below.
            if (!(defFrom == null && defTo == null))
            {
                // Defaults are skipped only when both are non-null and equivalent; if exactly one
                // is null the pass still runs and may store a null defFrom.
                if (!(defFrom != null && defTo != null && defFrom.IsEquivalent(defTo)))
                {
                    if (dictToSet == null)
                        dictToSet = new Dictionary<T, U>();
                    foreach (var el in elemList)
                    {
                        // Elements with an explicit value in dict1 keep it; every other element
                        // gets defFrom, overwriting any entry already in dictToSet.
                        if (dict1 == null || !dict1.ContainsKey(el))
                            dictToSet[el] = defFrom;
                    }
                }
            }
            // Can be null when dict1 is null, no default pass ran and no target was passed in.
            return dictToSet;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddLinkSupport(Obdanix.MetaPiping.Core.Node nodeTube1, Obdanix.MetaPiping.Core.Node nodeTube2, Obdanix.MetaPiping.Core.Material material, Vector3D[] vs, double kx, double ky, double kz, double krx, double kry, double krz, bool isConponent)
        {
            var nodeCenter = new Obdanix.MetaPiping.Core.Node();
            // The shared counter gives each generated node a distinct number per call.
            nodeCenter.Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++);
            nodeCenter.IsGenerated = true;
            nodeCenter.Coor = nodeTube2.Coor;
            _solvedModel.Nodes.Add(nodeCenter);

            var rigid = new Obdanix.MetaPiping.Core.Rigid(-1, nodeTube1, nodeCenter, (nodeCenter.Coor - nodeTube1.Coor), material, new Vector3D(0d, 0d, 0d), 1d / 1000d, 0);
            _solvedModel.Elements.Add(rigid);

            // x flips the sign of each contact's direction vector when isConponent is set.
            double x = 1;
            if (isConponent)
                x = -1;

            // A negative stiffness becomes a contact with the positive value and is then zeroed so
            // the spring skips it, e.g. kx = -500 gives contact stiffness 500 and kx = 0.
            if (kx < 0)
            {
                var uContact = new Obdanix.MetaPiping.Core.Contact(-1, nodeCenter, nodeTube2, vs[2], material, x * vs[0], 1d / 1000d) { Stiffness = -kx };
                _solvedModel.Elements.Add(uContact);
                kx = 0;
            }
            if (ky < 0)
            {
                var vContact = new Obdanix.MetaPiping.Core.Contact(-1, nodeCenter, nodeTube2, vs[0], material, x * vs[1], 1d / 1000d) { Stiffness = -ky };
                _solvedModel.Elements.Add(vContact);
                ky = 0;
            }
            if (kz < 0)
            {
                var wContact = new Obdanix.MetaPiping.Core.Contact(-1, nodeCenter, nodeTube2, vs[1], material, x * vs[2], 1d / 1000d) { Stiffness = -kz };
                _solvedModel.Elements.Add(wContact);
                kz = 0;
            }

            // Rotational stiffnesses are never turned into contacts, so they reach only this
            // spring; vs must hold at least three vectors.
            if (kx > 0 || ky > 0 || kz > 0 || krx > 0 || kry > 0 || krz > 0)
            {
                var spring = new Obdanix.MetaPiping.Core.Spring(-1, nodeCenter, nodeTube2, vs[0], material, vs[2], 0.001) { Kx = kx, Ky = ky, Kz = kz, Krx = krx, Kry = kry, Krz = krz };
                _solvedModel.Elements.Add(spring);
            }
        }
    }
}
