/*
 * Reads a text file of space-separated rows, nine numbers each, into three flat float arrays: the
 * first three numbers of a row go to Vertex, the next three to Color and the last three to Normal.
 * After LoadFile, N rows give three arrays of length 3N each.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace OpenTK_tutorial
{
    internal class CSVFile
    {
        public float[] Vertex;
        public float[] Normal;
        public float[] Color;

        public void LoadFile(string filename)
        {
            // Sets the culture for the whole current thread, not just this method, so float.Parse
            // takes a dot as the decimal separator.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en");

            List<float> DataVertex = new List<float>();
            List<float> DataNormal = new List<float>();
            List<float> DataColor = new List<float>();

            using (FileStream fs = File.OpenRead(filename))
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8, true, 256))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    // Splits on single spaces, so a row with fewer than nine fields throws
                    // IndexOutOfRangeException, and an empty line or a doubled space fails in
                    // float.Parse; fields past the ninth are ignored.
                    String[] data = line.Split(" ");

                    float v1 = float.Parse(data[0]);
                    float v2 = float.Parse(data[1]);
                    float v3 = float.Parse(data[2]);
                    DataVertex.Add(v1);
                    DataVertex.Add(v2);
                    DataVertex.Add(v3);

                    float r = float.Parse(data[3]);
                    float g = float.Parse(data[4]);
                    float b = float.Parse(data[5]);
                    DataColor.Add(r);
                    DataColor.Add(g);
                    DataColor.Add(b);

                    float n1 = float.Parse(data[6]);
                    float n2 = float.Parse(data[7]);
                    float n3 = float.Parse(data[8]);
                    DataNormal.Add(n1);
                    DataNormal.Add(n2);
                    DataNormal.Add(n3);
                }
            }

            // The fields are replaced only after the whole file has parsed, so a failure partway
            // leaves the previous arrays in place.
            Vertex = DataVertex.ToArray();
            Normal = DataNormal.ToArray();
            Color = DataColor.ToArray();
        }
    }
}
