/*
 * Runs the whole program with two views on files from the data folder and checks the saved images.
 * It checks their size, an object near each expected spot, and background where the cube has left.
 * A second test reads a cleared 5x2 offscreen frame buffer through ScreenshotFrame.
 */
using System;
using System.Drawing;
using System.IO;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL4;
using OpenTK_tutorial;
using Xunit;

// Needs an X display with OpenGL 4.5: run under xvfb-run.
public class WindowTests
{
    static readonly Color background = Color.FromArgb(30, 30, 40);

    [Fact]
    public void TwoViewsWriteFilteredColourAndDepthImages()
    {
        // The path climbs four folders up from the build output, so it depends on that folder
        // layout.
        string data = Path.Combine(AppContext.BaseDirectory, "../../../../data/");
        string prefix = Path.Combine(Directory.CreateTempSubdirectory().FullName, "view");

        using (Window window = new Window(data + "points.csv", data + "mesh.obj", data + "texture.png", prefix, 2))
        {
            window.Run();
        }

        Bitmap view0 = new Bitmap(prefix + "_0.png"), depth0 = new Bitmap(prefix + "_0_depth.png");
        Bitmap view1 = new Bitmap(prefix + "_1.png"), depth1 = new Bitmap(prefix + "_1_depth.png");
        Assert.Equal(640, view0.Width);
        Assert.Equal(480, depth1.Height);

        // The cloud at the centre, the textured mesh below it, the cube on the right, then left.
        AssertObjectAt(view0, depth0, 320, 240);
        AssertObjectAt(view0, depth0, 320, 400);
        AssertObjectAt(view0, depth0, 480, 240);
        // View 1 is turned 180 degrees, so the cube at x = 0.8 moves from around x = 480 on screen
        // to around x = 160.
        AssertObjectAt(view1, depth1, 160, 240);
        Assert.Equal(background.ToArgb(), view1.GetPixel(480, 240).ToArgb());
        Assert.Equal(background.ToArgb(), view0.GetPixel(160, 240).ToArgb());
    }

    [Fact]
    public void ScreenshotFrameReadsWidthsThatAreNotAMultipleOfFour()
    {
        // This window only supplies the GL 4.5 context. The clear and the read-back use the 5x2
        // frame buffer.
        using (GameWindow context = new GameWindow(64, 64, GraphicsMode.Default, "", GameWindowFlags.Default, DisplayDevice.Default, 4, 5, GraphicsContextFlags.ForwardCompatible))
        {
            FrameBuffer frameBuffer = new FrameBuffer(5, 2);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, frameBuffer.ID);
            GL.ClearColor(background.R / 255f, background.G / 255f, background.B / 255f, 1.0f);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            FrameProcessor frame = frameBuffer.ScreenshotFrame();
            Assert.All(frame.colorMap, c => Assert.Equal(background.ToArgb(), c.ToArgb()));
        }
    }

    // Some pixel within 10 of (x, y) is drawn, with a depth nearer than the far plane.
    static void AssertObjectAt(Bitmap colour, Bitmap depth, int x, int y)
    {
        for (int i = x - 10; i <= x + 10; i++)
            for (int j = y - 10; j <= y + 10; j++)
                if (colour.GetPixel(i, j).ToArgb() != background.ToArgb() && depth.GetPixel(i, j).R < 255) return;
        Assert.Fail("nothing drawn near " + x + ", " + y);
    }
}
