/*
 * Holds a post-processing definition built on a pipe model: output settings, flange code settings,
 * selected nodes, restraints, elements and flanges, load-case groups, materials and rating curves.
 * It is saved and loaded as a nested dictionary: GetProperties builds one for the serializer, and
 * SetProperties rebuilds the objects from one, with each child item reading and writing its own
 * entries. ImportPOSTR reads a card-based POST.R text file in two passes. The first pass collects
 * cards and merges continuation lines through AddCardFields. The second interprets each card,
 * looking up node and element names in Model and converting values to MKS. Problems go into a list
 * the caller supplies instead of being thrown, and the order of cards in the file matters.
 */
namespace Obdanix.PostProcessing
{
    using Obdanix.MetaPiping.Core;
    using Obdanix.SDK;
    using Obdanix.SDK.Services.File;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;

    /// <summary>UI data for a PostModel object.</summary>
    public class PostModel
    {
        /// <summary>
        /// An empty definition on the given pipe model.
        /// </summary>
        public PostModel(Model aModel)
        {
            // Model must not be null, because saving, loading and importing all read its Version,
            // Units, Nodes or Elements.
            Model = aModel;
            Name = "";
            Title = "";
            Memo = "";
            // A blank character means no flange code; GetProperties leaves it out of the map and
            // SetProperties falls back to it.
            FlangeCode = ' ';
            // All lists start empty rather than null, so serializing with Select and appending on
            // load or import work on a fresh object.
            Materials = new List<Material>();
            RatingCurves = new List<RatingCurve>();
            Nodes = new List<PostNode>();
            Restraints = new List<PostRestraint>();
            Elements = new List<PostElement>();
            Flanges = new List<PostFlange>();
            Groups = new List<PostGroup>();
        }

        /// <summary>Pipe model.</summary>
        public Model Model;

        /// <summary>Model name.</summary>
        public string Name;

        /// <summary>Model title.</summary>
        public string Title;

        /// <summary>Model memo.</summary>
        public string Memo;

        /// <summary>Flag to process all restraints in the model.</summary>
        public bool ProcessAllRestraints;

        /// <summary>Flag to output restraint reactions in local coordinates.</summary>
        public bool OutputReactionsInLCS;

        /// <summary>Flag to output displaced coordinates.</summary>
        public bool OutputDisplacedCoordinates;

        /// <summary>Flange code.</summary>
        public char FlangeCode;

        /// <summary>Edition of the flange code.</summary>
        public int FlangeEdition;

        /// <summary>Method of the flange code.</summary>
        public int FlangeMethod;

        /// <summary>List of material properties.</summary>
        public List<Material> Materials;

        /// <summary>List of rating curves.</summary>
        public List<RatingCurve> RatingCurves;

        /// <summary>List of node points.</summary>
        public List<PostNode> Nodes;

        /// <summary>List of node points with restraints.</summary>
        public List<PostRestraint> Restraints;

        /// <summary>List of elements.</summary>
        public List<PostElement> Elements;

        /// <summary>List of flanges.</summary>
        public List<PostFlange> Flanges;

        /// <summary>List of groups.</summary>
        public List<PostGroup> Groups;

