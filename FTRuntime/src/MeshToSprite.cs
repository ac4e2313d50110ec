/*
 * Bakes the quads of this object's mesh into one PNG. Each group of four vertices is treated as a
 * quad whose UVs cut a block of pixels out of BigTexture, and that block is placed by vertex
 * position into a composite pixel grid. FindRatio first sets the pixels-per-unit scale, which both
 * sizes the output and positions each block. CreateMesh splits out one quad at a time, and
 * MultiArrayToSingle flattens the grid for SetPixels. The grid lives in compositePixels and is
 * rebuilt on every CreateSprite call, while internalCount numbers the saved files.
 */
using System.IO;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class MeshToSprite : MonoBehaviour
{
    /// <summary>
    /// Source atlas read with GetPixels, so Unity requires it to be readable; the mesh's uv values
    /// are fractions of its width and height.
    /// </summary>
    public Texture2D BigTexture;
    /// <summary>
    /// Indexed [x, y] with y growing upwards; an entry equal to default (all zero) marks a pixel
    /// not yet written, since fully transparent texels are never stored.
    /// </summary>
    Color[,] compositePixels;
    /// <summary>
    /// Private and unserialized, so the file counter is not kept with the scene and starts from
    /// zero on a new instance.
    /// </summary>
    int internalCount;

    //gets the ratio for the texture pixels and gameobject units
    float FindRatio(Mesh bigMesh)
    {
        // Expects the vertex count to be a multiple of four, with vertex i+1 offset from i along x
        // and i+2 offset from i along y in every quad; the longest such edge in the whole mesh is
        // picked.
        int bestIndex = 0;
        bool isHorizontal = true;
        float largestExtent = 0;
        //gets the largest magnitude
        for (int i = 0; i < bigMesh.vertices.Length; i += 4)
        {
            if (System.Math.Abs(bigMesh.vertices[i].x - bigMesh.vertices[i + 1].x) > largestExtent)
            {
                bestIndex = i;
                isHorizontal = true;
                largestExtent = System.Math.Abs(bigMesh.vertices[i].x - bigMesh.vertices[i + 1].x);
            }
            if (System.Math.Abs(bigMesh.vertices[i].y - bigMesh.vertices[i + 2].y) > largestExtent)
            {
                bestIndex = i;
                isHorizontal = false;
                largestExtent = System.Math.Abs(bigMesh.vertices[i].y - bigMesh.vertices[i + 2].y);
            }
        }

        //finds the closest ratio as possible bewteeen the two meshes
        if (isHorizontal)
        {
            // Texels spanned by the edge divided by its length in mesh units: an edge 2 units long
            // whose u runs from 0.25 to 0.75 on a 512-wide texture gives 256 / 2 = 128 pixels per
            // unit.
            return (Mathf.Abs(BigTexture.width * bigMesh.uv[bestIndex].x - BigTexture.width * bigMesh.uv[bestIndex + 1].x) / (Mathf.Abs(bigMesh.vertices[bestIndex].x - bigMesh.vertices[bestIndex + 1].x)));

        }
        else
        {
            return (Mathf.Abs(BigTexture.height * bigMesh.uv[bestIndex].y - BigTexture.height * bigMesh.uv[bestIndex + 2].y) / (Mathf.Abs(bigMesh.vertices[bestIndex].y - bigMesh.vertices[bestIndex + 2].y)));
        }

    }

    public void CreateSprite(string folderPath)
    {
        // Incremented before the empty-mesh check, so an early return still uses up a number.
        internalCount += 1;

        // In the editor dataPath is the Assets folder; CreateDirectory does nothing if the folder
        // already exists.
        Directory.CreateDirectory(Application.dataPath + "/Resources/Sprites/" + folderPath);

        Mesh gameObjectMesh = GetComponent<MeshFilter>().sharedMesh;

        Vector2 minPoint = Vector2.zero;
        Vector2 maxPoint = Vector2.zero;

        // A mesh with no vertices writes no file.
        if (gameObjectMesh.vertices.Count() == 0)
        {


            return;
        }
        //gets important indexes of vertex positions
        minPoint.x = gameObjectMesh.vertices.Min(vert => vert.x);
        // First returns the first vertex at the extreme and IndexOf finds its index; only that
        // vertex's coordinate is read later, so ties do not change the result.
        int indexMinX = gameObjectMesh.vertices.ToList().IndexOf(gameObjectMesh.vertices.First(vert => vert.x == minPoint.x));
        minPoint.y = gameObjectMesh.vertices.Min(vert => vert.y);
        int indexMinY = gameObjectMesh.vertices.ToList().IndexOf(gameObjectMesh.vertices.First(vert => vert.y == minPoint.y));

        maxPoint.x = gameObjectMesh.vertices.Max(vert => vert.x);
        int indexMaxX = gameObjectMesh.vertices.ToList().IndexOf(gameObjectMesh.vertices.First(vert => vert.x == maxPoint.x));
        maxPoint.y = gameObjectMesh.vertices.Max(vert => vert.y);
        int indexMaxY = gameObjectMesh.vertices.ToList().IndexOf(gameObjectMesh.vertices.First(vert => vert.y == maxPoint.y));

        //finds ratio between big texture and this object mesh
        float ratio = FindRatio(gameObjectMesh);

        //creates the gameobject super texture
        int textureWidth = Mathf.CeilToInt(Mathf.Abs(gameObjectMesh.vertices[indexMinX].x - gameObjectMesh.vertices[indexMaxX].x) * ratio);
        // Each size is the bounding-box span times the ratio, rounded up: a 3.1-unit span at 128
        // px/unit gives 396.8, so 397 pixels.
        int textureHeight = Mathf.CeilToInt(Mathf.Abs(gameObjectMesh.vertices[indexMinY].y - gameObjectMesh.vertices[indexMaxY].y) * ratio);
        Texture2D spriteTexture = new Texture2D(textureWidth, textureHeight);

        // A fresh grid each call, so nothing from a previous sprite carries over.
        compositePixels = new Color[spriteTexture.width, spriteTexture.height];

        //parses UVS by 4 because this texture includes all submeshes
        for (int m = 0; m < gameObjectMesh.vertices.Length; m += 4)
        {
            // Only the copied vertices and uv are read from this quad; quads are handled in vertex
            // order, so later ones are composited over earlier ones.
            Mesh smallMesh = CreateMesh(gameObjectMesh, m);
            //gets the width and height using uvs of the mesh
            int quadWidth = (int)Mathf.Abs(BigTexture.width * smallMesh.uv[0].x - BigTexture.width * smallMesh.uv[1].x) + 1;
            // One is added so the span includes both end texels.
            int quadHeight = (int)Mathf.Abs(BigTexture.height * smallMesh.uv[0].y - BigTexture.height * smallMesh.uv[2].y) + 1;

            //gets the pixels from the texture of those dimensions
            Color[] colorMaps = BigTexture.GetPixels((int)(BigTexture.width * smallMesh.uv[0].x), (int)(BigTexture.height * smallMesh.uv[0].y), quadWidth, quadHeight);

            //gets positions in pixel dimensions of submesh
            int superXStart = Mathf.RoundToInt(Mathf.Abs(smallMesh.vertices[0].x - minPoint.x) * ratio);
            // Block origin in grid pixels: x from vertex 0's offset from the left edge, y from
            // vertex 2's offset from the bottom edge, both scaled by ratio and rounded.
            int superYStart = Mathf.RoundToInt(Mathf.Abs(smallMesh.vertices[2].y - minPoint.y) * ratio);


            // GetPixels returns the block row by row from its bottom row, and this index walks it
            // in that same order through the y/x loops.
            int locInColorMaps = 0;
            // Row y of the block goes to grid row superYStart + quadHeight - 1 - y, so the block
            // is placed upside down: with quadHeight 10, row 0 lands at superYStart + 9.
            for (int y = 0; y < quadHeight; y++)
            {
                for (int x = 0; x < quadWidth; x++)
                {
                    Color sourceColor = colorMaps[locInColorMaps];
                    locInColorMaps += 1;
                    // Transparent texels are skipped, so they never cover existing pixels or mark
                    // a pixel as written.
                    if (sourceColor.a != 0)
                    {

                        // Texels that land outside the grid are dropped.
                        if (x + superXStart >= compositePixels.GetLength(0) || quadHeight - 1 - y + superYStart >= compositePixels.GetLength(1) || x + superXStart < 0 || quadHeight - 1 - y + superYStart < 0)
                        {
                            continue;
                        }

                        //if there is already a color do stuff like this
                        if (compositePixels[x + superXStart, quadHeight - 1 - y + superYStart] != default)
                        {
                            Color existingColor = compositePixels[x + superXStart, quadHeight - 1 - y + superYStart];

                            // Source-over blend of the colour channels; the alpha this expression
                            // yields is replaced on the next step.
                            Color blendedColor = (existingColor * (1 - sourceColor.a) + sourceColor * sourceColor.a);

                            //alpha composite

                            blendedColor.a = Mathf.Min(existingColor.a + sourceColor.a, 1);

                            // Alpha is the clamped sum, so 0.5 drawn over 0.5 gives 1.
                            compositePixels[x + superXStart, quadHeight - 1 - y + superYStart] = blendedColor;
                        }
                        else
                        {
                            // An empty pixel takes the texel unchanged.
                            compositePixels[x + superXStart, quadHeight - 1 - y + superYStart] = sourceColor;
                        }


                    }
                }
            }
        }

        Color[] finalColorMaps = MultiArrayToSingle(compositePixels);

        for (int i = 0; i < finalColorMaps.Length; i++)
        {
            // A partly transparent pixel whose neighbours on both sides are fully opaque becomes
            // opaque. Neighbours are taken in flat order, so at a row end one neighbour sits on
            // the adjacent row.
            if (finalColorMaps[i].a != 0 && finalColorMaps[i].a != 1 && i - 1 > 0 && i + 1 < finalColorMaps.Length)
            {
                if (finalColorMaps[i - 1].a == 1 && finalColorMaps[i + 1].a == 1)
                {
                    finalColorMaps[i].a = 1;
                }
            }
        }

        // The flattened order matches SetPixels, which expects rows from the bottom, each left to
        // right.
        spriteTexture.SetPixels(finalColorMaps);


        // The file name repeats the folder name plus the counter: folderPath "Trees" on the third
        // call writes Trees/Trees 3.png.
        File.WriteAllBytes(Application.dataPath + "/Resources/Sprites/" + folderPath + "/" + folderPath + " " + internalCount.ToString() + ".png", spriteTexture.EncodeToPNG());


    }

    //converts compositePixels to Colors
    Color[] MultiArrayToSingle(Color[,] array)
    {
        int single = 0;
        int width = array.GetLength(0);
        int height = array.GetLength(1);
        Color[] finalArray = new Color[width * height];
        // Despite the names, the outer loop runs over rows and the inner over columns, so element
        // [c, r] lands at r * width + c; in a 4x3 grid, [1, 2] goes to 9.
        for (int x = 0; x < height; x++)
        {
            for (int y = 0; y < width; y++)
            {
                finalArray[single] = array[y, x];

                single += 1;
            }
        }

        return finalArray;
    }


    Mesh CreateMesh(Mesh mesh, int index)
    {
        // Builds a standalone four-vertex mesh from the quad starting at index; the source must
        // have uv, uv2 and colors entries up to index + 3.
        Mesh returnMesh = new Mesh();
        returnMesh.Clear();
        Vector3[] AllVerts = new Vector3[] { mesh.vertices[index], mesh.vertices[index + 1], mesh.vertices[index + 2], mesh.vertices[index + 3] };
        // Two triangles, 2-1-0 and 0-3-2, cover the quad.
        int[] triangles = new int[] { 2, 1, 0, 0, 3, 2 };
        Vector3[] normals = new Vector3[] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward };
        Vector2[] uvs = new Vector2[] { mesh.uv[index], mesh.uv[index + 1], mesh.uv[index + 2], mesh.uv[index + 3] };
        Vector2[] uv2s = new Vector2[] { mesh.uv2[index], mesh.uv2[index + 1], mesh.uv2[index + 2], mesh.uv2[index + 3] };
        Color[] colors = new Color[] { mesh.colors[index], mesh.colors[index + 1], mesh.colors[index + 2], mesh.colors[index + 3] };
        returnMesh.vertices = AllVerts;
        returnMesh.triangles = triangles;
        returnMesh.normals = normals;
        returnMesh.uv = uvs;
        returnMesh.uv2 = uv2s;
        returnMesh.colors = colors;
        returnMesh.tangents = mesh.tangents;
        return returnMesh;
    }
}
