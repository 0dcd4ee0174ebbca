/*
 * Holds a versioned set of template, table and report file names and stores them as JSON through
 * Newtonsoft.Json. LoadFromFile reads the file into a new instance and copies it onto this one
 * through Clone. When the file is absent, LoadFromFile creates it from the current values instead.
 * SaveToFile sets Version to 1 before writing.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Obdanix.Reporting
{
    public class ReportingModel
    {
        public int Version { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string TemplateFilename { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string TableFilename { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string ReportFilename { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Only the three file names are reset to empty strings, and Version keeps its value.
            TemplateFilename = "";
            TableFilename = "";
            ReportFilename = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(ReportingModel aSource)
        {
            Version = aSource.Version;
            TemplateFilename = aSource.TemplateFilename;
            TableFilename = aSource.TableFilename;
            ReportFilename = aSource.ReportFilename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string aFilename)
        {
            if (!File.Exists(aFilename))
            {
                // A missing file is created from the current values, with Version set to 1. The
                // method still returns false, so the caller knows nothing was loaded.
                SaveToFile(aFilename);
                return false;
            }

            try
            {
                var data = JsonConvert.DeserializeObject<ReportingModel>(File.ReadAllText(aFilename));
                if (data == null)
                {
                    return false;
                }
                // DeserializeObject builds a separate object, so its values must be copied onto
                // this instance.
                Clone(data);
            }
            catch (Exception e) when (e is InvalidCastException || e is JsonException)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            // This also changes Version on the in-memory object, not only in the file.
            Version = 1;
            try
            {
                // Any error from serializing or writing is discarded, so the caller gets no sign
                // that the save failed.
                var jsonStr = JsonConvert.SerializeObject(this);
                File.WriteAllText(aFilename, jsonStr);
            }
            catch (Exception)
            {
            }
        }
    }
}
