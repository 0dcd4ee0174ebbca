/*
 * Command-line tool that takes a database file path and one of three table names, reads that table
 * through AccessContoller, joins the rows with "," and prints them as Base64 of UTF-16 text. A
 * missing file, a wrong argument count, an unknown name, a failed query or an empty table all
 * print an empty line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Obdanix.BeamStress.Access
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // Copies the current culture with "." as the decimal separator. It is set before the
            // query runs, so numbers turned to text in SelectCommand come out as "." already.
            var culture = new System.Globalization.CultureInfo(Thread.CurrentThread.CurrentCulture.Name)
            {
                NumberFormat = { NumberDecimalSeparator = "." }
            };

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            string response = "";
            if (args.Length == 2)
            {
                string mdbFile = args[0];
                string command = args[1];
                // Only these three names are accepted; any other value, like a missing file,
                // leaves response as "".
                if (File.Exists(mdbFile)
                    && (command == "Materials" || command == "Sections" || command == "Fasteners"))
                {
                    List<string> list = new List<string>();

                    var acessController = new AccessContoller(mdbFile);
                    switch(command)
                    {
                        case "Materials":
                            list = acessController.SelectCommand(AccessContoller.SELECT_ALL_FROM_MATERIAL_TABLE, AccessContoller.GetMaterialTableFields());
                            break;

                        case "Sections":
                            list = acessController.SelectCommand(AccessContoller.SELECT_ALL_FROM_SECTION_TABLE, AccessContoller.GetSectionTableFields());
                            break;

                        case "Fasteners":
                            list = acessController.SelectCommand(AccessContoller.SELECT_ALL_FROM_FASTENER_TABLE, AccessContoller.GetFastenerTableFields());
                            break;
                    }
                        

                    // An empty list means either no rows or a failed query, and both print an
                    // empty line.
                    if (list.Count > 0)
                    {
                        var content = string.Join(",", list.ToArray());
                        // Encoding.Unicode is UTF-16 little-endian, so readers must decode that
                        // way after Base64: the text "A" becomes bytes 41 00, printed as "QQA=".
                        response = Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes(content));
                    }
                }
            }

            Console.WriteLine(response);
        }
    }
}
