/*
 * Opens a 640x480 OpenGL 4.5 window. On load it builds two shader programs that share fixed view
 * and projection matrices, plus a point cloud, a cube and a textured mesh. Each render frame turns
 * the cloud and cube by an equal share of a full turn, draws the scene offscreen, reads the frame
 * back, filters it and saves it under the prefix and view index. It then draws again for the
 * window. The view counter advances once per frame, and the window exits when it reaches the view
 * count.
 */
using System;
using System.IO;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL4;
using Color = System.Drawing.Color;

namespace OpenTK_tutorial
{
    /// <summary>
    /// Draws the scene once per view into the FrameBuffer, filters and saves the frame, shows it
    /// in the window, and exits after the last view.
    /// </summary>
    internal class Window : GameWindow
    {
        // Made with FromArgb so it equals the captured colours of cleared pixels.
        private static readonly Color bgColor = Color.FromArgb(30, 30, 40);
        private const float minD = 0.02f;

        private string cloudPath, meshPath, texturePath, outputPrefix;
        private int views, view;

        private ShaderProgram shader, textureShader;
        private PointCloud cloud;
        private Cube cube;
        private MeshObject mesh;
        private FrameBuffer frameBuffer;

        public Window(string cloudPath, string meshPath, string texturePath, string outputPrefix, int views)
            : base(640, 480, GraphicsMode.Default, "OpenTK_tutorial", GameWindowFlags.Default, DisplayDevice.Default, 4, 5, GraphicsContextFlags.ForwardCompatible)
        {
            this.cloudPath = cloudPath;
            this.meshPath = meshPath;
            this.texturePath = texturePath;
            this.outputPrefix = outputPrefix;
            this.views = views;
        }

        protected override void OnLoad(EventArgs e)
        {
            GL.Enable(EnableCap.DepthTest);
            // Dividing bytes by 255 gives floats that quantise back to the same bytes, for example
            // 30/255 back to 30. That lets cleared pixels read back exactly as bgColor.
            GL.ClearColor(bgColor.R / 255f, bgColor.G / 255f, bgColor.B / 255f, 1.0f);
            GL.PointSize(5);
            // The cube has no colour buffer and takes this constant colour.
            GL.VertexAttrib3(1, 0.9f, 0.5f, 0.2f);

            string shaders = Path.Combine(AppContext.BaseDirectory, "Shaders");
            shader = new ShaderProgram(Path.Combine(shaders, "shader.vert"), Path.Combine(shaders, "lighting.frag"));
            textureShader = new ShaderProgram(Path.Combine(shaders, "shader.vert"), Path.Combine(shaders, "texture.frag"));

            // A camera on +Z looking at the origin.
            Matrix4 viewMatrix = Matrix4.LookAt(new Vector3(0, 0, 3), Vector3.Zero, Vector3.UnitY);
            // The aspect ratio is 640/480 = 1.33. With the camera at z = 3, objects are drawn only
            // between 1 and 10 units away, which is z from 2 down to -7.
            Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView(MathHelper.PiOver4, Width / (float)Height, 1f, 10f);
            foreach (ShaderProgram program in new[] { shader, textureShader })
            {
                // Use must come first because SetMatrix4 sets uniforms on the current program.
                // Uniform values stay with each program, so they are set once here.
                program.Use();
                program.SetMatrix4("view", viewMatrix);
                program.SetMatrix4("projection", projection);
            }

            cloud = new PointCloud(cloudPath);
            cube = new Cube(new Vector3(0.8f, 0, 0), Vector3.Zero, 1.5f);
            mesh = new MeshObject(0.5f, meshPath, texturePath);
            cloud.Initialize();
            cube.Initialize();
            mesh.Initialize();

            frameBuffer = new FrameBuffer(Width, Height);
        }

        protected override void OnRenderFrame(FrameEventArgs e)
        {
            // OpenTK may render once more after Exit.
            if (view >= views) return;

            // The steps divide a full turn equally about Y. With views = 4, views 0 to 3 get 0,
            // 90, 180 and 270 degrees. The mesh is not rotated.
            Vector3 rotation = new Vector3(0, view * 360f / views, 0);
            cloud.SetRotation(rotation);
            cube.SetRotation(rotation);

            // Binding the offscreen frame buffer first sends this draw to the buffer that
            // ScreenshotFrame reads.
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, frameBuffer.ID);
            DrawScene();
            FrameProcessor frame = frameBuffer.ScreenshotFrame();
            frame.FilterOcclusion(bgColor, minD);
            frame.Filter(bgColor);
            frame.SaveToFile(outputPrefix + "_" + view);

            DrawScene();
            SwapBuffers();

            view++;
            if (view == views) Exit();
        }

        private void DrawScene()
        {
            // Depth is cleared on every draw. Without that, the frame's second draw would fail the
            // depth test against the first.
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            shader.Use();
            cloud.Draw(shader);
            cube.Draw(shader);

            // The mesh uses the texture shader. Both programs share shader.vert, so the view and
            // projection set at load apply to both.
            textureShader.Use();
            mesh.Draw(textureShader);
        }
    }
}
