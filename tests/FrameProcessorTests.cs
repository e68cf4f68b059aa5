/*
 * Tests FrameProcessor on tiny frames given as row-ordered depth and colour arrays. Most cases use
 * a 3x3 red frame where only the centre can change, then check the centre's final colour and
 * depth.
 */
using System.Drawing;
using System.IO;
using OpenTK_tutorial;
using Xunit;

public class FrameProcessorTests
{
    static readonly Color bg = Color.FromArgb(30, 30, 40), red = Color.FromArgb(200, 0, 0), blue = Color.FromArgb(0, 0, 200);

    // A 3x3 frame of red pixels with the given depths; only the centre is filtered.
    static FrameProcessor Frame(float[] depth, Color centre, int nearestIndex = -1)
    {
        Color[] colors = { red, red, red, red, centre, red, red, red, red };
        if (nearestIndex >= 0) colors[nearestIndex] = blue;
        return new FrameProcessor(3, 3, depth, colors);
    }

    [Fact]
    public void FilterOcclusionReplacesOnlyEnclosedObjectPixels()
    {
        // The centre at depth 0.8 lies behind every neighbour, and the nearest is index 2 at 0.4.
        // With a threshold of 0.05 it takes index 2's blue and 0.4.
        float[] enclosed = { 0.5f, 0.5f, 0.4f, 0.5f, 0.8f, 0.5f, 0.5f, 0.5f, 0.5f };

        FrameProcessor frame = Frame(enclosed, red, 2);
        frame.FilterOcclusion(bg, 0.05f);
        Assert.Equal(blue, frame.colorMap[4]);
        Assert.Equal(0.4f, frame.depthMap[4]);

        // The centre shares depth 0.8 with its right-hand column, so it is not enclosed and keeps
        // its values.
        frame = Frame(new float[] { 0.5f, 0.8f, 0.8f, 0.5f, 0.8f, 0.8f, 0.5f, 0.8f, 0.8f }, blue);
        frame.FilterOcclusion(bg, 0.05f);
        Assert.Equal(blue, frame.colorMap[4]);
        Assert.Equal(0.8f, frame.depthMap[4]);

        frame = Frame(enclosed, bg, 2);
        frame.FilterOcclusion(bg, 0.05f);
        Assert.Equal(bg, frame.colorMap[4]);
        Assert.Equal(0.8f, frame.depthMap[4]);
    }

    [Fact]
    public void FilterFillsHolesButKeepsTheSilhouette()
    {
        // The background centre at depth 1 is surrounded by object pixels, so it counts as a hole.
        // It takes blue and 0.4 from index 7, the nearest neighbour.
        FrameProcessor frame = Frame(new float[] { 0.5f, 0.5f, 0.5f, 0.5f, 1, 0.5f, 0.5f, 0.4f, 0.5f }, bg, 7);
        frame.Filter(bg);
        Assert.Equal(blue, frame.colorMap[4]);
        Assert.Equal(0.4f, frame.depthMap[4]);

        // Object pixels lie only on the left, so the centre counts as silhouette and stays
        // background at depth 1.
        frame = new FrameProcessor(3, 3, new float[] { 0.5f, 1, 1, 0.5f, 1, 1, 0.5f, 1, 1 },
                                   new[] { red, bg, bg, red, bg, bg, red, bg, bg });
        frame.Filter(bg);
        Assert.Equal(bg, frame.colorMap[4]);
        Assert.Equal(1, frame.depthMap[4]);
    }

    [Fact]
    public void SaveToFileWritesRowZeroAtTheBottom()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "frame");
        new FrameProcessor(2, 2, new[] { 0.5f, 0, 1, 1 }, new[] { red, blue, bg, bg }).SaveToFile(path);

        Bitmap colour = new Bitmap(path + ".png"), depth = new Bitmap(path + "_depth.png");
        Assert.Equal(red.ToArgb(), colour.GetPixel(0, 1).ToArgb());
        Assert.Equal(blue.ToArgb(), colour.GetPixel(1, 1).ToArgb());
        Assert.Equal(bg.ToArgb(), colour.GetPixel(0, 0).ToArgb());
        // Depth 0.5 is saved as grey 127 and depth 1 as white. Row 0 of the maps lands at y = 1,
        // the bottom row of the image.
        Assert.Equal(Color.FromArgb(127, 127, 127).ToArgb(), depth.GetPixel(0, 1).ToArgb());
        Assert.Equal(Color.White.ToArgb(), depth.GetPixel(1, 0).ToArgb());
    }
}