        /// <summary>Creates a mapping dictionary from the PostModel contents.</summary>
        /// <returns>The mapping dictionary.</returns>
        private Dictionary<string, object> GetProperties()
        {
            // Optional settings are written only when they differ from the defaults SetProperties
            // falls back to, so saving and loading keeps the same values.
            Dictionary<string, object> m = new Dictionary<string, object>();
            // The version of the current model code is stamped into every saved map; SetProperties
            // compares it with Model.Version on load and passes it down to each child item.
            m.Add("FileVersion", Model.Version);
            m.Add("Name", Name);
            if (!string.IsNullOrEmpty(Title))
            {
                m.Add("Title", Title);
            }

            if (!string.IsNullOrEmpty(Memo))
            {
                m.Add("Memo", Memo);
            }

            if (ProcessAllRestraints)
            {
                // OutputReactionsInLCS is written only inside this branch. A true value is
                // therefore lost on save unless ProcessAllRestraints is also true.
                m.Add("ProcessAllRestraints", ProcessAllRestraints);
                if (OutputReactionsInLCS)
                {
                    m.Add("OutputReactionsInLCS", OutputReactionsInLCS);
                }
            }

            if (OutputDisplacedCoordinates)
            {
                m.Add("OutputDisplacedCoordinates", OutputDisplacedCoordinates);
            }

            if (FlangeCode != ' ')
            {
                m.Add("FlangeCode", FlangeCode);
            }

            if (FlangeEdition != 0)
            {
                m.Add("FlangeEdition", FlangeEdition);
            }

            if (FlangeMethod != 0)
            {
                m.Add("FlangeMethod", FlangeMethod);
            }

            // Materials go through GetMaterialProperties so the pipe model is passed along. The
            // other lists serialize themselves with no extra context.
            m.Add("Materials", Materials.Select(GetMaterialProperties).ToList());
            m.Add("RatingCurves", RatingCurves.Select(r => r.GetProperties()).ToList());
            m.Add("Nodes", Nodes.Select(p => p.GetProperties()).ToList());
            m.Add("Restraints", Restraints.Select(p => p.GetProperties()).ToList());
            m.Add("Elements", Elements.Select(p => p.GetProperties()).ToList());
            m.Add("Flanges", Flanges.Select(p => p.GetProperties()).ToList());
            m.Add("Groups", Groups.Select(p => p.GetProperties()).ToList());
            return m;
        }

        /// <summary>Initializes the contents from a mapping dictionary.</summary>
        /// <param name="map">The mapping dictionary.</param>
        private void SetProperties(Dictionary<string, object> map)
        {
            object o;
            // FileVersion and Name must be present, since they are read by indexer; a missing key
            // throws KeyNotFoundException.
            int fv = (int)map["FileVersion"];
            if (fv > Model.Version)
            {
                // A newer file only triggers a warning box, and loading then goes on with the same
                // map.
                MessageBox.Show($"Warning: Load incompatible file version '({fv}' (maximum is {Model.Version})");
            }

            Name = (string)map["Name"];
            Title = map.TryGetValue("Title", out o) ? (string)o : "";
            Memo = map.TryGetValue("Memo", out o) ? (string)o : "";
            // The three flags depend only on whether the key exists, not on its value. This
            // matches GetProperties, which writes them only when they are true.
            ProcessAllRestraints = map.ContainsKey("ProcessAllRestraints");
            OutputReactionsInLCS = map.ContainsKey("OutputReactionsInLCS");
            OutputDisplacedCoordinates = map.ContainsKey("OutputDisplacedCoordinates");
            // The flange code is expected back as a string, and its first character is used; a
            // stored empty string would throw here.
            FlangeCode = map.TryGetValue("FlangeCode", out o) ? ((string)o)[0] : ' ';
            FlangeEdition = map.TryGetValue("FlangeEdition", out o) ? (int)o : 0;
            FlangeMethod = map.TryGetValue("FlangeMethod", out o) ? (int)o : 0;
            // Every list key is read by indexer and cast to List<object> of dictionaries. Items
            // are appended, so loading into an object that already has entries keeps the old ones
            // as well.
            foreach (Dictionary<string, object> m in (List<object>)map["Materials"])
            {
                RegularMaterial mt = new RegularMaterial();
                // Materials are built before the other lists and receive Model. Rating curves,
                // nodes, restraints, elements, flanges and groups receive this PostModel, together
                // with the file version.
                mt.SetProperties(m, Model, fv);
                Materials.Add(mt);
            }

            foreach (Dictionary<string, object> m in (List<object>)map["RatingCurves"])
            {
                RatingCurve rc = new RatingCurve();
                rc.SetProperties(m, this, fv);
                RatingCurves.Add(rc);
            }

            foreach (Dictionary<string, object> m in (List<object>)map["Nodes"])
            {
                PostNode pn = new PostNode();
                pn.SetProperties(m, this, fv);
                // An entry whose SetProperties leaves Node null is dropped without any message.
                // The same holds for restraints, elements with a null Element and flanges with a
                // null Flange, while groups are always kept.
                if (pn.Node != null)
                {
                    Nodes.Add(pn);
                }
            }

            foreach (Dictionary<string, object> m in (List<object>)map["Restraints"])
            {
                PostRestraint pr = new PostRestraint();
                pr.SetProperties(m, this, fv);
                if (pr.Node != null)
                {
                    Restraints.Add(pr);
                }
            }

            foreach (Dictionary<string, object> m in (List<object>)map["Elements"])
            {
                PostElement pe = new PostElement();
                pe.SetProperties(m, this, fv);
                if (pe.Element != null)
                {
                    Elements.Add(pe);
                }
            }

            foreach (Dictionary<string, object> m in (List<object>)map["Flanges"])
            {
                PostFlange pf = new PostFlange();
                pf.SetProperties(m, this, fv);
                if (pf.Flange != null)
                {
                    Flanges.Add(pf);
                }
            }

            foreach (Dictionary<string, object> m in (List<object>)map["Groups"])
            {
                PostGroup pg = new PostGroup();
                pg.SetProperties(m, this, fv);
                Groups.Add(pg);
            }
        }

