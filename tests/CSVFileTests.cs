/*
 * Checks that LoadFile splits each line of nine space-separated numbers into position, colour and
 * normal triples in file order. It also checks that an eight-number line throws
 * IndexOutOfRangeException.
 */
using System;
using System.IO;
using OpenTK_tutorial;
using Xunit;

public class CSVFileTests
{
    [Fact]
    public void LoadFileSplitsPositionColourAndNormal()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "1 2 3 0.1 0.2 0.3 0 0 1\n-4 5.5 6 1 0 0 0 1 0\n");

        CSVFile file = new CSVFile();
        file.LoadFile(path);

        Assert.Equal(new float[] { 1, 2, 3, -4, 5.5f, 6 }, file.Vertex);
        Assert.Equal(new float[] { 0.1f, 0.2f, 0.3f, 1, 0, 0 }, file.Color);
        Assert.Equal(new float[] { 0, 0, 1, 0, 1, 0 }, file.Normal);

        File.WriteAllText(path, "1 2 3 0.1 0.2 0.3 0 0\n");
        Assert.Throws<IndexOutOfRangeException>(() => file.LoadFile(path));
    }
}
