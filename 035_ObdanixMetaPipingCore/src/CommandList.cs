/*
 * A named List of BaseCommand that adds no members of its own.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class CommandList : List<BaseCommand>
    {
    }
}
