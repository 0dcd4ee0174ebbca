/*
 * Lists the review data categories, with None at -1 and the others numbered from 0 to 17, and
 * declares a global-namespace class holding a static dictionary from string to int.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Revision
{
    public enum ReviewDataType
    {
        None = -1
        , NodesCoordinates = 0
        , LumpedMasses = 1
        , Elements = 2
        , Sections = 3
        , Materials = 4
        , LocalCoordinates = 5
        , EndConditions = 6
        , Tees = 7
        , Restraints = 8
        , Specifications = 9
        , Sif = 10
        , StressOnOff = 11
        , NodeLinks = 12
        , Soils = 13
        , PipingCodes = 14
        , RoomTemperatures = 15
        , DesignConditions = 16
        , Measure = 17
    }
}

internal class ReviewLookup
{
    /// <summary>
    /// Not assigned in this class, so it stays null until some other code sets it.
    /// </summary>
    internal static Dictionary<string, int> ReviewCodes;
}
