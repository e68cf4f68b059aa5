/*
 * Post-processes a captured frame held as a color array and a depth array of equal size, both
 * indexed x + y * width. FilterOcclusion and Filter look at the 3x3 block around every interior
 * pixel. When a pixel is judged out of place, they overwrite its color and depth with those of the
 * neighbor with the smallest depth. Both read only the current maps and write into fresh ones, so
 * a change made in one pass never feeds into another pixel of the same pass. SaveToFile writes the
 * current maps as a color image and a grayscale depth image.
 */
using Color = System.Drawing.Color;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing.Imaging;

namespace OpenTK_tutorial
{
    internal class FrameProcessor
    {
        /// <summary>
        /// Public, and replaced wholesale by each filter call, so a reference taken earlier keeps
        /// the old contents.
        /// </summary>
        public float[] depthMap;
        public Color[] colorMap;
        private int width, height;

        public FrameProcessor(int width, int height, float[] depthMap, Color[] colorMap)
        {
            this.width = width; 
            this.height = height;
            this.depthMap = depthMap;
            this.colorMap = colorMap;
        }

        public void FilterOcclusion(Color bgColor, float minD)
        {
            Color[] newColorMap = new Color[colorMap.Length];
            float[] newDepthMap = new float[depthMap.Length];

            // iterate through map
            for (int i = 1; i < width - 1; i++)
            {
                for (int j = 1; j < height - 1; j++)
                {
                    Color curColor = colorMap[i + j * width];
                    newColorMap[i + j * width] = curColor;
                    newDepthMap[i + j * width] = depthMap[i + j * width];

                    // don't process background and legit objects
                    if (curColor == bgColor) continue;
                    if (IsLegit(i, j, minD)) continue;


                    // find closest pixel and take it
                    float[] neighbors = new float[9];
                    neighbors[0] = depthMap[i - 1 + (j - 1) * width];
                    neighbors[1] = depthMap[i + (j - 1) * width];
                    neighbors[2] = depthMap[i + 1 + (j - 1) * width];
                    neighbors[3] = depthMap[i - 1 + j * width];
                    neighbors[4] = depthMap[i + j * width];
                    neighbors[5] = depthMap[i + 1 + j * width];
                    neighbors[6] = depthMap[i - 1 + (j + 1) * width];
                    neighbors[7] = depthMap[i + (j + 1) * width];
                    neighbors[8] = depthMap[i + 1 + (j + 1) * width];

                    // Only depths below 1.0 can win, and ties keep the earliest index in scan
                    // order.
                    float minDepth = 1.0f;
                    int minIndex = -1;
                    for (int n = 0; n < 9; n++)
                    {
                        if (neighbors[n] < minDepth)
                        {
                            minDepth = neighbors[n];
                            minIndex = n;
                        }
                    }

                    // Maps the neighbor index 0..8 back to an offset: index 5 gives hor 1, ver 0
                    // (the right neighbor), and index 0 gives -1, -1 (column i - 1, row j - 1).
                    int hor = minIndex % 3 - 1;
                    int ver = minIndex / 3 - 1;
                    Color newColor = colorMap[i + hor + (j + ver) * width];

                    newColorMap[i + j * width] = newColor;
                    newDepthMap[i + j * width] = minDepth;
                }
            }

            colorMap = newColorMap;
            depthMap = newDepthMap;
        }