        /// <summary>Deserializaes the contents of the PostModel object from a XML file.</summary>
        /// <param name="aFilename">File name.</param>
        public void LoadFromFile(string aFilename)
        {
            // The serializer returns the whole file as one dictionary, and SetProperties does all
            // the interpretation.
            Dictionary<string, object> m = new ObdanixSerializer(aFilename).Deserialize();
            SetProperties(m);
        }

        /// <summary>Saves the PostModel contents into an XML file.</summary>
        /// <param name="aFilename">The filename.</param>
        public void SaveToFile(string aFilename)
        {
            new ObdanixSerializer(aFilename).Serialize(GetProperties());
            return;
        }

        /// <summary>Initializes the contents from a TRIFLEX POST.R file.</summary>
        /// <param name="aFilename">The POST.R file name.</param>
        /// <param name="errors">The output error string list.</param>
        /// <returns>True for succeessful read.</returns>
        public bool ImportPOSTR(string aFilename, List<string> errors)
        {
            StreamReader sr = null;
            try
            {
                // Only a failure to open the file makes the method return false. Every later
                // problem is logged to errors, and the method still returns true.
                sr = new StreamReader(aFilename);
            }
            catch (Exception)
            {
                errors.Add("ERROR: Unable to open TRIFLEX POST File ->" + aFilename);
                return false;
            }

            // Current contents are cleared before reading. OutputDisplacedCoordinates is not reset
            // here, so it keeps its earlier value.
            Name = "";
            Title = "";
            Memo = "";
            ProcessAllRestraints = false;
            OutputReactionsInLCS = false;
            FlangeCode = ' ';
            FlangeEdition = 0;
            FlangeMethod = 0;
            Materials.Clear();
            RatingCurves.Clear();
            Nodes.Clear();
            Restraints.Clear();
            Elements.Clear();
            Flanges.Clear();
            Groups.Clear();
            // n counts every physical line, blank and comment lines included, so BaseLine and the
            // error messages point at real file lines.
            int n = 0;
            List<FreCard> cards = new List<FreCard>();
            FreCard c = null;
            Units u = Model.Units;
            char f = 'D';
            // First pass: each line becomes a new card, is merged into the current card as an FPRM
            // continuation, or is handled at once as a title or memo line.
            while (true)
            {
                string s = sr.ReadLine();
                if (s == null)
                {
                    break;
                }

                ++n;
                string sd = s.TrimEnd();
                int sn = sd.Length;
                if (sn == 0)
                {
                    continue;
                }

                // After the trailing trim, a non-empty line always has a non-blank character. A
                // line whose first non-blank character is '*' is a comment.
                if (sd.TrimStart()[0] == '*')
                {
                    continue;
                }

                if (sn < 4)
                {
                    errors.Add($"Error at baseline {n}: the card length has to be greater than 3.");
                    continue;
                }

                // The card code is the first four characters, made uppercase. Field parsing in
                // AddCardFields starts right after them, at index 4.
                string code = sd.Substring(0, 4).ToUpper();
                if (code == "END*")
                {
                    break;
                }
                else if (code == "FTIL")
                {
                    if (sd.Length > 5)
                    {
                        // The title is taken from index 5 on, which skips the four-character code
                        // and one separator character.
                        this.Title = sd.Substring(5);
                    }
                }
                else if (code == "FLAB" || code == "FMEM" || code == "FMET")
                {
                    if (sd.Length > 5)
                    {
                        // Each memo line is appended with a leading newline, so an imported Memo
                        // that has text always starts with "\n". These lines do not close the
                        // current card, so an FPRM after them still extends the card before.
                        this.Memo += "\n" + sd.Substring(5);
                    }
                }
                else if (code == "FPRM")
                {
                    if (c is null)
                    {
                        errors.Add($"Error at baseline {n}: continuation card without a preceding card.");
                        continue;
                    }

                    AddCardFields(c, sd, errors);
                }
                else
                {
                    // A new card code closes the previous card. The last card is added after the
                    // loop, because no further code arrives to close it.
                    if (c is object)
                    {
                        cards.Add(c);
                    }

                    c = new FreCard(code, n);
                    AddCardFields(c, sd, errors);
                }
            }

            sr.Close();
            if (c is object)
            {
                cards.Add(c);
            }

            // Units and the analysis flag start from the model defaults again. An OPTN card
            // replaces them only for the cards that follow it, so lengths, temperatures and
            // pressures on earlier cards use the model's units.
            u = Model.Units;
            f = 'D';
            for (int i = 0; i < cards.Count; i++)
            {
                c = cards[i];
                // Group-detail cards change the last group in the list. Without a preceding FGST
                // there is no such group, so they are rejected here.
                if ((c.Name == "GSET" || c.Name == "GLAB" || c.Name == "GMEM") && this.Groups.Count == 0)
                {
                    errors.Add($"No group defined before card '{c.Name}'; {c.BaseLine}.");
                    continue;
                }

                switch (c.Name)
                {
                    case "OPTN":
                        // The ANLY character is kept for the end of the import, where it decides
                        // whether reactions are reported in local coordinates if nothing was
                        // selected.
                        f = c.GetChar("ANLY", ' ');
                        this.FlangeCode = c.GetChar("FLCD", ' ');
                        this.FlangeEdition = c.GetInteger("ED", 0);
                        this.FlangeMethod = c.GetInteger("METH", 0);
                        u = new Units((UNITSYSTEM)c.GetInteger("UNITS", 0));
                        break;

                    case "SAVN":
                        string pr = c.GetString("MN");
                        Node node = this.Model.Nodes.Find(nd => nd.Name == pr);
                        if (node is null)
                        {
                            errors.Add($"Unknown Node Number = {pr}; {c.BaseLine}.");
                            continue;
                        }

                        char sc = c.GetChar("ANLY", ' ');
                        // A restraint counts as local when its ANLY character is 'L' or 'D', the
                        // same rule used for OutputReactionsInLCS at the end.
                        this.Restraints.Add(new PostRestraint() { Node = node, Local = sc == 'L' || sc == 'D', Title = c.GetString("MEMO") });
                        break;

                    case "SAVE":
                        pr = c.GetString("MN");
                        node = this.Model.Nodes.Find(nd => nd.Name == pr);
                        if (node is null)
                        {
                            errors.Add($"Unknown Node Number = {pr}; {c.BaseLine}.");
                            continue;
                        }

                        this.Nodes.Add(new PostNode() { Node = node, Title = c.GetString("MEMO") });
                        break;

                    case "FTYP":
                        string pi = c.GetString("PI");
                        string pj = c.GetString("PJ");
                        int ex = 1;
                        // The element is first searched with PI as Node1 and PJ as Node2, which
                        // gives Extremity 1. If it is found only the other way round, Extremity is
                        // 0. For example, PI=20 PJ=10 on an element from 10 to 20 gives Extremity
                        // 0.
                        Element element = this.Model.Elements.Find(el => el.Node1.Name == pi && el.Node2.Name == pj);
                        if (element is null)
                        {
                            ex = 0;
                            element = this.Model.Elements.Find(el => el.Node1.Name == pj && el.Node2.Name == pi);
                        }

                        if (element is null)
                        {
                            errors.Add($"Element not found: Upstream Node {pi}, Downstream Node {pj} ({c.BaseLine})");
                            continue;
                        }

                        this.Elements.Add(new PostElement() { Element = element, Extremity = ex, Title = c.GetString("MEMO") });
                        break;

                    case "FGST":
                        int number = c.GetInteger("MN", 0);
                        if (number <= 0)
                        {
                            errors.Add($"Invalid Group Number ({c.BaseLine}).");
                            continue;
                        }

                        int[] gr = new int[20];
                        double[] mu = new double[20];
                        int t = 0;
                        // Each field with a C or D prefix fills a group-number slot, and each with
                        // an F or G prefix fills a multiplier slot. The position of the second
                        // character in "12345678910" gives the index, and D or G adds 10. For
                        // example, C3 goes to slot 2 and D3 to slot 12, with multipliers F3 and G3
                        // in the same slots.
                        foreach (FreField ff in c.Fields)
                        {
                            int ip = "12345678910".IndexOf(ff.Name[1]);
                            if (ip != -1)
                            {
                                if (ff.Name[0] == 'C' || ff.Name[0] == 'D')
                                {
                                    // t counts every C or D field, including one whose value does
                                    // not parse and is stored as 0. Such a field counts as an
                                    // insert here but is skipped when slots are compacted.
                                    t++;
                                    int.TryParse(ff.Value, out int j0);
                                    if (ff.Name[0] == 'D')
                                    {
                                        ip += 10;
                                    }

                                    gr[ip] = j0;
                                }
                                else if (ff.Name[0] == 'F' || ff.Name[0] == 'G')
                                {
                                    double.TryParse(ff.Value, out double d);
                                    if (ff.Name[0] == 'G')
                                    {
                                        ip += 10;
                                    }

                                    mu[ip] = d;
                                }
                            }
                        }

                        if (t == 0)
                        {
                            errors.Add($"Group does not have any insert ({c.BaseLine}).");
                            continue;
                        }

                        // Going over six inserts is only reported. The group is still created, and
                        // it keeps the first six nonzero slots.
                        if (t > 6)
                        {
                            errors.Add($"Group lists more than 6 inserts ({c.BaseLine}).");
                        }

                        PostGroup group = new PostGroup();
                        group.Number = number;
                        group.DisableOutput = c.GetInteger("OPTION", 0) == 1;
                        group.Groups = new int[6];
                        group.Multipliers = new double[6];
                        t = 0;
                        // Nonzero group numbers are packed in slot order into the six-entry
                        // arrays, each with the multiplier from the same slot. For example, C1=5
                        // and D2=7 fill slots 0 and 11 and give Groups {5,7,0,0,0,0}.
                        for (int j = 0; j < 20; j++)
                        {
                            if (gr[j] != 0)
                            {
                                group.Groups[t] = gr[j];
                                group.Multipliers[t] = mu[j];
                                if (++t >= 6)
                                {
                                    break;
                                }
                            }
                        }

                        int method = c.GetInteger("METH", 0);
                        // Method 1 is reported as unsupported and replaced with 2 before the cast
                        // to GroupCombinationMethod.
                        if (method == 1)
                        {
                            errors.Add($"Group with Combination Method = ROOT MIN is not supported ({c.BaseLine})");
                            method = 2;
                        }

                        group.Method = (GroupCombinationMethod)method;
                        group.Title = c.GetString("MEMO");
                        group.RefCase = c.GetInteger("CASE", 0);
                        group.Level = c.GetChar("PER", ' ');
                        // AddLines starts empty, so GSET, GLAB and GMEM cards that follow can
                        // append to it.
                        group.AddLines = "";
                        this.Groups.Add(group);
                        break;

                    case "GSET":
                        // GSET, GLAB and GMEM attach to the most recent group; such cards with no
                        // FGST card before them are rejected before the switch.
                        this.Groups[this.Groups.Count - 1].AddLines += "EUR=NAN\n";
                        break;

                    case "GLAB":
                        this.Groups[this.Groups.Count - 1].AddLines += "ENA=NAN\n";
                        break;

                    case "GMEM":
                        this.Groups[this.Groups.Count - 1].AddLines += "END=NAN\n";
                        break;

                    case "FTMP":
                        RatingCurve rating = new RatingCurve();
                        rating.Name = c.GetString("FLCD");
                        rating.Title = c.GetString("MEMO");
                        rating.Values = new SortedList<double, double>();
                        double temp = double.NaN;
                        // Fields are read in card order. Each TEMP sets the current temperature,
                        // and each following FAC is stored under it. A FAC before any TEMP is
                        // stored under NaN, and a repeated temperature overwrites the earlier
                        // factor in the SortedList.
                        foreach (FreField ff in c.Fields)
                        {
                            if (ff.Name == "TEMP")
                            {
                                temp = u.ConvertTemperatureToMKS(ff.Value);
                            }
                            else if (ff.Name == "FAC")
                            {
                                rating.Values[temp] = u.ConvertToMKS(UNIT.Dimensionless, ff.Value);
                            }
                        }

                        this.RatingCurves.Add(rating);
                        break;

                    case "FMAT":
                        RegularMaterial m = new RegularMaterial();
                        m.Name = c.GetString("FLCD");
                        char mt = c.GetChar("TRGT", ' ');
                        // Only a TRGT of 'B' makes a bolting material; any other value, including
                        // a missing one, gives piping.
                        m.Target = mt == 'B' ? MaterialTarget.Bolting : MaterialTarget.Piping;
                        m.Description = c.GetString("MEMO");
                        temp = double.NaN;
                        // As with rating curves, each modulus or stress value is converted as a
                        // pressure and stored at the last temperature seen.
                        foreach (FreField ff in c.Fields)
                        {
                            if (ff.Name == "TEMP")
                            {
                                temp = u.ConvertTemperatureToMKS(ff.Value);
                            }
                            else if (ff.Name == "EMOD")
                            {
                                m.SetProperty("EMOD", u.ConvertToMKS(UNIT.Pressure, ff.Value), temp, 0.0);
                            }
                            else if (ff.Name == "EYLD" || ff.Name == "EOUT")
                            {
                                m.SetProperty(ff.Name, u.ConvertToMKS(UNIT.Pressure, ff.Value), temp, 0.0);
                            }
                        }

                        this.Materials.Add(m);
                        break;

                    case "FFLN":
                        pi = c.GetString("PI");
                        pj = c.GetString("PJ");
                        // Unlike FTYP, the flange element is matched in either node order, and no
                        // extremity is recorded.
                        element = this.Model.Elements.Find(el => (el.Node1.Name == pi && el.Node2.Name == pj) || (el.Node1.Name == pj && el.Node2.Name == pi));
                        if (element is null)
                        {
                            errors.Add($"Element not found: Node {pi}, From Node {pj} ({c.BaseLine})");
                            continue;
                        }

                        if (!(element is Flange flange))
                        {
                            errors.Add($"Element is not a Flange: Node {pi}, Node {pj} ({c.BaseLine})");
                            continue;
                        }

                        PostFlange pf = new PostFlange();
                        pf.Flange = flange;
                        pf.Title = c.GetString("MEMO");
                        if (c.Fields.Any(fd => fd.Name == "FLCD"))
                        {
                            // The FLCD presence check only logs a message. The value is still used
                            // below to pick the rating curve.
                            errors.Add($"FLCD = Rating Curve not supported for flange type. ({c.BaseLine})");
                        }

                        string rc = c.GetString("FLCD");
                        if (rc == "")
                        {
                            // With no FLCD name, the first rating curve imported so far is used,
                            // or none at all. A name that does not match any curve also leaves
                            // Rating null, because Find returns null.
                            pf.Rating = this.RatingCurves.Count == 0 ? null : this.RatingCurves[0];
                        }
                        else
                        {
                            pf.Rating = this.RatingCurves.Find(r => r.Name == rc);
                        }

                        int styp = c.GetInteger("TYPE", 0);
                        // TYPE values 1 to 4 map to FlangeType values 0 to 3. Any other value
                        // leaves Type at the default of a new PostFlange.
                        if (styp >= 1 && styp <= 4)
                        {
                            pf.Type = (FlangeType)(styp - 1);
                        }

                        pf.PipeIsNeck = false;
                        pf.PipeInsideDiameter = false;
                        pf.ChangedAfterTest = false;
                        string mf = c.GetString("MATF");
                        if (mf == "")
                        {
                            // Flange and bolt material defaults take the first material with the
                            // matching target, or null if there is none. Only materials from FMAT
                            // cards read before this flange can be found, so those cards have to
                            // come first.
                            if (this.Materials.Count != 0)
                            {
                                pf.FlangeMaterial = this.Materials.Find(mat => mat.Target == MaterialTarget.Piping);
                            }
                        }
                        else
                        {
                            pf.FlangeMaterial = this.Materials.Find(mat => mat.Name == mf);
                        }

                        string mn = c.GetString("MATN");
                        if (mn == "")
                        {
                            // A missing MATN reuses the flange material, which may itself be null.
                            pf.NeckMaterial = pf.FlangeMaterial;
                        }
                        else
                        {
                            pf.NeckMaterial = this.Materials.Find(mat => mat.Name == mn);
                        }

                        string mb = c.GetString("MATB");
                        if (mb == "")
                        {
                            if (this.Materials.Count != 0)
                            {
                                pf.BoltMaterial = this.Materials.Find(mat => mat.Target == MaterialTarget.Bolting);
                            }
                        }
                        else
                        {
                            pf.BoltMaterial = this.Materials.Find(mat => mat.Name == mb);
                        }

                        pf.DG = u.ConvertToMKS(UNIT.Length, c.GetString("DG"));
                        pf.BC = u.ConvertToMKS(UNIT.Length, c.GetString("BC"));
                        pf.DR = u.ConvertToMKS(UNIT.Length, c.GetString("DR"));
                        pf.TF = u.ConvertToMKS(UNIT.Length, c.GetString("TF"));
                        pf.DH = u.ConvertToMKS(UNIT.Length, c.GetString("DH"));
                        pf.DF = u.ConvertToMKS(UNIT.Length, c.GetString("DF"));
                        pf.DI = u.ConvertToMKS(UNIT.Length, c.GetString("DI"));
                        pf.HL = u.ConvertToMKS(UNIT.Length, c.GetString("HL"));
                        // DG0 is the inside diameter plus twice the ET thickness. For example,
                        // DI=100 and ET=3 give DG0=106, in MKS length units after conversion.
                        pf.DG0 = pf.DI + 2.0 * u.ConvertToMKS(UNIT.Length, c.GetString("ET"));
                        // DG1 is set only when HL is positive. An EN of zero then falls back to
                        // DG0; otherwise DG1 is DI plus twice EN, so DI=100 and EN=5 give DG1=110.
                        if (pf.HL > 0)
                        {
                            double EN = u.ConvertToMKS(UNIT.Length, c.GetString("EN"));
                            pf.DG1 = EN == 0.0 ? pf.DG0 : pf.DI + 2.0 * EN;
                        }

                        pf.BG = u.ConvertToMKS(UNIT.Length, c.GetString("BG"));
                        pf.MG = c.GetReal("MG", 0.0, 1.0, false);
                        pf.YG = u.ConvertToMKS(UNIT.Force, c.GetString("YG"));
                        pf.MU = c.GetReal("MU", 0.0, 1.0, false);
                        pf.NB = c.GetInteger("NB", 0);
                        pf.DB = u.ConvertToMKS(UNIT.Length, c.GetString("DB"));
                        pf.AB = u.ConvertToMKS(UNIT.Area, c.GetString("AB"));
                        pf.PC = u.ConvertToMKS(UNIT.Length, c.GetString("PC"));
                        pf.DP = u.ConvertToMKS(UNIT.Length, c.GetString("DP"));
                        pf.DN = u.ConvertToMKS(UNIT.Length, c.GetString("DN"));
                        pf.BE = c.GetReal("BE", 0.0, 1.0, false);
                        pf.B1 = c.GetReal("B1", 0.0, 1.0, false);
                        pf.B2 = c.GetReal("B2", 0.0, 1.0, false);
                        pf.T1 = c.GetReal("T1", 0.0, 1.0, false);
                        pf.T2 = c.GetReal("T2", 0.0, 1.0, false);
                        this.Flanges.Add(pf);
                        break;

                    default:
                        errors.Add($"Unknown Card = '{c.Name}'; {c.BaseLine}.");
                        break;
                }
            }

            // When the file selects no nodes, restraints, elements or flanges, the import switches
            // to processing every restraint, with local reactions when the OPTN analysis flag was
            // 'L' or 'D'.
            if (Nodes.Count == 0 && Restraints.Count == 0 && Elements.Count == 0 && Flanges.Count == 0)
            {
                this.ProcessAllRestraints = true;
                this.OutputReactionsInLCS = f == 'L' || f == 'D';
            }

            return true;
        }

