/*
 * Manages piping libraries stored as ".psg" files under "libraries/Piping" in the application's
 * data directory, including its subfolders. Name lookups go through GetLibraryFullPath. It prefers
 * a top-level file, otherwise takes the first matching file name in a subfolder, and otherwise
 * falls back to the top-level path. AddLibrary always creates the file at the top level. The
 * listing methods load each ".psg" file and return the bare names of those that have pipe groups
 * or that match a unit system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Specification
{
	public class PipingLibraryViewModel
	{
		/// <summary>
		/// Set once in the constructor, and the instance methods resolve library names against it.
		/// </summary>
		private string PipingDirectory;

		private IObdanixApplication m_Application;

		public PipingLibraryViewModel(IObdanixApplication aApplication)
		{
			m_Application = aApplication;
			PipingDirectory = Path.Combine(Path.Combine(aApplication.GetDatasDirectory(), "libraries"), "Piping");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetPipingDirectory()
		{
			return PipingDirectory;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LibraryExists(string aFilename)
		{
			return File.Exists(GetLibraryFullPath(PipingDirectory, aFilename));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddLibrary(string aFilename)
		{
			// Nothing checks for a same-named library in a subfolder. If one exists, this new
			// top-level file wins in later lookups.
			string fullFilename = Path.Combine(PipingDirectory, aFilename + ".psg");
			new PipingLibraryModel(aFilename).SaveToFile(fullFilename);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteLibrary(string aFilename)
		{
			string text = GetLibraryFullPath(PipingDirectory, aFilename);
			if (File.Exists(text))
			{
				File.Delete(text);
			}
		}

		/// <summary>
		/// Resolves names the same way as the material version. For example, "Carbon" gives
		/// "&lt;dir&gt;/Carbon.psg" if that exists, otherwise the first listed subfolder file named
		/// exactly "Carbon.psg". If neither is found, it returns the top-level path even though no
		/// file is there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetLibraryFullPath(string aPipinglDirectory, string aLibraryName)
		{
			string text = Path.Combine(aPipinglDirectory, aLibraryName + ".psg");
			if (File.Exists(text))
			{
				return text;
			}
			List<string> list = new List<string>();
			FileUtils.RecursiveSearchSubDirectories(aPipinglDirectory, ref list);
			foreach (string item in list)
			{
				if (Path.GetFileName(item) == aLibraryName + ".psg")
				{
					text = item;
					break;
				}
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static PipingLibraryModel LoadLibrary(string aPipingDirectory, string aFilename)
		{
			// An empty name returns null without touching the disk.
			if (!(aFilename != ""))
			{
				return null;
			}
			string text = GetLibraryFullPath(aPipingDirectory, aFilename);
			// Guards against the non-existent fallback path that GetLibraryFullPath can return.
			if (!File.Exists(text))
			{
				return null;
			}
			PipingLibraryModel pipingLibraryModel = new PipingLibraryModel("");
			pipingLibraryModel.LoadFromFile(text);
			return pipingLibraryModel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveLibrary(string aFilename, PipingLibraryModel library)
		{
			// Writes over a nested file if one is found; otherwise a new file is created at the
			// top level.
			string fullFilename = GetLibraryFullPath(PipingDirectory, aFilename);
			library.SaveToFile(fullFilename);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<string> GetPipeLibraries()
		{
			List<string> list = new List<string>();
			List<string> files = new List<string>();
			FileUtils.RecursiveSearchSubDirectories(PipingDirectory, ref files);
			foreach (string item in files)
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(item);
				// The extension comparison is case-sensitive, and a file named just ".psg" is
				// skipped because its name without extension is empty.
				if (!(fileNameWithoutExtension != "") || Path.GetExtension(item) != ".psg")
				{
					continue;
				}
				PipingLibraryModel pipingLibraryModel = new PipingLibraryModel("");
				pipingLibraryModel.LoadFromFile(item);
				// Libraries with no pipe groups are left out, and the unit system is not checked
				// here.
				if (pipingLibraryModel.PipeGroups.Count <= 0)
				{
					continue;
				}
				list.Add(fileNameWithoutExtension);
			}
			return list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> FindLibrariesByUnits(string aPipingDirectory, UNITSYSTEM aUnits)
		{
			List<string> list = new List<string>();
			List<string> files = new List<string>();
			// Loads every ".psg" file in the tree to compare its unit system; a file with an empty name
			// is skipped.
			FileUtils.RecursiveSearchSubDirectories(aPipingDirectory, ref files);
			foreach (string item in files)
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(item);
				if (!(fileNameWithoutExtension != "") || Path.GetExtension(item) != ".psg")
				{
					continue;
				}
				PipingLibraryModel pipingLibraryModel = new PipingLibraryModel("");
				pipingLibraryModel.LoadFromFile(item);
				if (pipingLibraryModel.Units == aUnits)
				{
					// Names are bare, so same-named files in different subfolders are listed
					// twice.
					list.Add(fileNameWithoutExtension);
				}
			}
			return list;
		}
	}
}
