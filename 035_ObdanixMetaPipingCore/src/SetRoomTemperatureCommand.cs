/*
 * Sets one room temperature on a list of elements and restores each element's former value on
 * Undo. The old values are kept in a list parallel to a copy of the caller's list.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Core
{
    public class SetRoomTemperatureCommand : BaseCommand
    {
        private List<Element> elements;
        private List<double?> oldRoomTemperatures;
        private double? roomTemperature;

        public SetRoomTemperatureCommand(Model aConceptionModel, double? aRoomTemperature,
            List<Element> aElements) : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;

            // The value is nullable, so null can be set and restored like any other value. Unlike
            // the design condition and piping code commands, this command rebuilds nothing in the
            // model afterwards.
            roomTemperature = aRoomTemperature;
            elements = new List<Element>(aElements);
            oldRoomTemperatures = new List<double?>();

            foreach (var element in elements)
            {
                oldRoomTemperatures.Add(element.RoomTemperature);
            }
        }

        public override void Redo()
        {
            foreach (var element in elements)
            {
                element.RoomTemperature = roomTemperature;
            }
        }

        public override void Undo()
        {
            for (int loop = 0; loop < elements.Count; loop++)
            {
                elements[loop].RoomTemperature = oldRoomTemperatures[loop];
            }
        }
    }
}