        /// <summary>Initializes the contents from a TRIFLEX POST.R card.</summary>
        /// <param name="card">The card.</param>
        /// <param name="cardText">The card string.</param>
        /// <param name="errors">The output error string list.</param>
        private void AddCardFields(FreCard card, string cardText, List<string> errors)
        {
            // Scanning starts after the four-character card code. Fields are separated by spaces,
            // and a '*' outside a value ends the card as a trailing comment.
            int i = 4;
            int n = cardText.Length;
            while (i < n)
            {
                if (cardText[i] == '*')
                {
                    return;
                }

                if (cardText[i] == ' ')
                {
                    i++;
                    continue;
                }

                int fs = i;
                // A field needs at least four characters (two-character name, '=' and one value
                // character) so that cardText[vi] below stays inside the string.
                if (i > n - 4)
                {
                    errors.Add($"Error: Invalid field length = {card.BaseLine}.");
                    return;
                }

                // A field is a two-character name followed by '='. A space in the second name
                // position or any other character after the name stops parsing of the rest of the
                // line.
                if (cardText[i + 1] == ' ' || cardText[i + 2] != '=')
                {
                    errors.Add($"Error: Invalid field terminator = {card.BaseLine}.");
                    return;
                }

                string fn = cardText.Substring(i, 2).ToUpper();
                int vi = fs + 3;
                char delim = ' ';
                // A value that starts with '/' runs to the next '/' and may contain spaces. Any
                // other value ends at the next space. With no closing delimiter, the value runs to
                // the end of the line.
                if (cardText[vi] == '/')
                {
                    delim = '/';
                    vi++;
                }

                // In "FTYP PI=10 PJ=20", PI gives vi=8 and ve=10, so the value is "10". PJ gives
                // vi=14 and no further space, so ve=16 and the value is "20".
                int ve = (vi < n) ? cardText.IndexOf(delim, vi) : n;
                if (ve == -1)
                {
                    ve = n;
                }

                string fv = (ve != vi) ? cardText.Substring(vi, ve - vi) : "";
                card.AddField(fn, fv);
                // Parsing continues one character past the delimiter, which skips the space or the
                // closing '/'.
                i = ve + 1;
            }
        }

        /// <summary>Creates a mapping dictionary from a Material object.</summary>
        /// <param name="m">The material object.</param>
        /// <returns>The mapping dictionary.</returns>
        private Dictionary<string, object> GetMaterialProperties(Material m)
        {
            // Materials need the pipe model to write their properties, so this wrapper supplies
            // Model to the Select call in GetProperties.
            return m.GetProperties(Model);
        }
    }
}
