/*
 * Manages specification library files kept in a Specifications folder under the application's data
 * directory. The constructor fixes that folder once. Instance methods create, delete, save and
 * test libraries by name, resolving each name through the static GetLibraryFullPath. That method
 * appends the suffix from MethodDispatcher.HiddenString(1288) and, if no such file exists, falls
 * back to a recursive search of subdirectories. The usage queries load each file in the folder
 * through LoadLibrary, compare its material or pipe library name, and possibly its pipes, against
 * the given values, and stop at the first match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Specification
{
  public class SpecificationLibraryViewModel
  {
    #region - PRIVATE MEMBERS -

    private Obdanix.SDK.IObdanixApplication m_Application;

    /// <summary>
    /// Set in the constructor; every instance method reads and writes only under this folder.
    /// </summary>
    private String m_SpecificationDirectory;

    public SpecificationLibraryViewModel(Obdanix.SDK.IObdanixApplication aApplication)
    {
      m_Application = aApplication;
      // Path.Combine inserts a separator, so a data directory of C:\Data gives
      // C:\Data\Specifications.
      m_SpecificationDirectory = Path.Combine(aApplication.GetDatasDirectory(), "Specifications");
    }

    #endregion

    #region - PUBLIC METHODS -

    public string GetSpecificationDirectory()
    {
      return m_SpecificationDirectory;
    }

    public bool LibraryExists(string aFilename)
    {
      return File.Exists(GetLibraryFullPath(m_SpecificationDirectory, aFilename));
    }

    public void AddLibrary(string aFilename)
    {
      // This path is built directly rather than through GetLibraryFullPath, so a new library is
      // always written at the folder's top level and never into a subdirectory.
      string fullPath = Path.Combine(m_SpecificationDirectory, aFilename + Obdanix.Lists.MethodDispatcher.HiddenString(1288));
      SpecificationLibraryModel model = new SpecificationLibraryModel();
      model.SaveToFile(fullPath);
    }

    public void DeleteLibrary(string aFilename)
    {
      string fullPath = GetLibraryFullPath(m_SpecificationDirectory, aFilename);

      // The existence check means deleting a name that resolves to no file does nothing.
      if (File.Exists(fullPath))
      {
        File.Delete(fullPath);
      }
    }

    public static string GetLibraryFullPath(string aSpecificationDirectory, string aLibraryName)
    {
      string fullPath = Path.Combine(aSpecificationDirectory, aLibraryName + Obdanix.Lists.MethodDispatcher.HiddenString(1288));
      
      // The recursive search runs only when the top-level file is absent. The first entry whose
      // last path segment equals the name plus suffix wins. If nothing matches, the top-level path
      // is returned even though no file exists there.
      if (!(File.Exists(fullPath)))
      {
        List<string> allDirectories = new List<string>();
        Obdanix.Helper.FileUtils.RecursiveSearchSubDirectories(aSpecificationDirectory, ref allDirectories);
        foreach (string subDir in allDirectories)
        {
          if (System.IO.Path.GetFileName(subDir) == aLibraryName + Obdanix.Lists.MethodDispatcher.HiddenString(1288))
          {
            fullPath = subDir;
            break;
          }
        }
      }
      
      return fullPath;
    }

    public static SpecificationLibraryModel LoadLibrary(String aSpecificationDirectory, String aFilename)
    {
      String fullPath = "";
      // An empty name returns null without touching the disk. A name whose resolved path has no
      // file also returns null, so null means either case.
      if (aFilename != "")
      {
        fullPath = GetLibraryFullPath(aSpecificationDirectory, aFilename);
        if (File.Exists(fullPath))
        {
          var loadedLibrary = new SpecificationLibraryModel();
          loadedLibrary.LoadFromFile(fullPath);

          return loadedLibrary;
        }
        else
          return null;
      }
      return null;
    }

    public void SaveLibrary(String aFilename, SpecificationLibraryModel library)
    {
      // The library is saved wherever the name resolves, so one found in a subdirectory is written
      // back to that subdirectory path.
      String fullPath = GetLibraryFullPath(m_SpecificationDirectory, aFilename);
      library.SaveToFile(fullPath);
    }

    public bool MaterialLibraryIsUsedInSpecification(string aMaterialLibrary)
    {
      Boolean result = false;
      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        // The extension is stripped so that LoadLibrary can add the suffix back through
        // GetLibraryFullPath.
        string filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        SpecificationLibraryModel specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (specificationLibraryModel.MaterialLibrary == aMaterialLibrary)
        {
          result = true;
          break;
        }
      }
      return result;
    }

    public List<string> GetSpecificationsFromCodeAndEdition(int aCode, int aEdition)
    {
      // Every matching name is collected, not just the first, so the list is empty when no library
      // has both the given code and edition.
      List<string> result = new List<string>();

      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        var filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        var library = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (library.Code == aCode && library.Edition == aEdition)
          result.Add(filename);
      }

      return result;
    }


    public bool PipingLibraryIsUsedInSpecification(string aPipingLibrary)
    {
      Boolean result = false;
      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        string filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        SpecificationLibraryModel specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (specificationLibraryModel.PipeLibrary == aPipingLibrary)
        {
          result = true;
          break;
        }
      }
      return result;
    }



    public bool MaterialIsUsedInSpecification(string aMaterialLibrary, string aMaterialDenomination)
    {
      Boolean result = false;
      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        string filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        SpecificationLibraryModel specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (specificationLibraryModel.MaterialLibrary == aMaterialLibrary)
        {
          // Pipes are scanned only in libraries that use the given material library.
          foreach (SpecificationPipe pipe in specificationLibraryModel.Pipes)
          {
            if (pipe.Material == aMaterialDenomination)
            {
              result = true;
              break;
            }
          }
          // The inner break only leaves the pipe loop; this check also ends the file loop once a
          // match is found.
          if (result)
          {
            break;
          }
        }
      }
      return result;
    }

    public bool PipeSizeIsUsedInSpecification(string aPipingLibrary, string aPipeSize)
    {
      Boolean result = false;
      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        string filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        SpecificationLibraryModel specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (specificationLibraryModel.PipeLibrary == aPipingLibrary)
        {
          // Works like MaterialIsUsedInSpecification, but filters on the pipe library and compares
          // each pipe's DN with aPipeSize.
          foreach (SpecificationPipe pipe in specificationLibraryModel.Pipes)
          {
            if (pipe.DN == aPipeSize)
            {
              result = true;
              break;
            }
          }
          if (result)
          {
            break;
          }
        }
      }
      return result;
    }

    public bool ScheduleIsUsedInSpecification(string aPipingLibrary, string aSchedule)
    {
      Boolean result = false;
      foreach (string shortFilenameInDirectory in FileUtils.GetShortFilenamesInDirectory(this.m_SpecificationDirectory))
      {
        string filename = System.IO.Path.GetFileNameWithoutExtension(shortFilenameInDirectory);
        SpecificationLibraryModel specificationLibraryModel = SpecificationLibraryViewModel.LoadLibrary(this.m_SpecificationDirectory, filename);
        if (specificationLibraryModel.PipeLibrary == aPipingLibrary)
        {
          // Same two-level scan as PipeSizeIsUsedInSpecification, but compares each pipe's PN with
          // aSchedule.
          foreach (SpecificationPipe pipe in specificationLibraryModel.Pipes)
          {
            if (pipe.PN == aSchedule)
            {
              result = true;
              break;
            }
          }
          if (result)
          {
            break;
          }
        }
      }
      return result;
    }

    #endregion
  }
}
