/*
 * Manages material libraries stored as ".mat" files under "libraries/Materials" in the
 * application's data directory, including files in its subfolders. Load, save, delete and
 * existence checks all resolve a bare library name through GetLibraryFullPath. That method tries
 * the top level first and then searches the subfolders. AddLibrary, by contrast, always writes at
 * the top level. The static search helpers load every ".mat" file to filter by unit system or
 * target module, and they return bare names rather than paths.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Specification
{
    public class MaterialLibraryViewModel
    {
        /// <summary>
        /// Fixed at construction from the application's data directory, and every instance method
        /// resolves names against it.
        /// </summary>
        private string MaterialDirectory;

        private IObdanixApplication m_Application;

        public MaterialLibraryViewModel(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
            MaterialDirectory = Path.Combine(Path.Combine(aApplication.GetDatasDirectory(), "libraries"), "Materials");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMaterialDirectory()
        {
            return MaterialDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LibraryExists(string aFilename)
        {
            // This is also true for a library found only in a subfolder, because the path lookup
            // searches there as well.
            return File.Exists(MaterialLibraryViewModel.GetLibraryFullPath(MaterialDirectory, aFilename));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddLibrary(string aFilename)
        {
            // This is always a top-level path, and nothing checks for a same-named library in a
            // subfolder. Two files can then share a name, and later lookups return the top-level
            // one.
            string fullFilename = Path.Combine(this.MaterialDirectory, aFilename + ".mat");
            MaterialLibraryModel materialLibrary = new MaterialLibraryModel(aFilename);
            materialLibrary.SaveToFile(fullFilename);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteLibrary(string aFilename)
        {
            string fullFilename = MaterialLibraryViewModel.GetLibraryFullPath(this.MaterialDirectory, aFilename);
            if (File.Exists(fullFilename))
            {
                File.Delete(fullFilename);
            }
        }

        /// <summary>
        /// Resolves a bare name such as "Steel" to "&lt;dir&gt;/Steel.mat" if that file exists.
        /// Otherwise it returns the first listed file named exactly "Steel.mat" in any subfolder,
        /// for example "&lt;dir&gt;/Europe/Steel.mat". If nothing matches, the non-existent
        /// top-level path is still returned, so callers that care must check existence themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLibraryFullPath(string aMaterialDirectory, string aLibraryName)
        {
            string filename = Path.Combine(aMaterialDirectory, aLibraryName + ".mat");
            if (File.Exists(filename))
            {
                return filename;
            }
            List<string> files = new List<string>();
            FileUtils.RecursiveSearchSubDirectories(aMaterialDirectory, ref files);
            foreach (string candidateFilename in files)
            {
                // This compares the file name alone and is case-sensitive, so "steel.mat" does not
                // match the name "Steel".
                if (Path.GetFileName(candidateFilename) == aLibraryName + ".mat")
                {
                    filename = candidateFilename;
                    break;
                }
            }
            return filename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MaterialLibraryModel LoadLibrary(string aMaterialDirectory, string aFilename)
        {
            // An empty name returns null before any disk access is made.
            if (!(aFilename != ""))
            {
                return null;
            }
            string full = MaterialLibraryViewModel.GetLibraryFullPath(aMaterialDirectory, aFilename);
            // Needed because GetLibraryFullPath returns the top-level path even when no file
            // exists there.
            if (!File.Exists(full))
            {
                return null;
            }
            MaterialLibraryModel library = new MaterialLibraryModel("");
            library.LoadFromFile(full);
            return library;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveLibrary(string aFilename, MaterialLibraryModel library)
        {
            // Overwrites a nested file when one exists under that name. Otherwise it writes to the
            // top-level path, so saving an unknown name creates a new top-level library.
            string fullFilename = MaterialLibraryViewModel.GetLibraryFullPath(this.MaterialDirectory, aFilename);
            library.SaveToFile(fullFilename);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> FindLibrariesByUnits(string aMaterialDirectory, UNITSYSTEM aUnits, MaterialLibraryType aModule)
        {
            List<string> results = new List<string>();
            MaterialLibraryModel library;
            List<string> files = new List<string>();
            // Every ".mat" file in the tree is loaded to read its units and target, so the cost
            // grows with the number of files.
            FileUtils.RecursiveSearchSubDirectories(aMaterialDirectory, ref files);
            foreach (string filename in files)
            {
                string libName = Path.GetFileNameWithoutExtension(filename);
                // Skips files whose extension is not exactly ".mat" (case-sensitive). It also
                // skips a file named just ".mat", whose name without extension is empty.
                if (!(libName != "") || Path.GetExtension(filename) != ".mat")
                {
                    continue;
                }
                library = new MaterialLibraryModel("");
                library.LoadFromFile(filename);
                if (library.Units == aUnits && library.Target == aModule)
                {
                    // Only bare names are collected, so two libraries with the same name in
                    // different subfolders appear twice in the result.
                    results.Add(libName);
                }
            }
            return results;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> FindLibraries(string aMaterialDirectory, MaterialLibraryType aModule)
        {
            List<string> results = new List<string>();
            List<string> files = new List<string>();
            FileUtils.RecursiveSearchSubDirectories(aMaterialDirectory, ref files);
            foreach (string file in files)
            {
                string libName = Path.GetFileNameWithoutExtension(file);
                if (!(libName != "") || Path.GetExtension(file) != ".mat")
                {
                    continue;
                }
                MaterialLibraryModel library = new MaterialLibraryModel("");
                library.LoadFromFile(file);
                // Unlike FindLibrariesByUnits, this filter ignores the unit system and matches on
                // the target module only.
                if (library.Target == aModule)
                {
                    results.Add(libName);
                }
            }
            return results;
        }
    }
}
