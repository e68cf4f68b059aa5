/*
 * Creates an offscreen OpenGL framebuffer with a color texture and a 32-bit float depth texture of
 * a fixed size, and reads both back into CPU arrays. The constructor leaves framebuffer 0 bound,
 * so rendering into this one needs ID bound first. ScreenshotFrame binds it, reads both
 * attachments, unbinds it and wraps the results in a FrameProcessor. Both arrays come out row by
 * row from the bottom of the image, indexed x + y * width.
 */
using System;
using OpenTK;
using OpenTK.Graphics.OpenGL4;
using Color = System.Drawing.Color;

namespace OpenTK_tutorial
{
    internal class FrameBuffer
    {
        /// <summary>
        /// ID is the framebuffer name, colorBuffer and depthBuffer are texture names, and width and
        /// height fix the size of both textures and of every readback.
        /// </summary>
        public int ID, width, height, colorBuffer, depthBuffer;
        All framebufferstatus;

        public FrameBuffer(int width, int height)
        {
            this.width = width;
            this.height = height;
            ID = GL.GenFramebuffer();
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, ID);

            // generate texture
            colorBuffer = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, colorBuffer);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            // create empty image (with a color but no texture)
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, width, height, 0, PixelFormat.Rgba, PixelType.Byte, IntPtr.Zero);

            // attach it to currently bound framebuffer color buffer
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, colorBuffer, 0);

            // generate depth texture
            depthBuffer = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, depthBuffer);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            // Depth comparison mode only changes how shaders sample this texture; it has no effect
            // on the ReadPixels readback of the depth attachment.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureCompareMode, (int)TextureCompareMode.CompareRefToTexture);

            // create empty depth image
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.DepthComponent32f, width, height, 0, PixelFormat.DepthComponent, PixelType.Float, IntPtr.Zero);

            // attach it to currently bound framebuffer depth buffer
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, TextureTarget.Texture2D, depthBuffer, 0);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            // The named status query takes the framebuffer by ID, so it works after unbinding; the
            // result is only printed.
            framebufferstatus = GL.CheckNamedFramebufferStatus(ID, FramebufferTarget.Framebuffer);
            Console.WriteLine("Created frambuffer: " + framebufferstatus.ToString());

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
        }

        public FrameProcessor ScreenshotFrame()
        {
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, ID);

            // Attaches level 0 of both textures again to the now bound framebuffer before reading.
            GL.FramebufferTexture(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, colorBuffer, 0);
            GL.FramebufferTexture(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, depthBuffer, 0);

            //read color data
            byte[] colorPixels = new byte[width * height * 3];
            // Three bytes per pixel in BGR order, rows bottom-up as OpenGL returns them and packed
            // with no padding, so any width fits. Example: 640x480 gives 921600 bytes.
            GL.PixelStore(PixelStoreParameter.PackAlignment, 1);
            GL.ReadPixels<byte>(0, 0, width, height, PixelFormat.Bgr, PixelType.UnsignedByte, colorPixels);
            GL.Finish();

            // Turns the BGR bytes into one Color per pixel with alpha 255: bytes 10, 20, 30 become
            // red 30, green 20, blue 10.
            Color[] colorMap = new Color[width * height];
            int counter = 0;
            for (int i = 0; i < colorPixels.Length; i += 3)
            {
                colorMap[counter] = Color.FromArgb(colorPixels[i + 2], colorPixels[i + 1], colorPixels[i]);
                counter++;
            }

            // read depth data
            float[] depthMap = new float[width * height];
            // Reads one float per pixel from the depth attachment in the same bottom-up order as
            // the colors, so both arrays share the x + y * width index.
            GL.ReadPixels(0, 0, width, height, PixelFormat.DepthComponent, PixelType.Float, depthMap);
            GL.Finish();

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

            // The arrays are stored by reference, so from here the FrameProcessor holds them.
            return new FrameProcessor(width, height, depthMap, colorMap);
        }
    }
}
