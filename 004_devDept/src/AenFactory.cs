/*
 * Fills an aen object from one decoded command and its list of values. Create makes an empty aen
 * and hands it, with the source and the text list, to the inherited wrg, which then calls
 * Populate. Populate switches on the command's code byte; for code 12 it switches again on a
 * second option byte. Each case reads one or more entries through the inherited readers wri, wrj,
 * wrk, wrl or wrn and passes the result to a single aen setter. Cases that take several values
 * remove entries from the front, so the caller's list changes. Codes or options without a case
 * leave the target as it was, with no error.
 */
using System;
using System.Collections.Generic;

internal sealed class AenFactory : caw<aen, aen>
{
    public AenFactory()
    {
    }

    public override aen Create(bot source, IReadOnlyList<string> texts)
    {
        aen result = new aen();
        wrg(result, source, texts);
        return result;
    }

    protected override void Populate(aen target, List<cax> values, cay command, IReadOnlyList<string> texts)
    {
        cax first;
        decimal[] numbers;
        // The main code chooses the setter. Only code 12 leads to the nested switch, and any code
        // not listed reaches default and returns.
        byte code = command.wru();
        byte? option;
        switch (code)
        {
            case 0:
                target.kwh(wri(values, texts));
                return;
            case 1:
                target.kwj(wri(values, texts));
                return;
            case 2:
                target.kwn(wri(values, texts));
                return;
            case 3:
                target.kwp(wri(values, texts));
                return;
            case 4:
                target.kwr(wri(values, texts));
                return;
            case 5:
                target.kxl(wrj(values));
                return;
            case 12:
                // For code 12 a missing option byte is an error rather than a no-op, so the nested
                // switch never reads Value from an empty byte?.
                option = command.wrv();
                if (!option.HasValue)
                {
                    throw new InvalidOperationException(StringTable.aaey(-1223485300));
                }
                option = command.wrv();
                switch (option.Value)
                {
                    case 0:
                        target.kwl(wri(values, texts));
                        return;
                    case 1:
                        // Options 1 to 5 and 8 index values[0] directly, so an empty list throws
                        // ArgumentOutOfRangeException. Code 13 below checks for that case instead.
                        first = values[0];
                        // The flag is true only when the first number is exactly 1. Values such as
                        // 0, 2 or 1.5 give false.
                        target.kwt(first.wrr() == decimal.One);
                        return;
                    case 2:
                        first = values[0];
                        target.kwv(first.wrr());
                        return;
                    case 3:
                        first = values[0];
                        target.kwx(first.wrr());
                        return;
                    case 4:
                        first = values[0];
                        target.kwz(first.wrr());
                        return;
                    case 5:
                        first = values[0];
                        target.kxb(first.wrr());
                        return;
                    case 6:
                        target.kxd((qd)wrl(values, 2));
                        return;
                    case 7:
                        // Only arrays of 4 or 6 numbers are accepted, and both lengths go to the
                        // same bby.rap call. Any other length, including 0, throws.
                        numbers = wrk(values);
                        if (numbers.Length == 4)
                        {
                            target.kxf(bby.rap(numbers));
                            return;
                        }
                        if (numbers.Length == 6)
                        {
                            target.kxf(bby.rap(numbers));
                            return;
                        }
                        throw new InvalidOperationException(string.Format(StringTable.aaey(-1223485242), numbers));
                    case 8:
                        first = values[0];
                        target.kxh(first.wrr());
                        return;
                    case 20:
                        target.kxx(wrl(values, 0));
                        return;
                    case 21:
                        target.kxz(wri(values, texts));
                        return;
                    case 22:
                        target.kyb(wri(values, texts));
                        return;
                    case 23:
                        target.kyd(wrn(values));
                        return;
                    case 30:
                        {
                            // Reads three values in order and drops the first list entry after
                            // each of the first two reads, so the next read starts at the
                            // following entry. For example, values [g, v, 3] give group g, value v
                            // and repeat 3.
                            string group = wri(values, texts);
                            values.RemoveAt(0);
                            string value = wri(values, texts);
                            values.RemoveAt(0);
                            int repeat = wrl(values, 0);
                            // The new entry is appended to the target's existing kyg collection
                            // rather than replacing it, and kyf is set to true afterwards.
                            agg entries = target.kyg();
                            cht entry = new cht();
                            entry.zgy(group);
                            entry.zha(value);
                            entry.zhc(repeat);
                            entries.lhx(entry);
                            target.kyf(true);
                            return;
                        }
                    case 31:
                        target.kyg().lhz(wrl(values, 0));
                        return;
                    case 32:
                        target.kyg().lib(wrl(values, 0));
                        return;
                    case 33:
                        target.kyg().lid(wrl(values, 0));
                        return;
                    case 34:
                        target.kyg().lif(wrl(values, 0));
                        return;
                    case 35:
                        target.kyg().lih(wrl(values, 0));
                        return;
                    case 36:
                        target.kyg().lij(wrl(values, 0));
                        return;
                    case 37:
                        target.kyg().lil(wrl(values, 0));
                        return;
                    case 38:
                        target.kyg().lin(wri(values, texts));
                        return;
                    default:
                        return;
                }
            case 13:
                {
                    decimal amount;
                    // An empty value list gives an amount of zero instead of failing.
                    if (values.Count <= 0)
                    {
                        amount = decimal.Zero;
                    }
                    else
                    {
                        first = values[0];
                        amount = first.wrr();
                    }
                    target.kxj(amount);
                    return;
                }
            case 14:
                target.kxn(wrk(values));
                return;
            case 15:
                target.kxp(wrl(values, 0));
                return;
            case 16:
                target.kxr(wrl(values, 0));
                return;
            case 17:
                target.kxv(wrl(values, 0));
                return;
            case 18:
                {
                    // Reads two ints, removing the first entry between the reads, so values [2, 7]
                    // give aen.aeo(2, 7).
                    int fromIndex = wrl(values, 0);
                    values.RemoveAt(0);
                    int toIndex = wrl(values, 0);
                    target.kxt(new aen.aeo(fromIndex, toIndex));
                    return;
                }
            default:
                return;
        }
    }
}
