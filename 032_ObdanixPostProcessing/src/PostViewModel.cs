/*
 * Lets a dialog edit a post-processing definition held in a PostModel. The model's groups,
 * restraints, nodes, elements, rating curves, materials and flanges are copied into observable
 * item collections bound to the dialog. Stored MKS values are converted into the model's display
 * units on the way in. Save checks the edited items against the piping model and, only if every
 * check passes, rebuilds the PostModel's lists from them, converting values back. The load case
 * pick list shares state with the groups: its first _baseCaseCount entries are model load cases
 * and the rest mirror _groups, kept in step by a CollectionChanged handler. The flange, rating and
 * material pages share one frame and take their DataContext from the list selection; the import
 * handlers fill that page's item and reset the DataContext so the bindings refresh.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Holds all editing state between one PostDefinition window and one PostModel. The nested item
    /// classes derive from the model types and add string ids that Save resolves against the piping
    /// model.
    /// </summary>
    public class PostViewModel
    {
        /// <summary>
        /// Drives the definition dialog on the given definition: the model's load cases, restraints,
        /// nodes and elements fill the pick lists, then the definition fills the grids and lists.
        /// </summary>
        public PostViewModel(IObdanixApplication aApplication, PostDefinition aDefinition, PostModel aPostModel)
        {
            _application = aApplication;
            _definition = aDefinition;
            _postModel = aPostModel;
            _groups = new ObservableCollection<GroupItem>();
            _restraints = new ObservableCollection<RestraintItem>();
            _nodes = new ObservableCollection<NodeItem>();
            _elements = new ObservableCollection<ElementItem>();
            _flanges = new ObservableCollection<FlangeItem>();
            _ratings = new ObservableCollection<RatingItem>();
            _materials = new ObservableCollection<MaterialItem>();
            _loadCases = new ObservableCollection<ListItem>();
            _restraintList = new ObservableCollection<ListItem>();
            _elementList = new ObservableCollection<ListItem>();
            // The three pages are created once and reused. The handlers below only swap their
            // DataContext and navigate the shared frame to them.
            _flangePage = new FlangePage(this);
            _ratingPage = new FlangeRatingPage(this);
            _materialPage = new FlangeMaterialPage(this);

            // Model load cases are added in bold and make up the fixed head of _loadCases. Group
            // entries, in normal weight, are appended after them by LoadFromModel and
            // UpdateLoadcaseList.
            Model model = aPostModel.Model;
            foreach (LoadCase c in model.GetAllLoadCases())
                _loadCases.Add(new ListItem { Name = $"{c.Number}", Description = c.Title, FontWeight = FontWeights.Bold });
            // _baseCaseCount is the index of the first group entry in _loadCases. For example,
            // with 4 model load cases the first group sits at index 4 and the third group at index
            // 6.
            _baseCaseCount = _loadCases.Count;
            foreach (Restraint r in model.Restraints)
                _restraintList.Add(new ListItem { Name = r.Node.Name, Description = r.Label, FontWeight = FontWeights.Normal });
            foreach (Element e in model.Elements)
                _elementList.Add(new ListItem { Name = e.Node1.Name + "-" + e.Node2.Name, Description = e.Label, FontWeight = FontWeights.Normal });
            // _modelFlanges and the cbFlange items are built in the same order, so
            // FlangePageSelected can use the combo's selected index directly as an index into this
            // list.
            _modelFlanges = model.Elements.FindAll(e => e is Flange).ConvertAll(e => (Flange)e);
            foreach (Flange f in _modelFlanges)
                _flangePage.cbFlange.Items.Add(((Element)f).Node1.Name + "-" + ((Element)f).Node2.Name);

            _definition.dgGroups.ItemsSource = _groups;
            _definition.lbCases.ItemsSource = _loadCases;
            _definition.dgRestraints.ItemsSource = _restraints;
            _definition.lbRestraints.ItemsSource = _restraintList;
            _definition.dgNodes.ItemsSource = _nodes;
            // lbNodes gets a plain list of node name strings rather than ListItem objects, which
            // is why AddNode reads its selection as strings.
            _definition.lbNodes.ItemsSource = model.Nodes.ConvertAll(n => n.Name);
            _definition.dgElements.ItemsSource = _elements;
            _definition.lbElements.ItemsSource = _elementList;
            _definition.lbFlanges.ItemsSource = _flanges;
            _definition.lbRatings.ItemsSource = _ratings;
            _definition.lbMaterials.ItemsSource = _materials;
            // Runs last so that the bindings above are already in place when the collections are
            // filled. It also attaches OnGroupsChanged for later edits.
            LoadFromModel();
        }

        private IObdanixApplication _application;
        private ObservableCollection<GroupItem> _groups;
        private ObservableCollection<RestraintItem> _restraints;
        private ObservableCollection<NodeItem> _nodes;
        private ObservableCollection<ElementItem> _elements;
        private ObservableCollection<FlangeItem> _flanges;
        private ObservableCollection<RatingItem> _ratings;
        private ObservableCollection<MaterialItem> _materials;
        /// <summary>
        /// Model load cases first, then one entry per group in _groups order. SetGroupCase reads
        /// the selected entry's Name as a case number.
        /// </summary>
        private ObservableCollection<ListItem> _loadCases;
        private ObservableCollection<ListItem> _restraintList;
        private ObservableCollection<ListItem> _elementList;
        private PostModel _postModel;
        private PostDefinition _definition;
        private FlangePage _flangePage;
        private FlangeRatingPage _ratingPage;
        private FlangeMaterialPage _materialPage;
        /// <summary>
        /// Only the Flange elements of the model, in element order, matching the cbFlange items
        /// index for index.
        /// </summary>
        private List<Flange> _modelFlanges;
        /// <summary>
        /// Count of model load cases at construction. It is never updated, so _loadCases entries
        /// below this index are treated as fixed.
        /// </summary>
        private int _baseCaseCount;

        /// <summary>
        /// Refreshes the group part of _loadCases. With an item, only that group's entry is
        /// replaced, at _baseCaseCount plus the group's index in _groups. With null, every group
        /// entry is rebuilt from _groups in its current order.
        /// </summary>
        public void UpdateLoadcaseList(object item)
        {
            if (item != null)
            {
                int i = _groups.IndexOf(item as GroupItem);
                // Assigning through the indexer makes the ObservableCollection raise a Replace
                // notification, so the list shows the new number and title. Changing fields of the
                // old ListItem would not refresh the list.
                _loadCases[_baseCaseCount + i] = new ListItem
                {
                    Name = $"{_groups[i].Number}",
                    Description = _groups[i].Title,
                    FontWeight = FontWeights.Normal
                };
            }
            else
            {
                // Removes from the end down to _baseCaseCount so that lower indices stay valid
                // during removal and the model load cases are kept.
                for (int i = _loadCases.Count - 1; i >= _baseCaseCount; i--)
                    _loadCases.RemoveAt(i);
                for (int j = 0; j < _groups.Count; j++)
                {
                    _loadCases.Add(new ListItem
                    {
                        Name = $"{_groups[j].Number}",
                        Description = _groups[j].Title,
                        FontWeight = FontWeights.Normal
                    });
                }
            }
        }

        /// <summary>
        /// Fires on any add, remove, move or reset of _groups and rebuilds all group entries.
        /// Editing a field of an existing group raises no collection change; that case goes through
        /// UpdateLoadcaseList with the item.
        /// </summary>
        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateLoadcaseList(null);
        }

        /// <summary>
        /// Rebuilds every editable collection and the dialog's text, check box and combo values
        /// from _postModel. Besides the constructor, ImportPOSTR, ImportPost and ImportGroups call
        /// it after changing _postModel.
        /// </summary>
        private void LoadFromModel() // called All from File Open menu
        {
            // On a reload, OnGroupsChanged is still attached when this Clear runs. Its reset trims
            // _loadCases back to the model load cases before the loop below appends group entries
            // again. On the first call, from the constructor, the handler is not yet attached and
            // _loadCases holds only model cases.
            _groups.Clear();
            _restraints.Clear();
            _nodes.Clear();
            _elements.Clear();
            _flanges.Clear();
            _ratings.Clear();
            _materials.Clear();
            Units units = _postModel.Model.Units;
            // Stored lengths are divided by this multiplier for display, and Save multiplies them
            // back. For example, with a multiplier of 0.001 a stored 0.3 shows as 300, and Save
            // turns 300 back into 0.3.
            double mu = units.GetUnitMultiplier(UNIT.Length);

            // Detaching the handler stops each Add below from rebuilding all group entries. The
            // loop appends each group's list entry itself and reattaches the handler afterwards.
            _groups.CollectionChanged -= OnGroupsChanged;
            foreach (PostGroup g in _postModel.Groups)
            {
                GroupItem group = new GroupItem();
                group.Number = g.Number;
                // Fresh six-element arrays are filled from the PostGroup, so grid edits change
                // only the GroupItem until Save. The source arrays must hold at least six entries.
                group.Groups = new int[6];
                group.Multipliers = new double[6];
                for (int n = 0; n < 6; n++)
                {
                    group.Groups[n] = g.Groups[n];
                    group.Multipliers[n] = g.Multipliers[n];
                }
                group.Method = g.Method;
                group.DisableOutput = g.DisableOutput;
                group.AddLines = g.AddLines;
                group.Level = g.Level;
                group.RefCase = g.RefCase;
                group.Title = g.Title;
                _groups.Add(group);
                _loadCases.Add(new ListItem
                {
                    Name = $"{group.Number}",
                    Description = group.Title,
                    FontWeight = FontWeights.Normal
                });
            }
            _groups.CollectionChanged += OnGroupsChanged;

            foreach (PostRestraint r in _postModel.Restraints)
            {
                RestraintItem restraint = new RestraintItem();
                // The node is kept only as its name string. Save finds the Node again by this
                // name.
                restraint.NodeID = r.Node.Name;
                restraint.Local = r.Local;
                restraint.Title = r.Title;
                _restraints.Add(restraint);
            }

            foreach (PostNode p in _postModel.Nodes)
            {
                NodeItem node = new NodeItem();
                node.NodeID = p.Node.Name;
                node.Title = p.Title;
                _nodes.Add(node);
            }

            foreach (PostElement g in _postModel.Elements)
            {
                ElementItem item = new ElementItem();
                item.ElementID = g.Element.Node1.Name + "-" + g.Element.Node2.Name;
                // An Extremity of 1 shows as AtEnd; any other stored value shows as false. Save
                // writes back 1 or 0.
                item.AtEnd = g.Extremity == 1;
                item.Title = g.Title;
                _elements.Add(item);
            }

            foreach (RatingCurve j in _postModel.RatingCurves)
            {
                RatingItem ca = new RatingItem();
                ca.Name = j.Name;
                ca.Title = j.Title;
                // Each entry is converted with the key as a temperature and the value as a
                // pressure, giving one table row per entry in the curve's order.
                foreach (KeyValuePair<double, double> vj in j.Values)
                {
                    RatingValueItem val = new RatingValueItem();
                    val.T = units.ConvertTemperatureFromMKS(vj.Key);
                    val.P = units.ConvertFromMKS(UNIT.Pressure, vj.Value);
                    ca.ValuesUI.Add(val);
                }
                _ratings.Add(ca);
            }

            foreach (Material m in _postModel.Materials)
            {
                MaterialItem ms = new MaterialItem { Name = m.Name, Description = m.Description, Target = m.Target };
                // Every material is cast to RegularMaterial, so any other Material subtype would
                // throw InvalidCastException here. Each key of Properties is a temperature that
                // yields one row.
                foreach (KeyValuePair<double, Dictionary<string, double>> k in ((RegularMaterial)m).Properties)
                {
                    MaterialValueItem ma = new MaterialValueItem();
                    ma.T = units.ConvertTemperatureFromMKS(k.Key);
                    Dictionary<string, double> dm = k.Value;
                    double value;
                    // A missing E, SH or SY key shows as 0. Save then writes all three keys back
                    // for every row.
                    ma.Eh = dm.TryGetValue("E", out value) ? units.ConvertFromMKS(UNIT.YoungModulus, value) : 0d;
                    ma.Sh = dm.TryGetValue("SH", out value) ? units.ConvertFromMKS(UNIT.Stress, value) : 0d;
                    ma.Sy = dm.TryGetValue("SY", out value) ? units.ConvertFromMKS(UNIT.Stress, value) : 0d;
                    ms.ValuesUI.Add(ma);
                }
                _materials.Add(ms);
            }

            foreach (PostFlange flange in _postModel.Flanges)
            {
                FlangeItem item2 = new FlangeItem();
                item2.FlangeID = flange.Flange.Node1.Name + "-" + flange.Flange.Node2.Name;
                // Ratings and materials are referenced by name. A null reference becomes the empty
                // string, which matches the blank first item that FlangeSelected puts in each
                // combo.
                item2.RatingID = flange.Rating != null ? flange.Rating.Name : "";
                item2.FlangeMaterialID = flange.FlangeMaterial != null ? flange.FlangeMaterial.Name : "";
                item2.NeckMaterialID = flange.NeckMaterial != null ? flange.NeckMaterial.Name : "";
                item2.BoltMaterialID = flange.BoltMaterial != null ? flange.BoltMaterial.Name : "";
                item2.Title = flange.Title;
                item2.Type = flange.Type;
                item2.PipeIsNeck = flange.PipeIsNeck;
                item2.PipeInsideDiameter = flange.PipeInsideDiameter;
                item2.ChangedAfterTest = flange.ChangedAfterTest;
                // Length fields are divided by mu, YG goes through stress conversion and AB
                // through area conversion. MG, MU, NB, B1, B2, T1, T2 and WS are copied unchanged.
                // Save applies the exact inverse field by field.
                item2.DG = flange.DG / mu;
                item2.BC = flange.BC / mu;
                item2.DR = flange.DR / mu;
                item2.TF = flange.TF / mu;
                item2.DH = flange.DH / mu;
                item2.DF = flange.DF / mu;
                item2.DI = flange.DI / mu;
                item2.HL = flange.HL / mu;
                item2.DG0 = flange.DG0 / mu;
                item2.DG1 = flange.DG1 / mu;
                item2.BG = flange.BG / mu;
                item2.MG = flange.MG;
                item2.YG = units.ConvertFromMKS(UNIT.Stress, flange.YG);
                item2.MU = flange.MU;
                item2.NB = flange.NB;
                item2.DB = flange.DB / mu;
                item2.AB = units.ConvertFromMKS(UNIT.Area, flange.AB);
                item2.PC = flange.PC / mu;
                item2.DN = flange.DN / mu;
                item2.B1 = flange.B1;
                item2.B2 = flange.B2;
                item2.T1 = flange.T1;
                item2.T2 = flange.T2;
                item2.WS = flange.WS;
                _flanges.Add(item2);
            }

            _definition.txtName.Text = _postModel.Name;
            _definition.txtTitle.Text = _postModel.Title;
            _definition.txtMemo.Text = _postModel.Memo;
            _definition.chkProcessAllRestraints.IsChecked = _postModel.ProcessAllRestraints;
            _definition.chkOutputReactionsInLCS.IsChecked = _postModel.OutputReactionsInLCS;
            _definition.chkOutputDisplacedCoordinates.IsChecked = _postModel.OutputDisplacedCoordinates;

            // The items are rebuilt on every load. The stored char maps to an index: 'A' to 1, 'R'
            // to 2, 'F' to 3, and any other char to 0. Save maps the indices back, writing a space
            // for index 0.
            _definition.cbFlangeCode.Items.Clear();
            _definition.cbFlangeCode.Items.Add("ASME B16.47 SERIES B");
            _definition.cbFlangeCode.Items.Add("PER ANSI B16.5");
            _definition.cbFlangeCode.Items.Add("ASME B31.1");
            _definition.cbFlangeCode.Items.Add("ASME B16.47 SERIES A");
            _definition.cbFlangeCode.SelectedIndex = _postModel.FlangeCode == 'A' ? 1 : _postModel.FlangeCode == 'R' ? 2 : _postModel.FlangeCode == 'F' ? 3 : 0;
            // FlangeCodeSelected rebuilds the edition and method combos and resets both to 0. It
            // must therefore run before the stored edition and method indices are applied.
            FlangeCodeSelected();
            _definition.cbFlangeEdition.SelectedIndex = _postModel.FlangeEdition;
            _definition.cbFlangeMethod.SelectedIndex = _postModel.FlangeMethod;
            // Greys the flange page labels that do not apply to the restored method.
            FlangeMethodSelected();
        }

        /// <summary>
        /// Validates first and stops at the first problem with a message box and a false return,
        /// before any field of _postModel is written. Only after every check passes are the model's
        /// fields set and its lists cleared and rebuilt from the items. The checks do set the Node
        /// and Element fields on the item objects themselves.
        /// </summary>
        public bool Save()
        {
            string fullName = _definition.txtName.Text;
            // Rejects an empty name or one containing a character invalid in file names, such as a
            // path separator.
            if (string.IsNullOrEmpty(fullName) || fullName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show("Invalid name. Cannot save.");
                return false;
            }

            char flangeCode;
            switch (_definition.cbFlangeCode.SelectedIndex)
            {
                case 1:
                    flangeCode = 'A';
                    break;
                case 2:
                    flangeCode = 'R';
                    break;
                case 3:
                    flangeCode = 'F';
                    break;
                default:
                    flangeCode = ' ';
                    break;
            }
            int flangeEdition = _definition.cbFlangeEdition.SelectedIndex;
            int flangeMethod = _definition.cbFlangeMethod.SelectedIndex;

            // caseNos holds the model load case numbers. knownCases starts as a copy and grows
            // with each group number once that group passes. A group's additions may therefore
            // name model cases or groups above it in the grid only. For example, group 102 adding
            // 101 passes only if 101 comes first.
            List<int> caseNos = new List<int>();
            foreach (LoadCase current in _postModel.Model.GetAllLoadCases())
                caseNos.Add(current.Number);
            List<int> knownCases = new List<int>(caseNos);

            foreach (GroupItem current in _groups)
            {
                // A group number of 0, a model load case number, or the number of an earlier group
                // stops the save.
                if (current.Number == 0 || knownCases.Contains(current.Number))
                {
                    MessageBox.Show(string.Format("Load case {0} is missing. Cannot save.", current.Number));
                    return false;
                }
                // The reference case is checked against model load cases only, not against groups;
                // 0 means none.
                if (current.RefCase != 0 && !caseNos.Contains(current.RefCase))
                {
                    MessageBox.Show(string.Format("Reference load case ({0}) is missing. Cannot save.", current.RefCase));
                    return false;
                }
                // Zero entries are blank slots and are skipped. Any other entry must already be in
                // knownCases.
                for (int n = 0; n < 6; n++)
                {
                    if (current.Groups[n] != 0 && !knownCases.Contains(current.Groups[n]))
                    {
                        MessageBox.Show(string.Format("Addition load case {0} is missing. Cannot save.", current.Groups[n]));
                        return false;
                    }
                }
                knownCases.Add(current.Number);
            }

            // When all restraints are processed, the restraint rows are not resolved. Further
            // down, Restraints is then saved empty.
            if (_definition.chkProcessAllRestraints.IsChecked == false)
            {
                foreach (RestraintItem restraint in _restraints)
                {
                    // A row with a blank node stays in the grid but gets a null Node, and the
                    // rebuild loop skips it.
                    if (restraint.NodeID == "")
                    {
                        restraint.Node = null;
                        continue;
                    }
                    // Finds the first node whose name matches exactly, with no trimming.
                    restraint.Node = _postModel.Model.Nodes.Find(n => n.Name == restraint.NodeID);
                    if (restraint.Node == null)
                    {
                        MessageBox.Show("Restraint node not found: " + restraint.NodeID);
                        return false;
                    }
                }
            }

            foreach (NodeItem node in _nodes)
            {
                if (node.NodeID == "")
                {
                    node.Node = null;
                    continue;
                }
                node.Node = _postModel.Model.Nodes.Find(n => n.Name == node.NodeID);
                if (node.Node == null)
                {
                    MessageBox.Show("Node not found: " + node.NodeID);
                    return false;
                }
            }

            foreach (ElementItem element in _elements)
            {
                if (element.ElementID == "")
                {
                    element.Element = null;
                    continue;
                }
                // The id is split at the first '-', and both halves are trimmed and matched
                // exactly against Node1 and Node2 names. For example, " 10 - 20" finds the element
                // from 10 to 20. An id without '-' is dropped like a blank one instead of being
                // reported.
                int separator = element.ElementID.IndexOf('-');
                if (separator == -1)
                {
                    element.Element = null;
                    continue;
                }
                string s1 = element.ElementID.Substring(0, separator).Trim();
                string s2 = element.ElementID.Substring(separator + 1).Trim();
                element.Element = _postModel.Model.Elements.Find(e => e.Node1.Name == s1 && e.Node2.Name == s2);
                if (element.Element == null)
                {
                    MessageBox.Show("Element not found: " + element.ElementID);
                    return false;
                }
            }

            // Names must be non-empty and unique, because flanges are linked to ratings by name
            // further down and Find returns the first match.
            List<string> ratingNames = new List<string>();
            foreach (RatingItem rating in _ratings)
            {
                if (string.IsNullOrEmpty(rating.Name) || ratingNames.Contains(rating.Name))
                {
                    MessageBox.Show("Invalid rating name: " + rating.Name);
                    return false;
                }
                ratingNames.Add(rating.Name);
            }

            // The same rule as for ratings: flange, neck and bolt materials are linked to
            // materials by name.
            List<string> materialNames = new List<string>();
            foreach (MaterialItem material in _materials)
            {
                if (string.IsNullOrEmpty(material.Name) || materialNames.Contains(material.Name))
                {
                    MessageBox.Show("Invalid material name: " + material.Name);
                    return false;
                }
                materialNames.Add(material.Name);
            }

            // Unlike other rows, a blank flange id is not skipped. It fails with the same message
            // as an unknown id.
            foreach (FlangeItem flange in _flanges)
            {
                flange.Flange = null;
                if (!string.IsNullOrEmpty(flange.FlangeID))
                {
                    // Unlike elements, the flange id is compared exactly, with no trimming,
                    // against "Node1-Node2". A matched element that is not a Flange counts as
                    // not found.
                    Flange item = _postModel.Model.Elements.Find(e => flange.FlangeID == e.Node1.Name + "-" + e.Node2.Name) as Flange;
                    if (item != null)
                        flange.Flange = item;
                }
                if (flange.Flange == null)
                {
                    MessageBox.Show("Flange element not found: " + flange.FlangeID);
                    return false;
                }
            }

            // All checks have passed; from here on _postModel is overwritten.
            _postModel.Name = fullName;
            _postModel.Title = _definition.txtTitle.Text;
            _postModel.Memo = _definition.txtMemo.Text;
            _postModel.ProcessAllRestraints = _definition.chkProcessAllRestraints.IsChecked.Value;
            _postModel.OutputReactionsInLCS = _definition.chkOutputReactionsInLCS.IsChecked.Value;
            _postModel.OutputDisplacedCoordinates = _definition.chkOutputDisplacedCoordinates.IsChecked.Value;
            _postModel.FlangeCode = flangeCode;
            _postModel.FlangeEdition = flangeEdition;
            _postModel.FlangeMethod = flangeMethod;

            _postModel.Groups.Clear();
            foreach (GroupItem g in _groups)
            {
                PostGroup group1 = new PostGroup();
                group1.Number = g.Number;
                group1.Groups = g.Groups;
                group1.Multipliers = g.Multipliers;
                group1.Method = g.Method;
                group1.DisableOutput = g.DisableOutput;
                group1.AddLines = g.AddLines;
                group1.Level = g.Level;
                group1.RefCase = g.RefCase;
                group1.Title = g.Title;
                _postModel.Groups.Add(group1);
            }

            // Cleared in both cases. Rows are added back only when the per-restraint mode is on
            // and their Node was resolved above.
            _postModel.Restraints.Clear();
            if (_definition.chkProcessAllRestraints.IsChecked == false)
            {
                foreach (RestraintItem restraint in _restraints)
                {
                    if (restraint.Node == null)
                        continue;
                    PostRestraint r = new PostRestraint();
                    r.Node = restraint.Node;
                    r.Local = restraint.Local;
                    r.Title = restraint.Title;
                    _postModel.Restraints.Add(r);
                }
            }

            _postModel.Nodes.Clear();
            foreach (NodeItem r in _nodes)
            {
                if (r.Node == null)
                    continue;
                PostNode node = new PostNode();
                node.Node = r.Node;
                node.Title = r.Title;
                _postModel.Nodes.Add(node);
            }

            _postModel.Elements.Clear();
            foreach (ElementItem r in _elements)
            {
                if (r.Element == null)
                    continue;
                PostElement ele = new PostElement();
                ele.Element = r.Element;
                ele.Extremity = r.AtEnd ? 1 : 0;
                ele.Title = r.Title;
                _postModel.Elements.Add(ele);
            }

            // Here mu is the model's Units object, not the length multiplier. The multiplier is
            // read into cf further down.
            Units mu = _postModel.Model.Units;
            _postModel.RatingCurves.Clear();
            foreach (RatingItem rating in _ratings)
            {
                RatingCurve curve = new RatingCurve();
                curve.Name = rating.Name;
                curve.Title = rating.Title;
                // Each row's T is converted back as a temperature and its P as a pressure, the
                // inverse of LoadFromModel.
                foreach (RatingValueItem value in rating.ValuesUI)
                    curve.Values.Add(mu.ConvertTemperatureToMKS(value.T), mu.ConvertToMKS(UNIT.Pressure, value.P));
                _postModel.RatingCurves.Add(curve);
            }

            _postModel.Materials.Clear();
            foreach (MaterialItem material in _materials)
            {
                RegularMaterial regular = new RegularMaterial();
                regular.Name = material.Name;
                regular.Description = material.Description;
                regular.Target = material.Target;
                // Every saved material gets these same constant values. They are not shown or
                // edited in the dialog.
                regular.RefTemperature = 21.11;
                regular.ThermalExpansionOption = 2;
                foreach (MaterialValueItem value in material.ValuesUI)
                {
                    // A new dictionary per row, with the same three keys that LoadFromModel reads.
                    // A temperature row is written through SetProperties.
                    Dictionary<string, double> properties = new Dictionary<string, double>();
                    properties["E"] = mu.ConvertToMKS(UNIT.YoungModulus, value.Eh);
                    properties["SH"] = mu.ConvertToMKS(UNIT.Stress, value.Sh);
                    properties["SY"] = mu.ConvertToMKS(UNIT.Stress, value.Sy);
                    regular.SetProperties(properties, mu.ConvertTemperatureToMKS(value.T), 0d);
                }
                _postModel.Materials.Add(regular);
            }

            double cf = mu.GetUnitMultiplier(UNIT.Length);
            _postModel.Flanges.Clear();
            foreach (FlangeItem item in _flanges)
            {
                PostFlange flange = new PostFlange();
                flange.Flange = item.Flange;
                // Names are resolved against the lists just rebuilt above, so the links point at
                // the new objects. An empty id, or a name Find does not match, leaves null.
                flange.Rating = !string.IsNullOrEmpty(item.RatingID) ? _postModel.RatingCurves.Find(m => m.Name == item.RatingID) : null;
                flange.FlangeMaterial = !string.IsNullOrEmpty(item.FlangeMaterialID) ? _postModel.Materials.Find(m => m.Name == item.FlangeMaterialID) : null;
                flange.NeckMaterial = !string.IsNullOrEmpty(item.NeckMaterialID) ? _postModel.Materials.Find(m => m.Name == item.NeckMaterialID) : null;
                flange.BoltMaterial = !string.IsNullOrEmpty(item.BoltMaterialID) ? _postModel.Materials.Find(m => m.Name == item.BoltMaterialID) : null;
                flange.Title = item.Title;
                flange.Type = item.Type;
                flange.PipeIsNeck = item.PipeIsNeck;
                flange.PipeInsideDiameter = item.PipeInsideDiameter;
                flange.ChangedAfterTest = item.ChangedAfterTest;
                // Lengths are multiplied by cf, undoing the division by the same multiplier in
                // LoadFromModel.
                flange.DG = item.DG * cf;
                flange.BC = item.BC * cf;
                flange.DR = item.DR * cf;
                flange.TF = item.TF * cf;
                flange.DH = item.DH * cf;
                flange.DF = item.DF * cf;
                flange.DI = item.DI * cf;
                flange.HL = item.HL * cf;
                flange.DG0 = item.DG0 * cf;
                flange.DG1 = item.DG1 * cf;
                flange.BG = item.BG * cf;
                flange.MG = item.MG;
                flange.YG = mu.ConvertToMKS(UNIT.Stress, item.YG);
                flange.MU = item.MU;
                flange.NB = item.NB;
                flange.DB = item.DB * cf;
                flange.AB = mu.ConvertToMKS(UNIT.Area, item.AB);
                flange.PC = item.PC * cf;
                flange.DN = item.DN * cf;
                flange.B1 = item.B1;
                flange.B2 = item.B2;
                flange.T1 = item.T1;
                flange.T2 = item.T2;
                flange.WS = item.WS;
                _postModel.Flanges.Add(flange);
            }
            return true;
        }

        #region "Case Variables GUI control Command Handlers"

        /// <summary>
        /// Rebuilds the edition and method combos for the selected code and resets both to index 0,
        /// discarding any earlier choice. Every code gets the same first method item. Codes 1 to 3
        /// add four more, so method indices run 0 to 4 there, while code 0 offers only index 0.
        /// LoadFromModel applies stored indices after calling this.
        /// </summary>
        public void FlangeCodeSelected()
        {
            _definition.cbFlangeEdition.Items.Clear();
            _definition.cbFlangeMethod.Items.Clear();
            _definition.cbFlangeMethod.Items.Add("ASME B16.47 SERIES B");
            switch (_definition.cbFlangeCode.SelectedIndex)
            {
                case 0:
                    _definition.cbFlangeEdition.Items.Add("ASME B16.47 SERIES B");
                    break;
                case 1:
                    _definition.cbFlangeEdition.Items.Add("THE 2015 EDITION");
                    _definition.cbFlangeEdition.Items.Add("THE 2004 EDITION");
                    _definition.cbFlangeEdition.Items.Add("THE 1968 EDITION");
                    _definition.cbFlangeMethod.Items.Add("BASIC");
                    _definition.cbFlangeMethod.Items.Add("BASIC WITH FLANGE DESIGN");
                    _definition.cbFlangeMethod.Items.Add("RATING BASED - CLEAR");
                    _definition.cbFlangeMethod.Items.Add("METHOD 4");
                    break;
                case 2:
                    _definition.cbFlangeEdition.Items.Add("THE 2018 EDITION");
                    _definition.cbFlangeEdition.Items.Add("THE 2016 EDITION");
                    _definition.cbFlangeEdition.Items.Add("THE 2004 EDITION");
                    _definition.cbFlangeEdition.Items.Add("THE 2013 EDITION");
                    _definition.cbFlangeMethod.Items.Add("BASIC");
                    _definition.cbFlangeMethod.Items.Add("BASIC WITH FLANGE DESIGN");
                    _definition.cbFlangeMethod.Items.Add("RATING BASED - CLEAR");
                    _definition.cbFlangeMethod.Items.Add("METHOD 4");
                    break;
                case 3:
                    _definition.cbFlangeEdition.Items.Add("THE 2004 EDITION");
                    _definition.cbFlangeMethod.Items.Add("BASIC");
                    _definition.cbFlangeMethod.Items.Add("BASIC WITH FLANGE DESIGN");
                    _definition.cbFlangeMethod.Items.Add("BASIC WITH FLANGE DESIGN");
                    _definition.cbFlangeMethod.Items.Add("RATING BASED - CLEAR");
                    break;
            }
            // Setting index 0 on the method combo here does not call FlangeMethodSelected, so
            // callers must call it themselves.
            _definition.cbFlangeEdition.SelectedIndex = 0;
            _definition.cbFlangeMethod.SelectedIndex = 0;
        }

        /// <summary>
        /// First greys every label and two check boxes on the flange page, then restores a set
        /// chosen by method and code index. Method 0 leaves everything grey. Method 1 restores the
        /// rating and DG labels, plus BC for code 3. Method 2 or 3 with a code below 3 restores
        /// fixed subsets. Method 4, or method 2 or 3 with code 3, restores the full set with a
        /// code-dependent tail.
        /// </summary>
        public void FlangeMethodSelected()
        {
            DisableLabel(_flangePage.lblType);
            DisableLabel(_flangePage.lblRating);
            DisableLabel(_flangePage.lblTF);
            DisableLabel(_flangePage.lblHL);
            DisableLabel(_flangePage.lblDG0);
            DisableLabel(_flangePage.lblDG1);
            DisableLabel(_flangePage.lblNB);
            DisableLabel(_flangePage.lblDH);
            DisableLabel(_flangePage.lblBC);
            DisableLabel(_flangePage.lblDR);
            DisableLabel(_flangePage.lblDF);
            DisableLabel(_flangePage.lblDI);
            DisableLabel(_flangePage.lblFlangeMaterial);
            DisableLabel(_flangePage.lblNeckMaterial);
            DisableLabel(_flangePage.lblDB);
            DisableLabel(_flangePage.lblPC);
            DisableLabel(_flangePage.lblAB);
            DisableLabel(_flangePage.lblDN);
            DisableLabel(_flangePage.lblDP);
            DisableLabel(_flangePage.lblBE);
            DisableLabel(_flangePage.lblBoltMaterial);
            DisableLabel(_flangePage.lblDG);
            DisableLabel(_flangePage.lblBG);
            DisableLabel(_flangePage.lblMG);
            DisableLabel(_flangePage.lblYG);
            DisableLabel(_flangePage.lblMU);
            DisableLabel(_flangePage.lblB1);
            DisableLabel(_flangePage.lblB2);
            DisableLabel(_flangePage.lblT1);
            DisableLabel(_flangePage.lblT2);
            DisableLabel(_flangePage.lblWS);
            DisableCheckBox(_flangePage.chkSameDiAsPipe);
            DisableCheckBox(_flangePage.chkPipeIsNeck);
            DisableCheckBox(_flangePage.chkChangedAfterTest);

            int method = _definition.cbFlangeMethod.SelectedIndex;
            if (method == 0)
                return;
            if (method == 1)
            {
                EnableLabel(_flangePage.lblRating);
                EnableLabel(_flangePage.lblDG);
                if (_definition.cbFlangeCode.SelectedIndex == 3)
                    EnableLabel(_flangePage.lblBC);
                return;
            }
            // Code 3 is excluded here and below, so for code 3 methods 2 and 3 fall through to the
            // full set.
            if (method == 2 && _definition.cbFlangeCode.SelectedIndex < 3)
            {
                EnableLabel(_flangePage.lblBC);
                EnableLabel(_flangePage.lblNB);
                EnableLabel(_flangePage.lblDB);
                EnableLabel(_flangePage.lblPC);
                EnableLabel(_flangePage.lblAB);
                EnableLabel(_flangePage.lblBoltMaterial);
                return;
            }
            if (method == 3 && _definition.cbFlangeCode.SelectedIndex < 3)
            {
                if (_definition.cbFlangeCode.SelectedIndex == 1)
                    EnableLabel(_flangePage.lblRating);
                EnableLabel(_flangePage.lblBC);
                EnableLabel(_flangePage.lblDR);
                EnableLabel(_flangePage.lblNB);
                EnableLabel(_flangePage.lblFlangeMaterial);
                EnableLabel(_flangePage.lblBoltMaterial);
                EnableLabel(_flangePage.lblDB);
                EnableLabel(_flangePage.lblPC);
                EnableLabel(_flangePage.lblAB);
                return;
            }

            EnableLabel(_flangePage.lblType);
            EnableLabel(_flangePage.lblTF);
            EnableLabel(_flangePage.lblHL);
            EnableLabel(_flangePage.lblDG0);
            EnableLabel(_flangePage.lblDG1);
            EnableLabel(_flangePage.lblNB);
            EnableLabel(_flangePage.lblDH);
            EnableLabel(_flangePage.lblBC);
            EnableLabel(_flangePage.lblDF);
            EnableLabel(_flangePage.lblDI);
            EnableLabel(_flangePage.lblFlangeMaterial);
            EnableLabel(_flangePage.lblDB);
            EnableLabel(_flangePage.lblPC);
            EnableLabel(_flangePage.lblAB);
            EnableLabel(_flangePage.lblDN);
            EnableLabel(_flangePage.lblDP);
            EnableLabel(_flangePage.lblBE);
            EnableLabel(_flangePage.lblBoltMaterial);
            EnableLabel(_flangePage.lblDG);
            EnableLabel(_flangePage.lblBG);
            EnableLabel(_flangePage.lblMG);
            EnableLabel(_flangePage.lblYG);
            EnableLabel(_flangePage.lblB1);
            EnableLabel(_flangePage.lblB2);
            EnableLabel(_flangePage.lblT1);
            EnableLabel(_flangePage.lblT2);
            EnableLabel(_flangePage.lblWS);
            EnableCheckBox(_flangePage.chkSameDiAsPipe);
            // Code 2 gets the MU label and the changed-after-test box; every other code reaching
            // here gets the neck material label and the pipe-is-neck box.
            if (_definition.cbFlangeCode.SelectedIndex == 2)
            {
                EnableLabel(_flangePage.lblMU);
                EnableCheckBox(_flangePage.chkChangedAfterTest);
            }
            else
            {
                EnableLabel(_flangePage.lblNeckMaterial);
                EnableCheckBox(_flangePage.chkPipeIsNeck);
            }
        }

        /// <summary>
        /// These four helpers only change font style and colour; they do not touch IsEnabled, so
        /// greyed fields stay editable.
        /// </summary>
        private void EnableLabel(TextBlock b)
        {
            b.FontStyle = FontStyles.Normal;
            b.Foreground = Brushes.Black;
        }

        private void DisableLabel(TextBlock b)
        {
            b.FontStyle = FontStyles.Italic;
            b.Foreground = Brushes.Gray;
        }

        private void EnableCheckBox(CheckBox b)
        {
            b.FontStyle = FontStyles.Normal;
            b.Foreground = Brushes.Black;
        }

        private void DisableCheckBox(CheckBox b)
        {
            b.FontStyle = FontStyles.Italic;
            b.Foreground = Brushes.Gray;
        }
        #endregion "Case Variables GUI control Command Handlers"

        #region "Listcontrols and Button Command Handlers"

        /// <summary>
        /// Rebuilds the material and rating combos from the current _materials and _ratings, so
        /// renamed or new entries appear. The DataContext is cleared first and set after the items
        /// exist, so the bindings read the flange's ids against the new item lists.
        /// </summary>
        public void FlangeSelected()
        {
            _flangePage.DataContext = null;
            _flangePage.cbFlangeMaterial.Items.Clear();
            // The blank first item stands for no selection, matching the empty id that
            // LoadFromModel gives a null reference.
            _flangePage.cbFlangeMaterial.Items.Add("");
            _flangePage.cbNeckMaterial.Items.Clear();
            _flangePage.cbNeckMaterial.Items.Add("");
            _flangePage.cbBoltMaterial.Items.Clear();
            _flangePage.cbBoltMaterial.Items.Add("");
            foreach (MaterialItem m in _materials)
            {
                // Piping materials go to both the flange and neck combos and bolting materials
                // only to the bolt combo. Materials with any other target appear in none.
                if (m.Target == MaterialTarget.Piping)
                {
                    _flangePage.cbFlangeMaterial.Items.Add(m.Name);
                    _flangePage.cbNeckMaterial.Items.Add(m.Name);
                }
                else if (m.Target == MaterialTarget.Bolting)
                {
                    _flangePage.cbBoltMaterial.Items.Add(m.Name);
                }
            }
            _flangePage.cbRating.Items.Clear();
            _flangePage.cbRating.Items.Add("");
            foreach (RatingItem m in _ratings)
                _flangePage.cbRating.Items.Add(m.Name);
            // With nothing selected, the page is still shown, with a null DataContext.
            FlangeItem w = _definition.lbFlanges.SelectedItem as FlangeItem;
            _flangePage.DataContext = w;
            _definition.frmFlange.NavigationService.Navigate(_flangePage);
        }

        /// <summary>
        /// Adds an empty flange and selects it in the list. Its FlangeID must be set before Save
        /// accepts it.
        /// </summary>
        public void AddFlange()
        {
            var w = new FlangeItem();
            _flanges.Add(w);
            _definition.lbFlanges.SelectedItem = w;
        }

        /// <summary>
        /// Does nothing when no flange is selected. Clearing the frame keeps the removed item off
        /// screen.
        /// </summary>
        public void RemoveFlange()
        {
            var v = (FlangeItem)_definition.lbFlanges.SelectedItem;
            if (v == null)
                return;
            _flanges.Remove(v);
            _definition.frmFlange.Content = null;
        }

        /// <summary>
        /// Shows details of the model flange picked in cbFlange. The index maps straight into
        /// _modelFlanges. The text is an optional "label-" prefix, the section diameter and
        /// thickness in display length units, a line break, then the pressure and temperature of
        /// the flange's design condition, or the model default when it has none.
        /// </summary>
        public void FlangePageSelected()
        {
            Units units = _postModel.Model.Units;
            int index = _flangePage.cbFlange.SelectedIndex;
            // -1 means no selection, which blanks the description.
            if (index == -1)
            {
                _flangePage.txtDescription.Text = "";
                return;
            }
            Flange f = _modelFlanges[index];
            string txt = !string.IsNullOrEmpty(f.Label) ? f.Label + "-" : "";
            txt += string.Format("OD = {0}, T = {1} {2}\r\n",
                units.ConvertFromMKS(UNIT.Length, f.Section.Diameter),
                units.ConvertFromMKS(UNIT.Length, f.Section.Thickness),
                units.GetUnitLabel(UNIT.Length));
            OperatingCondition condition = f.DesignCondition ?? _postModel.Model.DefaultDesignCondition;
            txt += string.Format("P = {0} {1}, T = {2} {3}",
                units.ConvertFromMKS(UNIT.Pressure, condition.Pressure),
                units.GetUnitLabel(UNIT.Pressure),
                units.ConvertTemperatureFromMKS(condition.Temperature),
                units.GetUnitLabel(UNIT.Temperature));
            _flangePage.txtDescription.Text = txt;
        }

        /// <summary>
        /// Shows the selected rating curve's table on the rating page; a null selection gives an
        /// empty DataContext.
        /// </summary>
        public void RatingSelected()
        {
            RatingItem w = _definition.lbRatings.SelectedItem as RatingItem;
            _ratingPage.DataContext = w;
            _definition.frmFlange.NavigationService.Navigate(_ratingPage);
        }

        /// <summary>
        /// Adds an unnamed rating. Save rejects it until it gets a unique, non-empty name.
        /// </summary>
        public void AddRating()
        {
            var w = new RatingItem();
            _ratings.Add(w);
            _definition.lbRatings.SelectedItem = w;
        }

        /// <summary>
        /// Does nothing without a selection; otherwise removes the rating and empties the shared
        /// frame. Flanges naming it get a null rating at save.
        /// </summary>
        public void RemoveRating()
        {
            var v = (RatingItem)_definition.lbRatings.SelectedItem;
            if (v == null)
                return;
            _ratings.Remove(v);
            _definition.frmFlange.Content = null;
        }

        /// <summary>
        /// Shows the selected material's table on the material page.
        /// </summary>
        public void MaterialSelected()
        {
            var w = _definition.lbMaterials.SelectedItem as MaterialItem;
            _materialPage.DataContext = w;
            _definition.frmFlange.NavigationService.Navigate(_materialPage);
        }

        /// <summary>
        /// Adds an unnamed material. Save rejects it until it gets a unique, non-empty name.
        /// </summary>
        public void AddMaterial()
        {
            var w = new MaterialItem();
            _materials.Add(w);
            _definition.lbMaterials.SelectedItem = w;
        }

        /// <summary>
        /// Does nothing without a selection; otherwise removes the material and empties the frame.
        /// </summary>
        public void RemoveMaterial()
        {
            var v = (MaterialItem)_definition.lbMaterials.SelectedItem;
            if (v == null)
                return;
            _materials.Remove(v);
            _definition.frmFlange.Content = null;
        }

        /// <summary>
        /// Picks the collection behind the given grid by reference comparison. For the two property
        /// grids, the target is the ValuesUI of whichever item is the page's DataContext. A grid
        /// not listed is ignored.
        /// </summary>
        public void InsertRowAbove(DataGrid dg)
        {
            if (dg == _definition.dgGroups)
                WPFUtils.InsertDatagridRowAbove<GroupItem>(dg, _groups);
            else if (dg == _definition.dgRestraints)
                WPFUtils.InsertDatagridRowAbove<RestraintItem>(dg, _restraints);
            else if (dg == _definition.dgNodes)
                WPFUtils.InsertDatagridRowAbove<NodeItem>(dg, _nodes);
            else if (dg == _definition.dgElements)
                WPFUtils.InsertDatagridRowAbove<ElementItem>(dg, _elements);
            else if (dg == _materialPage.dgProperties)
            {
                MaterialItem p = (MaterialItem)_materialPage.DataContext;
                WPFUtils.InsertDatagridRowAbove<MaterialValueItem>(dg, p.ValuesUI);
            }
            else if (dg == _ratingPage.dgProperties)
            {
                RatingItem v = (RatingItem)_ratingPage.DataContext;
                WPFUtils.InsertDatagridRowAbove<RatingValueItem>(dg, v.ValuesUI);
            }
        }

        /// <summary>
        /// Same dispatch as InsertRowAbove, inserting below the current row.
        /// </summary>
        public void InsertRowBelow(DataGrid dg)
        {
            if (dg == _definition.dgGroups)
                WPFUtils.InsertDatagridRowBelow<GroupItem>(dg, _groups);
            else if (dg == _definition.dgRestraints)
                WPFUtils.InsertDatagridRowBelow<RestraintItem>(dg, _restraints);
            else if (dg == _definition.dgNodes)
                WPFUtils.InsertDatagridRowBelow<NodeItem>(dg, _nodes);
            else if (dg == _definition.dgElements)
                WPFUtils.InsertDatagridRowBelow<ElementItem>(dg, _elements);
            else if (dg == _materialPage.dgProperties)
            {
                MaterialItem p = (MaterialItem)_materialPage.DataContext;
                WPFUtils.InsertDatagridRowBelow<MaterialValueItem>(dg, p.ValuesUI);
            }
            else if (dg == _ratingPage.dgProperties)
            {
                RatingItem v = (RatingItem)_ratingPage.DataContext;
                WPFUtils.InsertDatagridRowBelow<RatingValueItem>(dg, v.ValuesUI);
            }
        }

        /// <summary>
        /// Same dispatch as InsertRowAbove, deleting the current row. Deleting a group raises
        /// OnGroupsChanged, which rebuilds the load case list.
        /// </summary>
        public void DeleteRow(DataGrid dg)
        {
            if (dg == _definition.dgGroups)
                WPFUtils.DeleteDatagridRow<GroupItem>(dg, _groups);
            else if (dg == _definition.dgRestraints)
                WPFUtils.DeleteDatagridRow<RestraintItem>(dg, _restraints);
            else if (dg == _definition.dgNodes)
                WPFUtils.DeleteDatagridRow<NodeItem>(dg, _nodes);
            else if (dg == _definition.dgElements)
                WPFUtils.DeleteDatagridRow<ElementItem>(dg, _elements);
            else if (dg == _materialPage.dgProperties)
            {
                MaterialItem p = (MaterialItem)_materialPage.DataContext;
                WPFUtils.DeleteDatagridRow<MaterialValueItem>(dg, p.ValuesUI);
            }
            else if (dg == _ratingPage.dgProperties)
            {
                RatingItem v = (RatingItem)_ratingPage.DataContext;
                WPFUtils.DeleteDatagridRow<RatingValueItem>(dg, v.ValuesUI);
            }
        }

        /// <summary>
        /// Writes the load case number selected in lbCases into the group column under the first
        /// selected cell. Display index 5 maps to RC and 6, 8, 10, 12, 14 and 16 map to C1 through
        /// C6; other columns are ignored. For example, a cell in column 8 with case "110" selected
        /// sets C2, which is Groups[1], to 110.
        /// </summary>
        public void SetGroupCase()
        {
            if (_definition.dgGroups.SelectedCells.Count == 0)
                return;
            DataGridCellInfo cell = _definition.dgGroups.SelectedCells[0];
            int col = cell.Column.DisplayIndex;
            int row = _definition.dgGroups.Items.IndexOf(cell.Item);
            // An index equal to _groups.Count is the grid's new-item row, which has no GroupItem
            // yet.
            if (row == _groups.Count)
                return;
            int caseNo;
            // A name that does not parse leaves caseNo at 0, which clears the slot.
            int.TryParse(((ListItem)_definition.lbCases.SelectedItem).Name, out caseNo);
            switch (col)
            {
                case 5:
                    _groups[row].RC = caseNo;
                    break;
                case 6:
                    _groups[row].C1 = caseNo;
                    break;
                case 8:
                    _groups[row].C2 = caseNo;
                    break;
                case 10:
                    _groups[row].C3 = caseNo;
                    break;
                case 12:
                    _groups[row].C4 = caseNo;
                    break;
                case 14:
                    _groups[row].C5 = caseNo;
                    break;
                case 16:
                    _groups[row].C6 = caseNo;
                    break;
            }
        }

        /// <summary>
        /// Each selected model restraint becomes a row with the node name and the restraint label
        /// as title. Duplicates are allowed; each row is resolved separately at save.
        /// </summary>
        public void AddRestraint()
        {
            foreach (ListItem m in _definition.lbRestraints.SelectedItems)
                _restraints.Add(new RestraintItem { NodeID = m.Name, Title = m.Description });
        }

        /// <summary>
        /// lbNodes holds plain strings, so each selected name becomes a row with no title.
        /// </summary>
        public void AddNode()
        {
            foreach (string m in _definition.lbNodes.SelectedItems)
                _nodes.Add(new NodeItem { NodeID = m });
        }

        /// <summary>
        /// The list name is "Node1-Node2", which Save splits back at the first '-'.
        /// </summary>
        public void AddElement()
        {
            foreach (ListItem m in _definition.lbElements.SelectedItems)
                _elements.Add(new ElementItem { ElementID = m.Name, Title = m.Description });
        }
        #endregion "Listcontrols and Button Command Handlers"

        #region "Importing Command Handlers"
        /// <summary>
        /// Fills the flange on the page from a database component. A null result means the window
        /// was cancelled. Lengths are scaled by one factor when the library's unit system differs
        /// from the model's; the bolt count is copied as is. A flange item must be on the page.
        /// </summary>
        public void ImportFlangeFromDatabase()
        {
            SelectDatabaseWindow dw = new SelectDatabaseWindow(_application, ComponentType.Flange, "", "");
            FlangeTypeItem m = (FlangeTypeItem)dw.ShowModal();
            if (m == null)
                return;
            UNITSYSTEM us = dw.GetLibraryUnitSystem();
            FlangeItem w = (FlangeItem)_flangePage.DataContext;
            double cf = 1d;
            if (us != _postModel.Model.Units.UnitSystem)
            {
                Units u = new Units(us);
                cf = _postModel.Model.Units.GetConversionFactorFrom(u, UNIT.Length);
            }
            w.DF = m.OutsideDiameter * cf;
            w.TF = m.Thickness * cf;
            w.HL = m.HubLength * cf;
            w.DG0 = m.HubDiameter0 * cf;
            w.DG1 = m.HubDiameter1 * cf;
            w.NB = m.BoltNumber;
            w.BC = m.BoltCircleDiameter * cf;
            w.DR = m.RaisedDiameter * cf;
            w.DI = m.InsideDiameter * cf;
            w.DH = m.HoleDiameter * cf;
            w.Title = m.Description;
            // Maps the database's flange type enum onto the one FlangeItem uses: welding neck
            // gives Integral and turns on PipeInsideDiameter; lap joint gives Lap; any other type
            // gives Loose.
            if (m.Type == Obdanix.MetaPiping.Core.FlangeType.WELDINGNECK)
            {
                w.PipeInsideDiameter = true;
                w.Type = FlangeType.Integral;
            }
            else
            {
                w.PipeInsideDiameter = false;
                if (m.Type == Obdanix.MetaPiping.Core.FlangeType.LAPJOINT)
                    w.Type = FlangeType.Lap;
                else
                    w.Type = FlangeType.Loose;
            }
            // Setting null and then the same item makes every binding re-read the changed fields.
            _flangePage.DataContext = null;
            _flangePage.DataContext = w;
        }

        /// <summary>
        /// Fills the bolt fields of the flange on the page. u1 is the library's units, or the
        /// model's own when the systems match, and ConvertFrom turns u1 values into model units. BE
        /// is copied without conversion.
        /// </summary>
        public void ImportBoltFromDatabase()
        {
            SelectBoltWindow w = new SelectBoltWindow(_application);
            BoltModel m = w.ShowModal(false, (Bolt)null);
            if (m == null)
                return;
            UNITSYSTEM us = w.GetLibraryUnitSystem();
            FlangeItem w1 = (FlangeItem)_flangePage.DataContext;
            Units u = _postModel.Model.Units;
            Units u1 = us == _postModel.Model.Units.UnitSystem ? u : new Units(us);
            w1.DB = u.ConvertFrom(u1, UNIT.Length, m.Diameter);
            w1.PC = u.ConvertFrom(u1, UNIT.Length, m.Pitch);
            w1.DP = u.ConvertFrom(u1, UNIT.Length, m.PitchDiameter);
            w1.AB = u.ConvertFrom(u1, UNIT.Area, m.ResistantArea);
            w1.DN = u.ConvertFrom(u1, UNIT.Length, m.NutDiameter);
            w1.BE = m.ThreadHalfAngle;
            _flangePage.DataContext = null;
            _flangePage.DataContext = w1;
        }

        /// <summary>
        /// Replaces the title and the whole value table of the rating on the page with the chosen
        /// database group, converting temperatures and pressures into model units. The rating's
        /// Name is kept, so flange links are unaffected.
        /// </summary>
        public void ImportRatingFromDatabase()
        {
            SelectRatingWindow w = new SelectRatingWindow(_application);
            RatingGroup m = w.ShowModal();
            if (m == null)
                return;
            UNITSYSTEM us = w.GetLibraryUnitSystem();
            RatingItem w1 = (RatingItem)_ratingPage.DataContext;
            Units u = _postModel.Model.Units;
            Units u1 = us == _postModel.Model.Units.UnitSystem ? u : new Units(us);
            w1.Title = m.Name;
            w1.ValuesUI.Clear();
            foreach (RatingValue v in m.Values)
            {
                double t = u.ConvertTemperatureFrom(u1, v.Temperature);
                double p = u.ConvertFrom(u1, UNIT.Pressure, v.Pressure);
                w1.ValuesUI.Add(new RatingValueItem { P = p, T = t });
            }
            _ratingPage.DataContext = null;
            _ratingPage.DataContext = w1;
        }

        /// <summary>
        /// The library type is the page material's Target cast to MaterialLibraryType. Nothing
        /// changes unless the window returns true with a material. The name and target are kept;
        /// the description and all rows are replaced.
        /// </summary>
        public void ImportMaterialFromDatabase()
        {
            MaterialItem w1 = (MaterialItem)_materialPage.DataContext;
            SelectMaterialWindow w = new SelectMaterialWindow((MaterialLibraryType)w1.Target);
            w.ShowModal(_application, (SpecController)null);
            if (w.DialogResult != true)
                return;
            if (w.material == null)
                return;
            MaterialModel m = w.material;
            UNITSYSTEM us = w.GetLibraryUnitSystem();
            Units u = _postModel.Model.Units;
            Units u1 = us == _postModel.Model.Units.UnitSystem ? u : new Units(us);
            w1.Description = m.Description;
            w1.ValuesUI.Clear();
            foreach (MaterialProperties v in m.Properties)
            {
                double t = u.ConvertTemperatureFrom(u1, v.TE);
                double eh = u.ConvertFrom(u1, UNIT.YoungModulus, v.EH);
                double sh = u.ConvertFrom(u1, UNIT.Stress, v.SH);
                double sy = u.ConvertFrom(u1, UNIT.Stress, v.SY);
                w1.ValuesUI.Add(new MaterialValueItem { T = t, Eh = eh, Sh = sh, Sy = sy });
            }
            _materialPage.DataContext = null;
            _materialPage.DataContext = w1;
        }
        #endregion "Importing Command Handlers"

        #region "Post-R"
        /// <summary>
        /// Messages from the import are shown joined by line breaks. If there are messages and the
        /// import failed, nothing is reloaded; otherwise the dialog is rebuilt from _postModel,
        /// including after a failure that left no messages.
        /// </summary>
        public void ImportPOSTR(string fileName)
        {
            List<string> message = new List<string>();
            bool success = _postModel.ImportPOSTR(fileName, message);
            if (message.Count > 0)
            {
                MessageBox.Show(string.Join("\n", message));
                if (!success)
                    return;
            }
            LoadFromModel();
        }

        /// <summary>
        /// Loads a whole definition into _postModel and blanks its name, so Save rejects the result
        /// until a new name is entered.
        /// </summary>
        public void ImportPost(string fileName)
        {
            _postModel.LoadFromFile(fileName);
            _postModel.Name = "";
            LoadFromModel();
        }

        /// <summary>
        /// Reads a file into a temporary PostModel over the same piping model and takes only its
        /// groups; everything else in the file is ignored.
        /// </summary>
        public void ImportGroups(string fileName)
        {
            PostModel m = new PostModel(_postModel.Model);
            m.LoadFromFile(fileName);
            _postModel.Groups = m.Groups;
            LoadFromModel();
        }
        #endregion "Post-R"

        // Copy flange properties from one FlangeItem to another
        public void CopyFlange()
        {
            // The copy list is built in _flanges order, so the window's selectedIndex maps
            // straight back into _flanges.
            var target = (FlangeItem)_flangePage.DataContext; // Destination flange wrapper
            List<string> m = new List<string>();

            // Fill list with FlangeID strings
            foreach (var l in _flanges)
                m.Add(l.FlangeID + " " + l.Title);

            // Show the copy selection window
            SelectFlangeWindow listboxWindow = new SelectFlangeWindow(m);
            if (listboxWindow.ShowDialog() == true)
            {
                if (listboxWindow.selectedIndex != -1) // Something is selected
                {
                    var selectedFlange = _flanges[listboxWindow.selectedIndex]; // this is the flange being copied!
                    // Copying a flange onto itself is skipped.
                    if (target == selectedFlange) return;

                    // Values are copied as shown in the dialog, already in display units, so no
                    // conversion is needed. FlangeID is not copied, so the target stays on its own
                    // element.
                    target.DB = selectedFlange.DB;
                    target.DG = selectedFlange.DG;
                    target.BG = selectedFlange.BG;
                    target.DG0 = selectedFlange.DG0;
                    target.DH = selectedFlange.DH;
                    target.HL = selectedFlange.HL;
                    target.DG1 = selectedFlange.DG1;
                    target.DN = selectedFlange.DN;
                    target.MU = selectedFlange.MU;
                    target.AB = selectedFlange.AB;
                    target.DI = selectedFlange.DI;
                    target.DR = selectedFlange.DR;
                    target.TF = selectedFlange.TF;
                    target.YG = selectedFlange.YG;
                    target.B1 = selectedFlange.B1;
                    target.T1 = selectedFlange.T1;
                    target.B2 = selectedFlange.B2;
                    target.T2 = selectedFlange.T2;
                    target.PC = selectedFlange.PC;
                    target.DF = selectedFlange.DF;
                    target.MG = selectedFlange.MG;
                    target.WS = selectedFlange.WS;
                    target.NB = selectedFlange.NB;
                    target.BC = selectedFlange.BC;
                    target.BE = selectedFlange.BE;
                    target.DP = selectedFlange.DP;
                    target.PipeIsNeck = selectedFlange.PipeIsNeck;
                    target.PipeInsideDiameter = selectedFlange.PipeInsideDiameter;
                    target.ChangedAfterTest = selectedFlange.ChangedAfterTest;
                    target.Type = selectedFlange.Type;
                    target.RatingID = selectedFlange.RatingID;
                    target.FlangeMaterialID = selectedFlange.FlangeMaterialID;
                    target.NeckMaterialID = selectedFlange.NeckMaterialID;
                    target.BoltMaterialID = selectedFlange.BoltMaterialID;
                    target.Title = selectedFlange.Title;

                    // Refresh the UI binding
                    _flangePage.DataContext = null;
                    _flangePage.DataContext = target;
                }
            }
        }

        /// <summary>
        /// Makes group fields bindable. C1 to C6 read and write Groups[0] to Groups[5], and RC
        /// reads and writes RefCase, raising PropertyChanged only on a real change. ref works on
        /// RefCase only because it is a field, not a property.
        /// </summary>
        private class GroupItem : PostGroup, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public int C1
            {
                get { return Groups[0]; }
                set { SetProperty(ref Groups[0], value); }
            }

            public int C2
            {
                get { return Groups[1]; }
                set { SetProperty(ref Groups[1], value); }
            }

            public int C3
            {
                get { return Groups[2]; }
                set { SetProperty(ref Groups[2], value); }
            }

            public int C4
            {
                get { return Groups[3]; }
                set { SetProperty(ref Groups[3], value); }
            }

            public int C5
            {
                get { return Groups[4]; }
                set { SetProperty(ref Groups[4], value); }
            }

            public int C6
            {
                get { return Groups[5]; }
                set { SetProperty(ref Groups[5], value); }
            }

            public int RC
            {
                get { return RefCase; }
                set { SetProperty(ref RefCase, value); }
            }

            /// <summary>
            /// The property name comes from CallerMemberName, for example "C3". object.Equals makes
            /// setting the current value a no-op with no event.
            /// </summary>
            protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
            {
                if (object.Equals(field, value))
                    return;
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// NodeID is the typed node name; Save resolves it into Node.
        /// </summary>
        private class NodeItem : PostNode
        {
            public string NodeID { get; set; }
        }

        /// <summary>
        /// NodeID is the typed restraint node name; Save resolves it into Node when per-restraint
        /// processing is on.
        /// </summary>
        private class RestraintItem : PostRestraint
        {
            public string NodeID { get; set; }
        }

        /// <summary>
        /// ElementID holds "Node1-Node2" and AtEnd maps to Extremity 1; Save resolves both.
        /// </summary>
        private class ElementItem : PostElement
        {
            public string ElementID { get; set; }
            public bool AtEnd { get; set; }
        }

        /// <summary>
        /// The four id strings are names resolved at Save: FlangeID against elements, RatingID
        /// against ratings and the others against materials. The empty string means none.
        /// </summary>
        private class FlangeItem : PostFlange
        {
            public string FlangeID { get; set; }
            public string RatingID { get; set; }
            public string FlangeMaterialID { get; set; }
            public string NeckMaterialID { get; set; }
            public string BoltMaterialID { get; set; }
        }

        /// <summary>
        /// One table row in display units. T is converted as a temperature and P as a pressure.
        /// </summary>
        private class RatingValueItem
        {
            public double T { get; set; }
            public double P { get; set; }
        }

        /// <summary>
        /// ValuesUI is the editable table. Save copies it into Values of a new RatingCurve, not
        /// into this object's own Values.
        /// </summary>
        private class RatingItem : RatingCurve
        {
            public ObservableCollection<RatingValueItem> ValuesUI { get; set; }
        }

        /// <summary>
        /// One material row in display units. T is converted as a temperature, Eh with Young's
        /// modulus units and Sh and Sy as stresses.
        /// </summary>
        private class MaterialValueItem
        {
            public double T { get; set; }
            public double Eh { get; set; }
            public double Sh { get; set; }
            public double Sy { get; set; }
        }

        /// <summary>
        /// Does not derive from Material. Save builds a RegularMaterial from it, and Target decides
        /// which flange combos list it.
        /// </summary>
        private class MaterialItem
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public MaterialTarget Target { get; set; }
            public ObservableCollection<MaterialValueItem> ValuesUI { get; set; }
        }

        /// <summary>
        /// A row of the pick lists. Bold marks model load cases; group entries and restraint and
        /// element entries use normal weight.
        /// </summary>
        private class ListItem
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public FontWeight FontWeight { get; set; }
        }
    }
}
