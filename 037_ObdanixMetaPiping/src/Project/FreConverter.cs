/*
 * Expands directive lines in a Windows-1252 text file by splicing in the lines of the file each
 * one names, and reads header properties of such a file. Convert collects directive indices first,
 * then replaces each directive with the named file's lines and writes the result to a new path.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
namespace Obdanix.MetaPiping.Project
{
	public static class FreConverter
	{
		private const string CopierKeyword = "<copier-keyword>";
		private const string CopierFilePrefix = "<file-prefix>";
		private const string CopierPathSeparator = "<path-separator>";

		public static void Convert(string FreFilename, string newFreFilename)
		{
			string[] arr = default;
			List<string> newArr = default;
			string line = default;
			List<int> linesAtCopier = default;
			string[] copierLines = default;
			int lineCount2Do = default;
			arr = File.ReadAllLines(FreFilename, Encoding.GetEncoding("Windows-1252"));
			newArr = new List<string>(arr);
			linesAtCopier = new List<int>();
			lineCount2Do = arr.Length;
			// Scanning from the end stores indices in descending order, so splicing a later
			// directive never shifts the indices of earlier ones.
			while (lineCount2Do-- > 0)
			{
				line = arr[lineCount2Do];
				if (line.Length < 4)
					continue;
				if (line.Substring(0, 4).Trim().ToUpper() == CopierKeyword)
					linesAtCopier.Add(lineCount2Do);
			}
			foreach (int linesAtCopierIndex in linesAtCopier)
			{
				line = arr[linesAtCopierIndex];
				// The argument starts after the fifth character; empty, short or unprefixed
				// arguments leave the directive unchanged.
				string copierArgument = line.Length > 5 ? line.Substring(5).Trim() : "";
				if (copierArgument == "")
					continue;
				if (copierArgument.Length < 4)
					continue;
				if (copierArgument.Substring(0, 3).ToUpper() != CopierFilePrefix)
					continue;
				string copierFilename = copierArgument.Substring(3);
				// A name not found as given is retried under the source file's directory; if still
				// missing, the directive stays.
				if (!File.Exists(copierFilename))
				{
					copierFilename = Path.GetDirectoryName(FreFilename) + CopierPathSeparator + copierFilename;
					if (!File.Exists(copierFilename))
						continue;
				}
				// For example, a directive at index 10 naming a three-line file becomes those
				// lines at 10, 11 and 12; spliced lines are not scanned again.
				newArr.RemoveAt(linesAtCopierIndex);
				copierLines = File.ReadAllLines(copierFilename, Encoding.GetEncoding("Windows-1252"));
				for (int j = 0; j < copierLines.Length; j++)
				{
					newArr.Insert(linesAtCopierIndex + j, copierLines[j]);
				}
			}
			File.WriteAllLines(newFreFilename, newArr, Encoding.GetEncoding("Windows-1252"));
		}

		public static void GetFreProperties(string filename, out char code, out int edition, out int units, out int gravity,
			out string plant, out string engineer)
		{
			bool gra;
			string[] arr = File.ReadAllLines(filename, Encoding.GetEncoding("Windows-1252"));
			FreReader.ReadInfo(arr, out code, out edition, out units, out gra, out plant, out engineer);
			// ReadInfo's flag becomes 1 for true, 0 for false.
			gravity = gra ? 1 : 0;
		}

	}
}