        /// <summary>
        /// Accepts a pixel when every neighbor nearer than it by more than minD lies in one of
        /// eight groups: the full left, bottom, right or top edge of the block, or one of its four
        /// three-cell corners. Example with minD 0.01 and center depth 0.5: a left column at 0.3
        /// fits pattern1 and passes. Nearer pixels at index 1 and 7, above and below, fit no group,
        /// so the pixel is rejected and replaced.
        /// </summary>
        private bool IsLegit(int i, int j, float minD)
        {
            int[] pattern1 = { 1, 0, 0, 1, 0, 0, 1, 0, 0 };
            int[] pattern2 = { 0, 0, 0, 0, 0, 0, 1, 1, 1 };
            int[] pattern3 = { 0, 0, 1, 0, 0, 1, 0, 0, 1 };
            int[] pattern4 = { 1, 1, 1, 0, 0, 0, 0, 0, 0 };
            int[] pattern5 = { 0, 0, 0, 1, 0, 0, 1, 1, 0 };
            int[] pattern6 = { 0, 0, 0, 0, 0, 1, 0, 1, 1 };
            int[] pattern7 = { 0, 1, 1, 0, 0, 1, 0, 0, 0 };
            int[] pattern8 = { 1, 1, 0, 1, 0, 0, 0, 0, 0 };

            float[] depth = new float[9];
            depth[0] = depthMap[i - 1 + (j - 1) * width];
            depth[1] = depthMap[i + (j - 1) * width];
            depth[2] = depthMap[i + 1 + (j - 1) * width];
            depth[3] = depthMap[i - 1 + j * width];
            depth[4] = depthMap[i + j * width];
            depth[5] = depthMap[i + 1 + j * width];
            depth[6] = depthMap[i - 1 + (j + 1) * width];
            depth[7] = depthMap[i + (j + 1) * width];
            depth[8] = depthMap[i + 1 + (j + 1) * width];

            bool result1 = TestMask(pattern1, depth, minD);
            bool result2 = TestMask(pattern2, depth, minD);
            bool result3 = TestMask(pattern3, depth, minD);
            bool result4 = TestMask(pattern4, depth, minD);
            bool result5 = TestMask(pattern5, depth, minD);
            bool result6 = TestMask(pattern6, depth, minD);
            bool result7 = TestMask(pattern7, depth, minD);
            bool result8 = TestMask(pattern8, depth, minD);

            return result1 || result2 || result3 || result4 ||
                            result5 || result6 || result7 || result8;
        }

        /// <summary>
        /// Returns false as soon as a position the mask marks 0 is nearer than the center by more
        /// than minD; positions marked 1 may hold anything. The center never fails itself when minD
        /// is zero or more.
        /// </summary>
        private bool TestMask(int[] mask, float[] arr, float minD)
        {
            for (int i = 0; i < mask.Length; i++)
            {
                if (mask[i] == 0 && arr[i] < (arr[4] - minD)) return false;
            }
            return true;
        }

        /// <summary>
        /// Fills background-colored pixels that are not on a silhouette edge with the color and
        /// depth of their nearest neighbor, picked the same way as in FilterOcclusion; all other
        /// pixels are copied, and the outer border of the new maps stays at default values.
        /// </summary>
        public void Filter(Color bgColor)
        {
            Color[] newColorMap = new Color[colorMap.Length];
            float[] newDepthMap = new float[depthMap.Length];

            for (int i = 1; i < width - 1; i++)
            {
                for (int j = 1; j < height - 1; j++)
                {
                    Color curColor = colorMap[i + j * width];
                    newColorMap[i + j * width] = curColor;
                    newDepthMap[i + j * width] = depthMap[i + j * width];

                    if (curColor == bgColor && !IsSilhouette(i, j, bgColor))
                    {
                        float[] neighbors = new float[9];
                        neighbors[0] = depthMap[i - 1 + (j - 1) * width];
                        neighbors[1] = depthMap[i + (j - 1) * width];
                        neighbors[2] = depthMap[i + 1 + (j - 1) * width];
                        neighbors[3] = depthMap[i - 1 + j * width];
                        neighbors[4] = depthMap[i + j * width];
                        neighbors[5] = depthMap[i + 1 + j * width];
                        neighbors[6] = depthMap[i - 1 + (j + 1) * width];
                        neighbors[7] = depthMap[i + (j + 1) * width];
                        neighbors[8] = depthMap[i + 1 + (j + 1) * width];

                        float minDepth = 1.0f;
                        int minIndex = -1;
                        for (int n = 0; n < 9; n++)
                        {
                            if (neighbors[n] < minDepth)
                            {
                                minDepth = neighbors[n];
                                minIndex = n;
                            }
                        }

                        int hor = minIndex % 3 - 1;
                        int ver = minIndex / 3 - 1;
                        Color newColor = colorMap[i + hor + (j + ver) * width];

                        newColorMap[i + j * width] = newColor;
                        newDepthMap[i + j * width] = minDepth;
                    }
                }
            }

            colorMap = newColorMap;
            depthMap = newDepthMap;
        }


