/*
 * A dialog that checks solver output against stored reference results, one model at a time. Each
 * of two buttons reads one list file, where every usable line names a model file and an optional
 * linked file relative to the list's folder. For each model it builds and runs a solver, loads the
 * matching reference results into a second solver, and compares load cases, frequencies and
 * stresses through one shared comparator. It writes only the differences that fail, plus a pass or
 * fail line per model and an overall verdict, to the results box, which the save button can write
 * to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;

using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;


namespace Obdanix.Aster.Core
{
    /// <summary>
    /// AsterValidation.xaml にある AsterValidation の相互作用ロジック
    /// </summary>
    public partial class AsterValidation : Window
    {
#region "DATA"
		/// <summary>
		/// Settings for the run, set only by the constructor and read by RunValidation for every
		/// model of either list.
		/// </summary>
		string _AsterPath = null;
		string _Version = null;
		string _MetaPipingList = null;
		string _MetaStructureList = null;
		bool _SolverOption = false;
#endregion

		/// <summary>
		/// The validation of a solver (its path and kind) for one program version, over the
		/// pressure-vessel and piping lists of models; an empty list path leaves its run out.
		/// </summary>
		public AsterValidation(string asterPath, bool solverOption, string version, string pressureVesselList, string pipingList)
		{
			InitializeComponent();
			_AsterPath = asterPath;
			_SolverOption = solverOption;
			_Version = version;
			_MetaStructureList = pressureVesselList;
			_MetaPipingList = pipingList;
		}

#region "LOGIC"
		/// <summary>
		/// Runs the list given to the constructor as the piping list; the title argument only goes
		/// into the report header.
		/// </summary>
		void btnMetaPiping_Click(object sender, RoutedEventArgs e)
		{
			RunValidation(_MetaPipingList, AccountCandidateMessage.HiddenString(0));
		}

		/// <summary>
		/// Runs the list given to the constructor as the pressure-vessel list, with its own header
		/// title.
		/// </summary>
		void btnMetaStructure_Click(object sender, RoutedEventArgs e)
		{
			RunValidation(_MetaStructureList, AccountCandidateMessage.HiddenString(4));
		}

		/// <summary>
		/// Writes the report exactly as shown in the results box; if the dialog is cancelled, no
		/// file is written.
		/// </summary>
		void btnSave_Click(object sender, RoutedEventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog { Filter = AccountCandidateMessage.HiddenString(8) };
			bool? result = dialog.ShowDialog();
			if (result == true)
			{
				File.WriteAllText(dialog.FileName, txtResults.Text);
			}
		}

		void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Validates every model named in listFile and builds the report in txtResults, stopping
		/// early on a gate failure, a missing list or a solver run error.
		/// </summary>
		void RunValidation(string listFile, string title)
		{
			// When this check returns false the method does nothing at all, and the previous
			// report stays on screen.
			if (!AccountCandidateMessage.WritePrototype(0))
			{
				return;
			}

			// Labels picked by comparator.iMaxD, so that index has to fall in 0 to 5; the reaction
			// labels below share that range, and the force labels cover 0 to 7.
			var displacementComponents = new string[] { AccountCandidateMessage.HiddenString(12), AccountCandidateMessage.HiddenString(16), 
			AccountCandidateMessage.HiddenString(20), AccountCandidateMessage.HiddenString(24), AccountCandidateMessage.HiddenString(28), AccountCandidateMessage.HiddenString(32) };


			var reactionComponents = new string[] { AccountCandidateMessage.HiddenString(36), AccountCandidateMessage.HiddenString(40), 
			AccountCandidateMessage.HiddenString(44), AccountCandidateMessage.HiddenString(48), AccountCandidateMessage.HiddenString(52), AccountCandidateMessage.HiddenString(56) };


			var forceComponents = new string[] { AccountCandidateMessage.HiddenString(60), AccountCandidateMessage.HiddenString(64), 
			AccountCandidateMessage.HiddenString(68), AccountCandidateMessage.HiddenString(72), AccountCandidateMessage.HiddenString(76), AccountCandidateMessage.HiddenString(80),
			AccountCandidateMessage.HiddenString(84), AccountCandidateMessage.HiddenString(88) };

			// This check comes before txtResults.Clear, so a missing list shows a message box and
			// leaves the old report in place.
			if (!File.Exists(listFile))
			{
				MessageBox.Show(AccountCandidateMessage.HiddenString(92) + listFile + AccountCandidateMessage.HiddenString(96));
				return;
			}

			// These sets start empty and the same instances go to SetSolutions for every model;
			// this method never reads them or adds to them.
			HashSet<Node> nodes = new HashSet<Node>();
			HashSet<Element> elements = new HashSet<Element>();
			HashSet<Node> restraints = new HashSet<Node>();

			string format = AccountCandidateMessage.HiddenString(100);

			txtResults.Clear();
			txtResults.AppendText(AccountCandidateMessage.HiddenString(104));
			txtResults.AppendText(AccountCandidateMessage.HiddenString(108) + title + AccountCandidateMessage.HiddenString(112) + _Version + AccountCandidateMessage.HiddenString(116));
			txtResults.AppendText(AccountCandidateMessage.HiddenString(104));
			txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
			txtResults.AppendText(string.Format(AccountCandidateMessage.HiddenString(120), DateTime.Now));
			txtResults.AppendText(AccountCandidateMessage.HiddenString(116));

			// Model paths in the list are relative to the list file's own folder, joined with a
			// fixed separator string.
			string directory = System.IO.Path.GetDirectoryName(listFile);
			StreamReader reader = new StreamReader(listFile, Encoding.UTF8);

			bool allPassed = true;
			ResultsComparator comparator = new ResultsComparator();

			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();

				// Blank lines and lines starting with '*' are skipped, but a line of only spaces
				// is not, because its first character is a space.
				if (line == "")
				{
					continue;
				}

				if (line[0] == '*')
				{
					// Comments
					continue;
				}

				// The line is split on single spaces: part 0 is the model and part 1 the optional
				// linked file; any further parts are ignored. For example, "m1 l1" gives the model
				// directory+sep+"m1", and the link is the model's own folder+sep+"l1". A leading
				// space or a double space makes empty parts.
				string[] parts = line.Split(' ');
				string modelFile = directory + AccountCandidateMessage.HiddenString(124) + parts[0];

				string link = "";
				if (parts.Length > 1)
				{
					link = System.IO.Path.GetDirectoryName(modelFile) + AccountCandidateMessage.HiddenString(124) + parts[1];
				}

				txtResults.AppendText(AccountCandidateMessage.HiddenString(104));
				txtResults.AppendText(AccountCandidateMessage.HiddenString(128) + parts[0] + AccountCandidateMessage.HiddenString(116));

				Model model = new Model(ObdanixModule.kAster);
				model.LoadFromFile(modelFile);

				AsterSolver solver = new AsterSolver(_AsterPath, model, modelFile, link, _SolverOption);

				// IgnoreWarnings is set after the analysis model is built and before Run, so it
				// only affects the run itself.
				solver.BuildAnalysisModel(false);
				solver.IgnoreWarnings = true;
				// A non-zero return aborts the whole list: the reader is closed and no overall
				// verdict is written, so the report ends at the failing model.
				if (solver.Run() != 0)
				{
					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(132));
					MessageBox.Show(AccountCandidateMessage.HiddenString(132));
					reader.Close();
					return;
				}

				// The reference solver is built from the one just run and then given the stored
				// results file, which has the model's path with its extension changed.
				AsterSolver reference = new AsterSolver(solver);
				reference.OpenResults(System.IO.Path.ChangeExtension(modelFile, AccountCandidateMessage.HiddenString(136)));

				comparator.SetSolutions(solver, reference, nodes, elements, restraints, false, false);

				bool passed = true;

				// A load case passes when CompareLoadCase returns 0. Any other value marks the
				// model failed and reports the largest displacement, reaction, reaction totals and
				// force differences that the comparator recorded.
				foreach (LoadCase loadCase in solver.GetLoadCases())
				{
					if (comparator.CompareLoadCase(loadCase) == 0)
					{
						continue;
					}

					passed = false;

					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(140) + loadCase.Number.ToString() + AccountCandidateMessage.HiddenString(144));

					txtResults.AppendText(AccountCandidateMessage.HiddenString(148) + comparator.nodeMaxD + AccountCandidateMessage.HiddenString(152) + displacementComponents[comparator.iMaxD] + AccountCandidateMessage.HiddenString(116));
					// Displacement values and their absolute tolerance are scaled by 1000 before
					// formatting, but the relative tolerance is not; the reaction and force lines
					// below are printed unscaled.
					txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + (comparator.maxD1 * 1000).ToString(format) + AccountCandidateMessage.HiddenString(160) + (comparator.maxD2 * 1000).ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxD.ToString(format) + AccountCandidateMessage.HiddenString(168) + (comparator.epsAbsMaxD * 1000).ToString(format) + AccountCandidateMessage.HiddenString(116));

					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(172) + comparator.nodeMaxR + AccountCandidateMessage.HiddenString(152) + reactionComponents[comparator.iMaxR] + AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxR1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxR2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxR.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxR.ToString(format) + AccountCandidateMessage.HiddenString(116));

					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					// Three total components for each solution: reacTot1 comes from the run just
					// made and reacTot2 from the reference.
					txtResults.AppendText(AccountCandidateMessage.HiddenString(176) + comparator.reacTot1[0].ToString(format) + AccountCandidateMessage.HiddenString(180) + comparator.reacTot1[1].ToString(format) + AccountCandidateMessage.HiddenString(180) + comparator.reacTot1[2].ToString(format) + AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(184) + comparator.reacTot2[0].ToString(format) + AccountCandidateMessage.HiddenString(180) + comparator.reacTot2[1].ToString(format) + AccountCandidateMessage.HiddenString(180) + comparator.reacTot2[2].ToString(format) + AccountCandidateMessage.HiddenString(116));

					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(188) + comparator.elemMaxF + AccountCandidateMessage.HiddenString(152) + forceComponents[comparator.iMaxF] + AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxF1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxF2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxF.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxF.ToString(format) + AccountCandidateMessage.HiddenString(116));

					// Each stress block is printed only when the comparator gave it a non-empty
					// element or node name.
					if (comparator.elemMaxS != "")
					{
						txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(192) + comparator.elemMaxS + AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxS1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxS2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxS.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxS.ToString(format) + AccountCandidateMessage.HiddenString(116));
					}

					if (comparator.nodeMaxSa != "")
					{
						txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(196) + comparator.nodeMaxSa + AccountCandidateMessage.HiddenString(152) + comparator.iMaxSa.ToString() + AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxSa1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxSa2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxSa.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxSa.ToString(format) + AccountCandidateMessage.HiddenString(116));
					}

					if (comparator.elemMaxSj != "")
					{
						txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(200) + comparator.elemMaxSj + AccountCandidateMessage.HiddenString(152) + comparator.iMaxSj.ToString() + AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxSj1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxSj2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxSj.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxSj.ToString(format) + AccountCandidateMessage.HiddenString(116));
					}
				}

				List<double> frequencies = solver.GetFrequencies();

				// Frequencies are compared only when the new run produced some. A count mismatch
				// is reported, but it does not fail the model on its own; only CompareFrequencies
				// decides that.
				if (frequencies.Count != 0)
				{
					List<double> referenceFrequencies = reference.GetFrequencies();

					if (frequencies.Count != referenceFrequencies.Count)
					{
						txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(string.Format(AccountCandidateMessage.HiddenString(204), frequencies.Count, referenceFrequencies.Count));
					}

					if (!comparator.CompareFrequencies(frequencies, referenceFrequencies))
					{
						passed = false;
						txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
						// ifreq is zero-based, so the report shows it plus one; index 0 prints as
						// 1.
						txtResults.AppendText(AccountCandidateMessage.HiddenString(208) + (comparator.ifreq + 1).ToString() + AccountCandidateMessage.HiddenString(116));
						txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.freq1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.freq2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxFr.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxFr.ToString(format) + AccountCandidateMessage.HiddenString(116));
					}
				}

				// Two stress checks with arguments 0 and -1 both fill the same elemMaxS and maxS
				// fields. Each report therefore reads them right after its own call, before the
				// second call overwrites them.
				if (comparator.CompareStresses(0) != 0)
				{
					passed = false;
					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(212));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(216) + comparator.elemMaxS + AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxS1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxS2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxS.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxS.ToString(format) + AccountCandidateMessage.HiddenString(116));
				}

				if (comparator.CompareStresses(-1) != 0)
				{
					passed = false;
					txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(220));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(216) + comparator.elemMaxS + AccountCandidateMessage.HiddenString(116));
					txtResults.AppendText(AccountCandidateMessage.HiddenString(156) + comparator.maxS1.ToString(format) + AccountCandidateMessage.HiddenString(160) + comparator.maxS2.ToString(format) + AccountCandidateMessage.HiddenString(164) + comparator.epsRelMaxS.ToString(format) + AccountCandidateMessage.HiddenString(168) + comparator.epsAbsMaxS.ToString(format) + AccountCandidateMessage.HiddenString(116));
				}

				txtResults.AppendText(AccountCandidateMessage.HiddenString(116));

				// One failing load case, frequency or stress check fails the whole model, and any
				// failed model clears allPassed.
				if (passed)
				{
					txtResults.AppendText(AccountCandidateMessage.HiddenString(224));
				}
				else
				{
					allPassed = false;
					txtResults.AppendText(AccountCandidateMessage.HiddenString(228));
				}

				// Scrolling after each model keeps the newest result in view while the loop runs.
				txtResults.ScrollToEnd();
			}

			txtResults.AppendText(AccountCandidateMessage.HiddenString(116));
			txtResults.AppendText(AccountCandidateMessage.HiddenString(104));

			// A list with no usable lines leaves allPassed true, so the pass verdict is printed
			// even though no model was checked.
			if (allPassed)
			{
				txtResults.AppendText(AccountCandidateMessage.HiddenString(232));
			}
			else
			{
				txtResults.AppendText(AccountCandidateMessage.HiddenString(236));
			}

			txtResults.ScrollToEnd();
			reader.Close();
		}
#endregion
	}
}
