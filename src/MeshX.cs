/*
 * Reads an OBJ file into one flat interleaved float array and a texture file into a bitmap at
 * construction, with no OpenGL calls. Init needs a current GL context and copies both to the GPU:
 * the array into a vertex buffer described by a vertex array, and the bitmap into a linearly
 * filtered 2D texture. Render binds that texture on unit 0, binds the vertex array, and draws the
 * array as triangles, eight floats per corner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using OpenTK.Graphics.OpenGL4;
using PixelFormat = OpenTK.Graphics.OpenGL4.PixelFormat;

namespace OpenTK_tutorial
{
    /// <summary>
    /// A textured Wavefront OBJ mesh. Reads v, vt, vn and f lines with v/vt/vn corners; a face of
    /// more than three corners becomes a fan. Each corner is stored as position, normal and texture
    /// coordinate, at attribute locations 0, 2 and 3.
    /// </summary>
    internal class MeshX
    {
        private float[] vertices;
        private Bitmap image;
        private int VertexArrayObject, texture;

        public MeshX(string meshPath, string texturePath)
        {
            // These lists keep v, vt and vn records in file order, so OBJ index n is entry n-1. A
            // face is resolved while its line is read, so it can only refer to records above it.
            List<float[]> positions = new List<float[]>();
            List<float[]> texCoords = new List<float[]>();
            List<float[]> normals = new List<float[]>();
            List<float> data = new List<float>();

            foreach (string line in File.ReadLines(meshPath))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;

                switch (parts[0])
                {
                    case "v": positions.Add(ParseFloats(parts)); break;
                    case "vt": texCoords.Add(ParseFloats(parts)); break;
                    case "vn": normals.Add(ParseFloats(parts)); break;
                    case "f":
                        // Fan triangulation pairs corner 1 with each following pair of corners.
                        // The quad "f a b c d" gives (a,b,c) at k=2 and (a,c,d) at k=3, which is 6
                        // corners and 48 floats. A face with fewer than three corners adds
                        // nothing.
                        for (int k = 2; k < parts.Length - 1; k++)
                        {
                            foreach (string corner in new[] { parts[1], parts[k], parts[k + 1] })
                            {
                                // OBJ indices start at 1.
                                string[] index = corner.Split('/');
                                // Each corner must be written v/vt/vn. "1//1" leaves index[1]
                                // empty, so int.Parse throws. "1" alone leaves index[2] out of
                                // range. A negative index becomes an out-of-range list lookup.
                                data.AddRange(positions[int.Parse(index[0]) - 1]);
                                // The normal goes before the uv, matching offsets 3 and 6 in Init.
                                // The stride of eight holds only if each v and vn line has exactly
                                // three numbers.
                                data.AddRange(normals[int.Parse(index[2]) - 1]);
                                data.Add(texCoords[int.Parse(index[1]) - 1][0]);
                                data.Add(texCoords[int.Parse(index[1]) - 1][1]);
                            }
                        }
                        break;
                }
            }

            vertices = data.ToArray();
            image = new Bitmap(texturePath);
        }

        private static float[] ParseFloats(string[] parts)
        {
            // parts[0] is the record keyword and is skipped. Invariant culture reads '.' as the
            // decimal separator on any locale. Non-numeric text throws FormatException.
            float[] values = new float[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
            {
                values[i - 1] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return values;
        }

        public void Init()
        {
            VertexArrayObject = GL.GenVertexArray();
            int VertexBufferObject = GL.GenBuffer();

            GL.BindVertexArray(VertexArrayObject);
            GL.BindBuffer(BufferTarget.ArrayBuffer, VertexBufferObject);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 8 * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);
            GL.VertexAttribPointer(2, 3, VertexAttribPointerType.Float, false, 8 * sizeof(float), 3 * sizeof(float));
            GL.EnableVertexAttribArray(2);
            GL.VertexAttribPointer(3, 2, VertexAttribPointerType.Float, false, 8 * sizeof(float), 6 * sizeof(float));
            GL.EnableVertexAttribArray(3);

            // OpenGL takes the bottom row first, where vt 0 lies.
            image.RotateFlip(RotateFlipType.RotateNoneFlipY);
            // RotateFlip changes the bitmap in place, so a second Init call would flip it back. In
            // memory, Format32bppArgb stores each pixel as B, G, R, A bytes on little-endian
            // machines, hence PixelFormat.Bgra. Its rows are 4×width bytes, which suits GL's
            // default 4-byte unpack alignment.
            BitmapData pixels = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            texture = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            // Only mip level 0 is uploaded, so the min filter must not use mipmaps. GL's default
            // min filter does use them and would leave the texture incomplete.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, image.Width, image.Height, 0, PixelFormat.Bgra, PixelType.UnsignedByte, pixels.Scan0);

            image.UnlockBits(pixels);
        }

        public void Render()
        {
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, texture);

            GL.BindVertexArray(VertexArrayObject);
            GL.DrawArrays(PrimitiveType.Triangles, 0, vertices.Length / 8);
        }
    }
}
