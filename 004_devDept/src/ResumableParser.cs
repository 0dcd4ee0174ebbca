/*
 * Runs a small state machine, one step each time AdvanceState is called. Start reads two indices
 * from the text, CheckIfArePicked looks up both indices and stores the results in CachedLeft and
 * CachedRight, and ResolveTask keeps signalling readiness. yog is cleared at the start of every
 * call and set true only after a lookup succeeds or once ResolveTask is reached.
 */
using System.Collections;

internal sealed class ResumableParser : cfe
{
    private int firstIndex;
    private int secondIndex;
    internal cmo CachedLeft;
    internal xd CachedRight;

    internal ResumableParser(int id, string name, string data, Hashtable table) : base(id, name, data, table)
    {
        // secondIndex stays -1 until Start parses it. The constructor then runs the first step
        // immediately.
        secondIndex = -1;
        CachedRight = null;
        AdvanceState();
    }

    internal override void AdvanceState()
    {
        yog = false;
        aml currentStep = yob;
        switch (currentStep)
        {
            default:
                return;
            case aml.Start:
                {
                    string text = yof;
                    string input = string.Empty;
                    int num = -1;
                    aau.jxj(ref text, ref input);
                    input = input.Trim();
                    // Drops the first character of each trimmed token. An empty token makes Remove
                    // throw, and a rest that is not numeric leaves the index at 0 because TryParse
                    // fails.
                    input = input.Remove(0, 1);
                    int.TryParse(input, out num);
                    firstIndex = num;
                    aau.jxj(ref text, ref input);
                    input = input.Trim();
                    input = input.Remove(0, 1);
                    int.TryParse(input, out num);
                    secondIndex = num;
                    yog = false;
                    yob = aml.CheckIfArePicked;
                    return;
                }
            case aml.CheckIfArePicked:
                {
                    // A lookup result of the wrong type becomes null through as, so that side
                    // counts as not found. Finding only one of the two sides still moves the
                    // machine to ResolveTask.
                    CachedLeft = (object)yop(firstIndex, yoh) as cmo;
                    if (CachedLeft != null)
                    {
                        yog = true;
                        yob = aml.ResolveTask;
                    }
                    CachedRight = (object)yop(secondIndex, yoh) as xd;
                    if (CachedRight != null)
                    {
                        yog = true;
                        yob = aml.ResolveTask;
                        return;
                    }
                    break;
                }
            case aml.ResolveTask:
                yog = true;
                break;
        }
    }
}
