/*
 * Holds fixed startup settings and a cen registration that pairs a StringTable key with
 * UpdateBounds as its callback. The registration is created once, during static initialization of
 * the class.
 */
using System;

internal static class StartupHooks {
    public static readonly byte StepCount = 4;

    public static readonly byte? OptionalLevel = null;

    private static readonly bool firstFlag = true;

    private static readonly bool secondFlag = true;

    private static readonly cen registration = new cen(StringTable.aaey(-1223477210), new Action<aoe>(UpdateBounds));

    public static bool GetFirstFlag()
    {
        return firstFlag;
    }

    public static bool GetSecondFlag()
    {
        return secondFlag;
    }

    public static cen GetRegistration()
    {
        return registration;
    }

    public static void UpdateBounds(aoe target)
    {
        // When nql is true, the position becomes (0, offset) through nqu. Otherwise the current x
        // is kept and y moves by offset, so (4, 10) with offset 2.5 becomes (4, 12.5), which is
        // stored by nqq and also passed to nqn().lel. In both branches zuf on nqr runs last.
        double offset = target.nqr().zuc();
        if (target.nql())
        {
            target.nqu(new bfi(0.0, offset));
        }
        else
        {
            bfi current = target.nqp();
            double y = current.rut() + offset;
            current = target.nqp();
            double x = current.rus();
            target.nqq(new bfi(x, y));
            target.nqn().lel(x, y);
        }
        target.nqr().zuf();
    }
}
