using System.IO;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class MeshToSprite : MonoBehaviour
{
    public Texture2D BigTexture;
    Color[,] uberArray;
    int internalCount;

    //gets the ratio for the texture pixels and gameobject units
    float FindRatio(Mesh bigMesh)
    {
        int bestIndex = 0;
        bool hor = true;
        float lastMag = 0;
        //gets the largest magnitude
        for (int i = 0; i < bigMesh.vertices.Length; i += 4)
        {
            if (System.Math.Abs(bigMesh.vertices[i].x - bigMesh.vertices[i + 1].x) > lastMag)
            {
                bestIndex = i;
                hor = true;
                lastMag = System.Math.Abs(bigMesh.vertices[i].x - bigMesh.vertices[i + 1].x);
            }
            if (System.Math.Abs(bigMesh.vertices[i].y - bigMesh.vertices[i + 2].y) > lastMag)
            {
                bestIndex = i;
                hor = false;
                lastMag = System.Math.Abs(bigMesh.vertices[i].y - bigMesh.vertices[i + 2].y);
            }
        }

        //finds the closest ratio as possible bewteeen the two meshes
        if (hor)
        {
            return (Mathf.Abs(BigTexture.width * bigMesh.uv[bestIndex].x - BigTexture.width * bigMesh.uv[bestIndex + 1].x) / (Mathf.Abs(bigMesh.vertices[bestIndex].x - bigMesh.vertices[bestIndex + 1].x)));

        }
        else
        {
            return (Mathf.Abs(BigTexture.width * bigMesh.uv[bestIndex].y - BigTexture.width * bigMesh.uv[bestIndex + 2].y) / (Mathf.Abs(bigMesh.vertices[bestIndex].y - bigMesh.vertices[bestIndex + 2].y)));
        }

    }

    public void CreateSprite(string folderPath)
    {
        internalCount += 1;

        Directory.CreateDirectory(Application.dataPath + "/Resources/Sprites/" + folderPath);

        Mesh gameObjectMesh = GetComponent<MeshFilter>().sharedMesh;

        Vector2 minPoint = Vector2.zero;
        Vector2 maxPoint = Vector2.zero;

        if (gameObjectMesh.vertices.Count() == 0)
        {


            return;
        }
        //gets important indexes of vertex positions
        minPoint.x = gameObjectMesh.vertices.Min(vert => vert.x);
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
        int guws = Mathf.CeilToInt(Mathf.Abs(gameObjectMesh.vertices[indexMinX].x - gameObjectMesh.vertices[indexMaxX].x) * ratio);
        int guhs = Mathf.CeilToInt(Mathf.Abs(gameObjectMesh.vertices[indexMinY].y - gameObjectMesh.vertices[indexMaxY].y) * ratio);
        Texture2D gu = new Texture2D(guws, guhs);

        uberArray = new Color[gu.width, gu.height];

        //parses UVS by 4 because this texture includes all submeshes
        for (int m = 0; m < gameObjectMesh.vertices.Length; m += 4)
        {
            Mesh smallMesh = CreateMesh(gameObjectMesh, m);
            //gets the width and height using uvs of the mesh
            int width1 = (int)Mathf.Abs(BigTexture.width * smallMesh.uv[0].x - BigTexture.width * smallMesh.uv[1].x) + 1;
            int height1 = (int)Mathf.Abs(BigTexture.width * smallMesh.uv[0].y - BigTexture.width * smallMesh.uv[2].y) + 1;

            //gets the pixels from the texture of those dimensions
            Color[] colorMaps = BigTexture.GetPixels((int)(BigTexture.width * smallMesh.uv[0].x), (int)(BigTexture.width * smallMesh.uv[0].y), width1, height1);

            //gets positions in pixel dimensions of submesh
            int superXStart = Mathf.RoundToInt(Mathf.Abs(smallMesh.vertices[0].x - minPoint.x) * ratio);
            int superYStart = Mathf.RoundToInt(Mathf.Abs(smallMesh.vertices[2].y - minPoint.y) * ratio);


            int locInColorMaps = 0;
            for (int y = 0; y < height1; y++)
            {
                for (int x = 0; x < width1; x++)
                {
                    Color a = colorMaps[locInColorMaps];
                    locInColorMaps += 1;
                    if (a.a != 0)
                    {

                        if (x + superXStart >= uberArray.GetLength(0) || height1 - 1 - y + superYStart >= uberArray.GetLength(1) || x + superXStart < 0 || height1 - 1 - y + superYStart < 0)
                        {
                            continue;
                        }

                        //if there is already a color do stuff like this
                        if (uberArray[x + superXStart, height1 - 1 - y + superYStart] != default)
                        {
                            Color bb = uberArray[x + superXStart, height1 - 1 - y + superYStart];

                            Color cf = (bb * (1 - a.a) + a * a.a);

                            //alpha composite

                            cf.a = Mathf.Min(bb.a + a.a, 1);

                            uberArray[x + superXStart, height1 - 1 - y + superYStart] = cf;
                        }
                        else
                        {
                            uberArray[x + superXStart, height1 - 1 - y + superYStart] = a;
                        }


                    }
                }
            }
        }

        Color[] finalColorMaps = MultiArrayToSingle(uberArray);

        for (int i = 0; i < finalColorMaps.Length; i++)
        {
            if (finalColorMaps[i].a != 0 && finalColorMaps[i].a != 1 && i - 1 > 0 && i + 1 < finalColorMaps.Length)
            {
                if (finalColorMaps[i - 1].a == 1 && finalColorMaps[i + 1].a == 1)
                {
                    finalColorMaps[i].a = 1;
                }
            }
        }

        gu.SetPixels(finalColorMaps);


        File.WriteAllBytes(Application.dataPath + "/Resources/Sprites/" + folderPath + "/" + folderPath + " " + internalCount.ToString() + ".png", gu.EncodeToPNG());


    }

    //converts uberArray to Colors
    Color[] MultiArrayToSingle(Color[,] array)
    {
        int single = 0;
        int arrayLength0aka5 = array.GetLength(0);
        int arrayLength1aka6 = array.GetLength(1);
        Color[] finalArray = new Color[arrayLength0aka5 * arrayLength1aka6];
        for (int x = 0; x < arrayLength1aka6; x++)
        {
            for (int y = 0; y < arrayLength0aka5; y++)
            {
                finalArray[single] = array[y, x];

                single += 1;
            }
        }

        return finalArray;
    }


    Mesh CreateMesh(Mesh mesh, int index)
    {
        Mesh returnMesh = new Mesh();
        returnMesh.Clear();
        Vector3[] AllVerts = new Vector3[] { mesh.vertices[index], mesh.vertices[index + 1], mesh.vertices[index + 2], mesh.vertices[index + 3] };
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
