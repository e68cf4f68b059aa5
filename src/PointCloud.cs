/*
 * Wraps a CSVFile's three float arrays as a point-cloud GameObject. The constructor loads the file
 * and sets scale to one before CreateModelMatrix. Initialize uploads the arrays into one vertex
 * array. Draw sets the model uniform and draws one point per position triple.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL4;

namespace OpenTK_tutorial
{
    /// <summary>
    /// Points read by CSVFile, drawn as GL points: position, colour and normal each in a buffer of
    /// its own, at attribute locations 0, 1 and 2.
    /// </summary>
    internal class PointCloud : GameObject
    {
        private CSVFile file = new CSVFile();

        public PointCloud(string filename)
        {
            file.LoadFile(filename);

            scale = Vector3.One;
            CreateModelMatrix();
        }

        public override void Initialize()
        {
            VertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(VertexArrayObject);

            VertexBufferObject = CreateBuffer(0, file.Vertex);
            CreateBuffer(1, file.Color);
            CreateBuffer(2, file.Normal);
        }

        /// <summary>
        /// Each array is read as tightly packed xyz triples with a 12-byte stride. Only the
        /// position buffer's name is kept, in VertexBufferObject.
        /// </summary>
        private static int CreateBuffer(int location, float[] data)
        {
            int buffer = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, buffer);
            GL.BufferData(BufferTarget.ArrayBuffer, data.Length * sizeof(float), data, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(location, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(location);
            return buffer;
        }

        public override void Draw(ShaderProgram shader)
        {
            shader.SetModel(model);

            GL.BindVertexArray(VertexArrayObject);

            // The point count is the position float count divided by three. Color and Normal must
            // hold at least as many triples.
            GL.DrawArrays(PrimitiveType.Points, 0, file.Vertex.Length / 3);
        }
    }
}
