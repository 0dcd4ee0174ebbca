using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Class responsible for the parsing of the Entities collection and the serialization into ASC data. Serialization bases the decision to export surfaces on the Visible and Selected properties of the entities.
    /// </summary>
    public class WriteASC : WriteFileAsync
    {
        private readonly FastPointCloud fastPointCloud;
        private readonly char separator;

        /// <summary>
        /// Initializes WriteASC object and the target file name.
        /// </summary>
        /// <param name="fastPointCloud"><see cref="FastPointCloud"/> input entity to be serialized.</param>
        /// <param name="fileName">File name that will be created during the write operation.</param>
        /// <param name="separator">Separator used between coordinates.</param>
        public WriteASC(FastPointCloud fastPointCloud, string fileName, char separator = ' ') : base(new WriteParams(new List<Entity> {fastPointCloud}) , fileName)
        {
            this.fastPointCloud = fastPointCloud;
            this.separator = separator;
        }

        /// <summary>
        /// Initializes WriteASC object and the stream to write.
        /// </summary>
        /// <param name="stream">Stream that will be used during the write operation. The Stream will not be closed at the end of the write operation.</param>
        /// <param name="fastPointCloud"><see cref="FastPointCloud"/> input entity to be serialized.</param>
        /// <param name="separator">Separator used between coordinates.</param>
        public WriteASC(FastPointCloud fastPointCloud, Stream stream, char separator = ' ') : base(new WriteParams(new List<Entity> { fastPointCloud }), stream)
        {
            this.fastPointCloud = fastPointCloud;
            this.separator = separator;
        }

        /// <summary>
        /// Supported linear units display mode type.
        /// </summary>
        public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.Millimeters;

        /// <summary>
        /// Serializes the Entities collection into a ASC file.
        /// </summary>
        /// <param name="worker">BackgroundWorker instance used for running the serialization operation on a separate thread.</param>
        /// <param name="doWorkEventArgs">DoWorkEventArgs instance used for running the serialization operation on a separate thread.</param>
        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            WriteASCInternal(worker, doWorkEventArgs);
        }

        /// <summary>
        /// Writes the ASC data into the destination file.
        /// </summary>
        private void WriteASCInternal(BackgroundWorker bw, DoWorkEventArgs e)
        {
            try
            {
                TextWriter writer = new StreamWriter(Stream ?? File.Open(FileName, FileMode.Create, FileAccess.Write, FileShare.None), Encoding.ASCII);
                SetWriter(writer);

                int countAll = 0;
                // Progress total is the array length while the counter increases once per point
                // (every third element), so progress tops out near a third before the final jump
                // to 100.
                int total = fastPointCloud.PointArray.Length;

               // PointArray is flat x, y, z triples; the color values are read at the same flat
               // index i, i+1, i+2, so ColorArray is assumed to use the same stride of 3.
               for (int i = 0; i < fastPointCloud.PointArray.Length; i+=3)
               {
                   // Coordinates use the invariant culture so the decimal mark is always '.'.
                   string line = fastPointCloud.PointArray[i].ToString(CultureInfo.InvariantCulture) + separator + fastPointCloud.PointArray[i + 1].ToString(CultureInfo.InvariantCulture) + separator + fastPointCloud.PointArray[i + 2].ToString(CultureInfo.InvariantCulture);
                   if (fastPointCloud.ColorArray != null)
                       line += separator + fastPointCloud.ColorArray[i].ToString() + separator + fastPointCloud.ColorArray[i + 1] + separator + fastPointCloud.ColorArray[i + 2];
                   writer.WriteLine(line);

                   // On cancellation the method returns early; the lines already written stay in
                   // the output and the finally block still closes the stream.
                   if (!UpdateProgressAndCheckCancelled(++countAll, total, ComposingText, bw, e))
                        return;
                }
               UpdateProgressTo100(ComposingText, bw);
            }
            catch (Exception ex)
            {
                log.AppendLine(ex.Message);
                // Unlike the STL reader, write errors are logged and then rethrown to the caller.
                throw new EyeshotException(ex.Message);
            }
            finally
            {
                CloseStream();
            }
        }
    }
}