        /// <summary>
        /// Marks each cell 1 when its color differs from bgColor, and reports a silhouette when all
        /// such cells lie within one of the eight edge or corner groups. A background pixel with
        /// object pixels both to its left (index 3) and right (index 5) fits no group, so Filter
        /// fills it.
        /// </summary>
        private bool IsSilhouette(int i, int j, Color bgColor)
        {
            int[] pattern1 = { 1, 0, 0, 1, 0, 0, 1, 0, 0 };
            int[] pattern2 = { 0, 0, 0, 0, 0, 0, 1, 1, 1 };
            int[] pattern3 = { 0, 0, 1, 0, 0, 1, 0, 0, 1 };
            int[] pattern4 = { 1, 1, 1, 0, 0, 0, 0, 0, 0 };
            int[] pattern5 = { 0, 0, 0, 1, 0, 0, 1, 1, 0 };
            int[] pattern6 = { 0, 0, 0, 0, 0, 1, 0, 1, 1 };
            int[] pattern7 = { 0, 1, 1, 0, 0, 1, 0, 0, 0 };
            int[] pattern8 = { 1, 1, 0, 1, 0, 0, 0, 0, 0 };

            int[] map = new int[9];
            map[0] = colorMap[i - 1 + (j - 1) * width] == bgColor ? 0 : 1;
            map[1] = colorMap[i + (j - 1) * width] == bgColor ? 0 : 1;
            map[2] = colorMap[i + 1 + (j - 1) * width] == bgColor ? 0 : 1;
            map[3] = colorMap[i - 1 + j * width] == bgColor ? 0 : 1;
            map[4] = colorMap[i + j * width] == bgColor ? 0 : 1;
            map[5] = colorMap[i + 1 + j * width] == bgColor ? 0 : 1;
            map[6] = colorMap[i - 1 + (j + 1) * width] == bgColor ? 0 : 1;
            map[7] = colorMap[i + (j + 1) * width] == bgColor ? 0 : 1;
            map[8] = colorMap[i + 1 + (j + 1) * width] == bgColor ? 0 : 1;

            bool result1 = TestMask(pattern1, map);
            bool result2 = TestMask(pattern2, map);
            bool result3 = TestMask(pattern3, map);
            bool result4 = TestMask(pattern4, map);
            bool result5 = TestMask(pattern5, map);
            bool result6 = TestMask(pattern6, map);
            bool result7 = TestMask(pattern7, map);
            bool result8 = TestMask(pattern8, map);

            return result1 || result2 || result3 || result4 ||
                            result5 || result6 || result7 || result8;
        }

        /// <summary>
        /// Fails when a position marked 0 in the mask holds a 1, that is, a non-background cell
        /// outside the group.
        /// </summary>
        private bool TestMask(int[] mask, int[] arr)
        {
            for (int i = 0; i < mask.Length; i++)
            {
                if (mask[i] == 0 && mask[i] != arr[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Writes two files, path + ".png" for the colors and path + "_depth.png" for the depth,
        /// each sized like the maps.
        /// </summary>
        public void SaveToFile(string path)
        {
            using Bitmap bitmap = new Bitmap(width, height);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    bitmap.SetPixel(i, j, colorMap[i + j * width]);
                }
            }

            // Rotating 180 degrees and mirroring on X equals a vertical flip, which turns the
            // bottom-up rows from OpenGL into the top-down order of the image.
            bitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
            bitmap.Save(path + ".png", ImageFormat.Png);

            using Bitmap depthBitmap = new Bitmap(width, height);
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Scales depth to gray levels: depth 0.5 gives (int)127.5 = 127, and depth 1.0
                    // gives 255; FromArgb throws for any value that scales outside 0..255.
                    depthBitmap.SetPixel(i, j, Color.FromArgb((int)(255.0f * depthMap[i + j * width]),
                                                        (int)(255.0f * depthMap[i + j * width]),
                                                        (int)(255.0f * depthMap[i + j * width])));
                }
            }

            depthBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
            depthBitmap.Save(path + "_depth.png", ImageFormat.Png);
        }
    }
}
