/*
 * Holds three plain parameter sets (screenshot display options, numerical result options and an
 * output file extension) and a view model that tracks the template, table and report file names
 * for a working directory. ReportingViewModel keeps those names in a ReportingModel and writes
 * them to a settings file inside the working directory whenever they are set or cleared.
 * GetReportingFiles clears the model and reloads it from that file. Every path is built with
 * Path.Combine on the working directory, so InitializeWorkingDirectory must run first; a null
 * directory makes Path.Combine throw ArgumentNullException. CanGenerateReport and the path getters
 * read whatever names the model holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.IO;
using System.Security.Policy;
using System.Windows;

namespace Obdanix.Reporting
{
    //Set parameters for screenshot
    public class ScreenshotParams
    {
       
        
        /// <summary>
        /// The getter hands back this same list instance, not a copy, so a caller that changes the
        /// returned list changes these parameters too.
        /// </summary>
        private List<string> m_Layers; 
        
        /// <summary>
        /// The view, mode and type selectors are plain ints with no range check; any value a caller
        /// sets is kept as is.
        /// </summary>
        private int m_View; 
        private int m_Mode;

        private int m_Type; 

       private int m_ResultType; 
        
        private int m_ReviewType; 
        private int m_LoadCase; 

        /// <summary>
        /// Factor is the only floating-point setting here; every other option is an int.
        /// </summary>
        private double m_Factor; 
        private int m_StressIndex; 
        private int m_StressMax;


        /// <summary>
        /// The Show flags are stored as ints rather than bools, so callers must agree on which
        /// values mean on and off.
        /// </summary>
        private int m_ShowNodes; 
        private int m_ShowOrigin;

        private int m_ShowAxis; 
        private int m_ShowLabels;

        //Set of Layers  
        public List<string> Layers {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            { 
                return m_Layers;
                 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_Layers = value; } }
      
        
        public int View {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_View; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_View = value; } }


        public int Mode {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return m_Mode; 
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                m_Mode = value; 
            } 
        }

        public int Type {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_Type; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_Type = value; } }

        
        public int ResultType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ResultType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ResultType = value; } }
       
        
        public int ReviewType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ReviewType; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ReviewType = value; } }
       
      
        public int LoadCase {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return m_LoadCase; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                m_LoadCase = value; }
                
        }
       
        
        public double Factor {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_Factor; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_Factor = value; }
                
        }
       
       
        public int StressIndex {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_StressIndex; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_StressIndex = value; } }
       
        public int StressMax {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_StressMax = value;
   
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_StressMax;
                
            }
        }
        
       
        public int ShowNodes {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ShowNodes; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ShowNodes = value; } }
       
        public int ShowOrigin {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ShowOrigin; } 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ShowOrigin = value; } }
       
        
        public int ShowAxis {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ShowAxis; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ShowAxis = value; } }
        
       
        public int ShowLabels {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_ShowLabels; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_ShowLabels = value; } }

}
    //Set parameters for numerical ouput
    public class ResultParams
    {
        /// <summary>
        /// As in ScreenshotParams, the layer list is shared by reference with whoever set it.
        /// </summary>
        private List<string> m_Layers; 
        private int m_LoadCase; 
        private int m_StressIndex; 
        /// <summary>
        /// NMax is stored without any check, so zero or a negative value is kept unchanged.
        /// </summary>
        private int m_NMax; 

        //set of Layers  
        public List<string> Layers { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_Layers; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_Layers = value; } }
        
        public int LoadCase {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get

            { 
                return m_LoadCase;

            } 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set 
            { 
                m_LoadCase = value; 
            } 
        }

        public int StressIndex {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
            { 
                return m_StressIndex; 
            } 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set 
            { 
                m_StressIndex = value; }
        }


        public int NMax {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {

                return m_NMax;
                
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                m_NMax = value; }
        }
    }
    //Set parameters for output file
    public class FileParams 
    {
        /// <summary>
        /// The extension is stored exactly as given; nothing here adds or strips a leading dot.
        /// </summary>
        private string m_Ext; 
        
       public string Ext {
           [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
           get {

               return m_Ext; }
           [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
           set {
               m_Ext = value;

           }
       }  
    }
  
    //ViewModel for reporting
    public class ReportingViewModel 
    {
        /// <summary>
        /// Base folder for every path this class builds; it stays null until
        /// InitializeWorkingDirectory is called.
        /// </summary>
        private string m_WorkingDirectory; 
        /// <summary>
        /// Holds the three file names, each relative to the working directory, plus the save and
        /// load logic for the settings file.
        /// </summary>
        private ReportingModel m_Model = new ReportingModel();


        //Set working directory where saving the files 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializeWorkingDirectory(string aDirectory) {
            
            m_WorkingDirectory = aDirectory; 
        }

        //Remove output files
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveReportingFiles() {
            
            // The files are deleted before the names are cleared because each path getter reads
            // the current names from the model. If the names were cleared first, the paths would
            // point at the working directory itself and nothing would be deleted.
            if (File.Exists(GetTemplateFilename()))
            {
                // Any failure to delete is swallowed, so a locked file stays on disk even though
                // its name is still cleared below.
                TryRemovingFile(GetTemplateFilename());
            }
            if (File.Exists(GetTableFilename()))
            {
                TryRemovingFile(GetTableFilename());
            }
            if (File.Exists(GetReporFilename()))
            {
                TryRemovingFile(GetReporFilename());
            }
            // Clearing the names and saving them makes later loads and CanGenerateReport treat the
            // report as not set up.
            m_Model.TemplateFilename = ""; 
            m_Model.TableFilename = ""; 
            m_Model.ReportFilename = ""; 
            m_Model.SaveToFile(GetSettingsFilename()); 
        }
        //Set output files
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetReportingFiles(string aTemplateFilename, string aTableFilename, string aReportFilename) {
           
            m_Model.TemplateFilename = aTemplateFilename; 
            m_Model.TableFilename = aTableFilename; 
            m_Model.ReportFilename = aReportFilename; 
            // The names are saved right away, so a later GetReportingFiles from a new view model
            // with the same directory sees them.
            m_Model.SaveToFile(GetSettingsFilename()); 
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetReportingFiles(out string aTemplateFilename, out string aTableFilename, out string aReportFilename)
        {

            // Clearing first means a missing settings file returns the cleared model values rather
            // than names left over from an earlier call.
            m_Model.Clear(); 
            string v;
            v = GetSettingsFilename(); 
            if (File.Exists(v))
            {
                m_Model.LoadFromFile(v);
            }
            aTemplateFilename = m_Model.TemplateFilename; 
            aTableFilename = m_Model.TableFilename; 
            aReportFilename = m_Model.ReportFilename; 
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanGenerateReport()
        {
            // With an empty template or table name, the combined path is the working directory
            // itself, and File.Exists returns false for a directory, so the check fails.
            if (File.Exists(GetTemplateFilename()) && File.Exists(GetTableFilename()))
            {
                // The report file does not have to exist yet; only a non-empty report name is
                // required, since the report is the output.
                if (m_Model.ReportFilename != "")
                    return true;
            }
            return false; 
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetSettingsFilename() {
           
            // The settings file is named after the working directory's last segment, so
            // "C:\proj\Beam" gives "C:\proj\Beam\Beam" followed by JSON_FILE. A trailing separator
            // makes that segment empty, leaving JSON_FILE alone as the name, and a dotted folder
            // such as "Beam.v2" loses its ".v2".
            return System.IO.Path.Combine(this.m_WorkingDirectory, Path.GetFileNameWithoutExtension(this.m_WorkingDirectory) + ReportingConstant.JSON_FILE); 
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTemplateFilename() {
            
            // If the stored name is a rooted path, Path.Combine returns it unchanged and the
            // working directory is ignored.
            return Path.Combine(this.m_WorkingDirectory, m_Model.TemplateFilename); }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTableFilename() {
            return Path.Combine(this.m_WorkingDirectory, m_Model.TableFilename); }
       
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetReporFilename() {

            // The stored report name loses its directory part and its extension, then gets
            // REPORT_EXTENSION, so "out.docx" becomes "out" followed by REPORT_EXTENSION. An empty
            // name leaves REPORT_EXTENSION alone as the file name.
            string v = Path.GetFileNameWithoutExtension(m_Model.ReportFilename) + ReportingConstant.REPORT_EXTENSION;

            return Path.Combine(this.m_WorkingDirectory, v); 

        }
        //Try to remove a file
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TryRemovingFile(string aFilename) {
            // Every exception from Delete is ignored, so callers never learn whether the file was
            // actually removed.
            try
            {
                System.IO.File.Delete(aFilename); }
            catch { } }
    }
}
