/*
 * Renders one or more sections as an indented text document. Each section lists its curves
 * (optionally), its geometry entries and its converted labels, and labels nest groups, text blocks
 * and segments. Every entry carries a rectangle from FormatBounds. Element numbers combine the
 * current section number with per-kind counters kept in instance fields. These counters only ever
 * increase, so numbering continues across sections and across Render calls on the same writer. The
 * header names the runtime types of both collaborators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TextReportWriter : cie
{
    private readonly IBatchConverter converter;
    private readonly IItemExpander expander;
    /// <summary>
    /// scale multiplies every coordinate and section size before rounding, and indent is repeated
    /// once per nesting level.
    /// </summary>
    private readonly double scale;
    private readonly string indent;
    /// <summary>
    /// Curves with bounds and labels share itemCount, and expanded curve points share pointCount
    /// with collapsed curves. Numbers of these kinds therefore interleave rather than restarting
    /// per kind.
    /// </summary>
    private int sectionCount;
    private int itemCount;
    private int segmentCount;
    private int textCount;
    private int pointCount;
    private int groupCount;
    private int geometryCount;

    public TextReportWriter(IItemExpander expander, IBatchConverter converter, double scale = 1d, string indent = "\t")
    {
        this.expander = expander;
        this.converter = converter;
        this.scale = scale;
        this.indent = indent;
    }

    public string Render(alx sections, bool includeCurves, bool appendFooter)
    {
        string text = BuildHeader() + indent + StringTable.aaey(-1223500012);
        // sections is read by 1-based position: loop index i fetches ncl(i + 1) for i from 0 to
        // nci() - 1.
        for (int i = 0; i < sections.nci(); i++)
        {
            bya section = sections.ncl(i + 1);
            text = text + FormatSection(section, includeCurves, StringTable.aaey(-1223500785)) + StringTable.aaey(-1223540805);
        }
        if (appendFooter)
        {
            text = text + indent + indent + StringTable.aaey(-1223499934);
        }
        text = text + indent + StringTable.aaey(-1223499942);
        // The leading text is placed before the wrapped body, so WrapDocument's prefix and suffix
        // enclose the header, sections and footer but not that first piece.
        text = StringTable.aaey(-1223500120) + WrapDocument(text);
        return text;
    }

    public string Render(bya section)
    {
        // This shortcut omits curves and the footer and uses the same default category text as the
        // multi-section Render.
        return Render(section, false, StringTable.aaey(-1223500785), false);
    }

    public string Render(bya section, bool includeCurves, string category, bool appendFooter)
    {
        string text = BuildHeader() + indent + StringTable.aaey(-1223500012);
        text = text + FormatSection(section, includeCurves, category) + StringTable.aaey(-1223540805);
        if (appendFooter)
        {
            text = text + indent + indent + StringTable.aaey(-1223499934);
        }
        text = text + indent + StringTable.aaey(-1223499942);
        text = StringTable.aaey(-1223500120) + WrapDocument(text);
        return text;
    }

    private string BuildHeader()
    {
        return indent + StringTable.aaey(-1223500271) + indent + indent + StringTable.aaey(-1223500257) + indent + indent + StringTable.aaey(-1223500170) + indent + indent + StringTable.aaey(-1223483006) + converter.GetType().Name + StringTable.aaey(-1223555363) + expander.GetType().Name + StringTable.aaey(-1223482902) + indent + indent + StringTable.aaey(-1223482890) + indent + StringTable.aaey(-1223483034);
    }

    private string WrapDocument(string body)
    {
        return StringTable.aaey(-1223483019) + body + StringTable.aaey(-1223483264);
    }

    private string Indent(int depth)
    {
        string text = string.Empty;
        for (int i = 0; i < depth; i++)
        {
            text += indent;
        }
        return text;
    }

    private string FormatSection(bya section, bool includeCurves, string category)
    {
        sectionCount++;
        // Section entries sit at depth 2 and their direct children at depth 3. Label groups, text
        // blocks and segments each nest one level deeper.
        int depth = 2;
        string[] parts = new string[12];
        parts[0] = Indent(depth);
        parts[1] = StringTable.aaey(-1223483249);
        parts[2] = section.vyt().ToString();
        parts[3] = StringTable.aaey(-1223483147);
        parts[4] = category;
        parts[5] = StringTable.aaey(-1223483188);
        // Section sizes vza and vzb are scaled and rounded but not clamped, unlike FormatBounds.
        // vzb is also passed down as the height used to flip child coordinates.
        parts[6] = ((int)Math.Round(section.vza() * scale)).ToString();
        parts[7] = StringTable.aaey(-1223544992);
        parts[8] = ((int)Math.Round(section.vzb() * scale)).ToString();
        parts[9] = StringTable.aaey(-1223483169);
        parts[10] = (section.vyt() - 1).ToString();
        parts[11] = StringTable.aaey(-1223483344);
        string text = string.Concat(parts);
        if (includeCurves)
        {
            // Curves are walked only when includeCurves is set, and always in expanded form.
            foreach (bor curve in section.aocl.vzo())
            {
                text = text + StringTable.aaey(-1223540805) + FormatCurve(curve, section.vzb(), true, depth + 1);
            }
        }
        foreach (IGeometryData geometry in section.vzj())
        {
            text = text + StringTable.aaey(-1223540805) + FormatGeometry(geometry, section.vzb(), depth + 1);
        }
        IEnumerable<bba> items = section.vzh(expander);
        // Labels are converted only when the expander yields at least one item, so an empty
        // sequence adds no label entries.
        if (items.Count() > 0)
        {
            foreach (aej label in converter.ConvertAll(items))
            {
                text = text + StringTable.aaey(-1223540805) + FormatLabel(label, section.vzb(), depth + 1);
            }
        }
        text = text + StringTable.aaey(-1223540805) + Indent(depth) + StringTable.aaey(-1223483335);
        return text;
    }

    private string FormatCurve(bor curve, double height, bool expand, int depth)
    {
        // A null curve adds nothing, and so does a curve whose tub() has no value. In expanded
        // form, points whose les() has no value are skipped without using up a number.
        if (curve == null)
        {
            return string.Empty;
        }
        string text = string.Empty;
        if (expand)
        {
            aqk? bounds = curve.tub();
            if (bounds.HasValue)
            {
                itemCount++;
                text = text + Indent(depth) + StringTable.aaey(-1223483386) + sectionCount.ToString() + StringTable.aaey(-1223556289) + itemCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(bounds.Value, height) + StringTable.aaey(-1223483266);
                foreach (afq point in curve)
                {
                    aqk? pointBounds = point.les();
                    if (pointBounds.HasValue)
                    {
                        pointCount++;
                        text = text + Indent(depth + 1) + StringTable.aaey(-1223483320) + sectionCount.ToString() + StringTable.aaey(-1223556289) + pointCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(pointBounds.Value, height) + StringTable.aaey(-1223482902);
                    }
                }
                text = text + Indent(depth) + StringTable.aaey(-1223483335);
            }
        }
        else
        {
            // The collapsed form writes the whole curve as a single point entry and increments
            // pointCount, not itemCount.
            aqk? bounds = curve.tub();
            if (bounds.HasValue)
            {
                pointCount++;
                text = text + Indent(depth) + StringTable.aaey(-1223483320) + sectionCount.ToString() + StringTable.aaey(-1223556289) + pointCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(bounds.Value, height) + StringTable.aaey(-1223482439);
            }
        }
        return text;
    }

    private string FormatGeometry(IGeometryData geometry, double height, int depth)
    {
        geometryCount++;
        aqk bounds = geometry.GetExtents();
        return Indent(depth) + StringTable.aaey(-1223482492) + sectionCount.ToString() + StringTable.aaey(-1223556289) + geometryCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(bounds, height) + StringTable.aaey(-1223482439);
    }

    private string FormatLabel(aej label, double height, int depth)
    {
        itemCount++;
        // One label increments itemCount here and groupCount in FormatLabelGroup. The label and
        // its only group both take their bounds from label.kuo().
        return Indent(depth) + StringTable.aaey(-1223483386) + sectionCount.ToString() + StringTable.aaey(-1223556289) + itemCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(label.kuo(), height) + StringTable.aaey(-1223483344) + FormatLabelGroup(label, height, depth + 1) + StringTable.aaey(-1223540805) + Indent(depth) + StringTable.aaey(-1223483335);
    }

    private string FormatLabelGroup(aej label, double height, int depth)
    {
        groupCount++;
        string text = StringTable.aaey(-1223540805) + Indent(depth) + StringTable.aaey(-1223482387) + sectionCount.ToString() + StringTable.aaey(-1223556289) + groupCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(label.kuo(), height) + StringTable.aaey(-1223483344);
        foreach (ajg block in label.kup())
        {
            text = text + StringTable.aaey(-1223540805) + FormatTextBlock(block, height, depth + 1);
        }
        text = text + StringTable.aaey(-1223540805) + Indent(depth) + StringTable.aaey(-1223482417);
        return text;
    }

    private string FormatTextBlock(ajg block, double height, int depth)
    {
        textCount++;
        // The offset written for each text block is always 0.
        double offset = 0d;
        string text = Indent(depth) + StringTable.aaey(-1223482406) + sectionCount.ToString() + StringTable.aaey(-1223556289) + textCount.ToString() + StringTable.aaey(-1223483282) + FormatBounds(block.mcv(), height) + StringTable.aaey(-1223482623) + offset.ToString() + StringTable.aaey(-1223482605);
        foreach (bba segment in block.mcw())
        {
            text = text + StringTable.aaey(-1223540805) + FormatSegment(segment, height, depth + 1);
        }
        text = text + StringTable.aaey(-1223540805) + Indent(depth) + StringTable.aaey(-1223482594);
        return text;
    }

    private string FormatSegment(bba segment, double height, int depth)
    {
        segmentCount++;
        string[] parts = new string[9];
        parts[0] = Indent(depth);
        parts[1] = StringTable.aaey(-1223482516);
        parts[2] = sectionCount.ToString();
        parts[3] = StringTable.aaey(-1223556289);
        parts[4] = segmentCount.ToString();
        parts[5] = StringTable.aaey(-1223483282);
        parts[6] = FormatBounds(segment.qut(), height);
        parts[7] = StringTable.aaey(-1223482540);
        parts[8] = GetSegmentWeight(segment).ToString();
        string text = string.Concat(parts);
        text = text + StringTable.aaey(-1223482715) + segment.quu();
        // The vnd value is written only when the first quv entry exists and differs from exactly
        // 1.
        if (segment.quv().Count > 0 && segment.quv()[0].vnd() != 1d)
        {
            text = text + StringTable.aaey(-1223482699) + segment.quv()[0].vnd().ToString();
        }
        text += StringTable.aaey(-1223548320);
        text = text + StringTable.aaey(-1223482746) + segment.qur() + StringTable.aaey(-1223482738);
        return text;
    }

    private int GetSegmentWeight(bba segment)
    {
        // Every segment gets a weight of 100, and the segment itself is not read.
        return 100;
    }

    /// <summary>
    /// Flips y against height and scales the result. For example, with height 100 and scale 2, okv
    /// = 30 gives top 140, while okx = 110 gives -20, which is written as 0 because each coordinate
    /// below zero is clamped. Math.Round uses banker's rounding, so 2.5 becomes 2.
    /// </summary>
    private string FormatBounds(aqk bounds, double height)
    {
        int left = (int)Math.Round(bounds.oku() * scale);
        int top = (int)Math.Round((height - bounds.okv()) * scale);
        int right = (int)Math.Round(bounds.okw() * scale);
        int bottom = (int)Math.Round((height - bounds.okx()) * scale);
        string[] parts = new string[8];
        parts[0] = StringTable.aaey(-1223482723);
        parts[1] = ((left > 0) ? left : 0).ToString();
        parts[2] = StringTable.aaey(-1223544992);
        parts[3] = ((top > 0) ? top : 0).ToString();
        parts[4] = StringTable.aaey(-1223544992);
        parts[5] = ((right > 0) ? right : 0).ToString();
        parts[6] = StringTable.aaey(-1223544992);
        parts[7] = ((bottom > 0) ? bottom : 0).ToString();
        return string.Concat(parts);
    }
}
