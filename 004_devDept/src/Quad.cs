/*
 * Holds four decimals fixed at construction and passes them, always in first-to-fourth order, to
 * three consumers: a camera state update on a drawing context, a stream writer and a formatted
 * string. WriteTo and ToString both end with the same label text that Label returns, so all three
 * forms name the same symbol.
 */
using System.IO;

internal sealed class Quad : abf
{
    public const string Symbol = "k";

    private readonly decimal first;
    private readonly decimal second;
    private readonly decimal third;
    private readonly decimal fourth;

    public Quad(decimal first, decimal second, decimal third, decimal fourth)
    {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    public string Label()
    {
        return StringTable.aaey(-1223488592);
    }

    public decimal FirstValue2()
    {
        return first;
    }

    public decimal SecondValue2()
    {
        return second;
    }

    public decimal ThirdValue2()
    {
        return third;
    }

    public decimal FourthValue2()
    {
        return fourth;
    }

    public void ApplyTo(IDrawingContext context)
    {
        // The camera state receives the four values positionally, so swapping the constructor
        // arguments changes the result directly.
        context.GetCameraState().__nc0c6cc630fc27f67305b621d(FirstValue2(), SecondValue2(), ThirdValue2(), FourthValue2());
    }

    public void WriteTo(Stream stream)
    {
        // Each of the four numbers is followed by its own bvt.vow call. The label and the closing
        // vox call come only after all four numbers.
        bvt.voy(stream, FirstValue2());
        bvt.vow(stream);
        bvt.voy(stream, SecondValue2());
        bvt.vow(stream);
        bvt.voy(stream, ThirdValue2());
        bvt.vow(stream);
        bvt.voy(stream, FourthValue2());
        bvt.vow(stream);
        bvt.vou(stream, StringTable.aaey(-1223488592), false);
        bvt.vox(stream);
    }

    public override string ToString()
    {
        return string.Format(StringTable.aaey(-1223467738), FirstValue2(), SecondValue2(), ThirdValue2(), FourthValue2(), StringTable.aaey(-1223488592));
    }
}
