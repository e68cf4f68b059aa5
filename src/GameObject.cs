/*
 * Base for drawable objects: subclasses fill vertices and indices, Initialize uploads them into GL
 * buffers recorded in a vertex array object, and Draw sets the model matrix on the shader and
 * draws the indexed triangles. CreateModelMatrix rebuilds the model matrix from translation,
 * rotation and scale, and SetRotation calls it after each change.
 */
using System;
using OpenTK.Graphics.OpenGL4;
using OpenTK;

namespace OpenTK_tutorial
{
    internal class GameObject
    {
        public float[] vertices;
        public uint[] indices;

        public Matrix4 model = Matrix4.Identity;

        public Vector3 translation, rotation, scale;

        internal int VertexBufferObject;

        internal int VertexArrayObject;

        internal int ElementBufferObject;


        public virtual void Initialize()
        {
            VertexArrayObject = GL.GenVertexArray();
            VertexBufferObject = GL.GenBuffer();
            ElementBufferObject = GL.GenBuffer();

            GL.BindVertexArray(VertexArrayObject);

            GL.BindBuffer(BufferTarget.ArrayBuffer, VertexBufferObject);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);


            // Each vertex is six floats with a 24-byte stride: position in attribute 0 at offset
            // 0, and a normal in attribute 2 at offset 12 bytes.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 6 * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);

            GL.VertexAttribPointer(2, 3, VertexAttribPointerType.Float, false, 6 * sizeof(float), 3 * sizeof(float));
            GL.EnableVertexAttribArray(2);

            // The element buffer binding is stored in the bound vertex array object, so Draw only
            // binds that array; unbinding the array buffer afterwards does not change it.
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, ElementBufferObject);
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(uint), indices, BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        public virtual void Draw(ShaderProgram shader)
        {
            shader.SetModel(model);

            GL.BindVertexArray(VertexArrayObject);

            GL.DrawElements(PrimitiveType.Triangles, indices.Length, DrawElementsType.UnsignedInt, 0);
        }

        public void SetRotation(Vector3 r)
        {
            this.rotation = r;
            CreateModelMatrix();
        }

        internal void CreateModelMatrix()
        {
            // OpenTK multiplies row vectors from the left, so a vertex is scaled, then translated,
            // then rotated about X, Y and Z around the world origin; rotation is in degrees, so 90
            // becomes pi/2 radians.
            model = Matrix4.CreateScale(scale);
            model *= Matrix4.CreateTranslation(translation);
            model *= Matrix4.CreateRotationX((float)(rotation.X * Math.PI / 180));
            model *= Matrix4.CreateRotationY((float)(rotation.Y * Math.PI / 180));
            model *= Matrix4.CreateRotationZ((float)(rotation.Z * Math.PI / 180));
        }
    }
}
