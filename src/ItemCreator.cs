/*
 * Builds a blocky 3D mesh from a sprite, in edit mode or at play. CreateItemMesh copies the
 * sprite's rect into a point-filtered texture. GenerateMesh then emits a front and a back quad for
 * each pixel with alpha above 0, plus side quads wherever a neighbour is transparent or out of
 * bounds. Each pixel becomes a 1/32-unit cube whose quads map back to that pixel's UVs, and the
 * vertices are rotated and optionally centred before a new Mesh goes to the MeshFilter and
 * optionally the MeshCollider. The verts, tris and uvs lists are shared and cleared at the start
 * of each generation.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ItemCreator : MonoBehaviour
{
    [Header("Configuration")]
    public Material sourceMaterial;
    public Sprite sprite;
    public bool centerSpriteX = true;
    public bool centerSpriteY;
    public bool applyToMeshCollider = true;
    public bool generateOnStart;

    private List<Vector3> verts = new List<Vector3>();
    private List<int> tris = new List<int>();
    private List<Vector2> uvs = new List<Vector2>();

    [HideInInspector]
    public Texture2D _texture;

    private MeshFilter _meshFilter;

    private void Start()
    {
        if (generateOnStart)
        {
            CreateItemMesh();
        }
    }

    [ContextMenu("Create Item Mesh")]
    public void CreateItemMesh()
    {
        _texture = new Texture2D(Mathf.RoundToInt(sprite.rect.width), Mathf.RoundToInt(sprite.rect.height));
        _texture.filterMode = FilterMode.Point;

        for (int i = 0; i < Mathf.RoundToInt(sprite.rect.width); i++)
        {
            for (int j = 0; j < Mathf.RoundToInt(sprite.rect.height); j++)
            {
                // Source pixels are offset by the rect origin, so a sprite cut from an atlas
                // copies only its own region.
                _texture.SetPixel(i, j, sprite.texture.GetPixel(Mathf.RoundToInt(sprite.rect.x + i), Mathf.RoundToInt(sprite.rect.y + j)));
            }
        }

        UpdateItemMesh();
    }

    public void UpdateItemMesh()
    {
        // Apply uploads the pixels set above. UpdateItemMesh can also be called alone after
        // _texture is edited directly.
        _texture.Apply();

        _meshFilter = GetComponent<MeshFilter>();

        GenerateMesh();
    }

    private void CreateQuad(Vector3 pos, float width, float height, bool flipped, int quer, Vector3 uvOffset)
    {
        // This is the index just before the first new vertex, so vert+1 to vert+4 are the four
        // added below, joined as triangles (1,2,3) and (3,4,1).
        int vert = verts.Count - 1;

        // pos.x is a pixel row and pos.y a column, which is why each is divided by the other
        // axis's size.
        var uvPosX = pos.x / height;
        var uvPosY = pos.y / width;

        var uvWidth = 1f / width;
        var uvHeight = 1f / height;

        // quer selects the plane: 0 is XY (front or back), 1 is XZ, and 2 is YZ at the far x edge.
        // flipped reverses the winding so the face points the other way. 0.03125 is 1/32.
        if (flipped)
        {
            if (quer == 1)
            {
                verts.Add(new Vector3(0.03125f, 0, 0.03125f) + pos*0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0, 0.03125f) + pos * 0.03125f);
            }
            else if(quer == 0)
            {
                verts.Add(new Vector3(0.03125f, 0.03125f, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0.03125f, 0) + pos * 0.03125f);
            }
            else if(quer == 2)
            {
                verts.Add(new Vector3(0.03125f, 0.03125f, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0.03125f) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0.03125f, 0.03125f) + pos * 0.03125f);
            }

        }
        else
        {
            if (quer == 1)
            {
                verts.Add(new Vector3(0, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0.03125f) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0, 0.03125f) + pos * 0.03125f);
            }
            else if (quer == 0)
            {
                verts.Add(new Vector3(0, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0.03125f, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0, 0.03125f, 0) + pos * 0.03125f);
            }
            else if (quer == 2)
            {
                verts.Add(new Vector3(0.03125f, 0, 0.03125f) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0.03125f, 0) + pos * 0.03125f);
                verts.Add(new Vector3(0.03125f, 0.03125f, 0.03125f) + pos * 0.03125f);
            }
        }

        // uvOffset moves the sampled pixel, so side quads built at a shifted position still read
        // their source pixel.
        var uvPosXOfs = uvOffset.y / width;
        var uvPosYOfs = uvOffset.x / height;

        // For a 16x16 texture and pos (3,5), uvx is 6/16 and uvy is 4/16, so the quad spans u 5/16
        // to 6/16 and v 3/16 to 4/16, which is pixel row 3, column 5.
        var uvx = uvPosY + uvWidth + uvPosXOfs;
        var uvy = uvPosX + uvHeight + uvPosYOfs;

        uvs.Add(new Vector2(uvx - uvWidth, uvy));
        uvs.Add(new Vector2(uvx - uvWidth, uvy - uvHeight));
        uvs.Add(new Vector2(uvx, uvy - uvHeight));
        uvs.Add(new Vector2(uvx, uvy));

        tris.Add(vert + 1);
        tris.Add(vert + 2);
        tris.Add(vert + 3);

        tris.Add(vert + 3);
        tris.Add(vert + 4);
        tris.Add(vert + 1);
    }

    //volle xyz in cubes rechnen, wird dann in 2d fläche gequetscht
    private void GenerateMesh()
    {
        verts.Clear();
        tris.Clear();
        uvs.Clear();

        // The pixel array runs row by row from the bottom, matching the i/j loop order, so c[c1]
        // is the pixel at row i, column j.
        Color32[] c = _texture.GetPixels32();

        int c1 = -1;
        List<Vector2> positions = new List<Vector2>();

        for (int i = 0; i < _texture.height; i++)
        {
            for (int j = 0; j < _texture.width; j++)
            {
                c1++;
                var a = c[c1].a;

                if(a > 0)
                {
                    // Positions are stored as (row, column). The front quad sits at z 0 and the
                    // back quad one cube deeper at z -1.
                    positions.Add(new Vector2(i, j));
                    CreateQuad(new Vector3(i, j, 0), _texture.width, _texture.height, false, 0, Vector3.zero);
                    CreateQuad(new Vector3(i, j, -1), _texture.width, _texture.height, true, 0, Vector3.zero);
                }
            }
        }

        foreach (var item in positions)
        {
            int px = (int)item.x;
            int py = (int)item.y;

            py++;
            // For the right neighbour, a side quad is added at the last column or when that
            // neighbour is transparent.
            int nextCheck = px * _texture.width + py;
            if (py >= _texture.width || nextCheck < c.Length && c[nextCheck].a <= 0)
            {
                CreateQuad(new Vector3(px, py, -1), _texture.width, _texture.height, true, 1, new Vector3(0, -1));
            }
            py -= 1;

            py -= 1;
            // For the left neighbour, a side quad is added at column 0 or when that neighbour is
            // transparent.
            nextCheck = px * _texture.width + py;
            if (py < 0 || (nextCheck < c.Length && c[nextCheck].a <= 0))
            {
                CreateQuad(new Vector3(px, py + 1, -1), _texture.width, _texture.height, false, 1, new Vector3());
            }
            py += 1;

            px -= 1;
            // For the row below: in row 0 the index is negative, so an edge face is added.
            nextCheck = px * _texture.width + py;
            if (nextCheck < 0 || (nextCheck < c.Length && c[nextCheck].a <= 0))
            {
                CreateQuad(new Vector3(px, py, -1), _texture.width, _texture.height, true, 2, new Vector3(1, 0));
            }
            px += 1;

            px += 1;
            // For the row above: in the top row the index passes the array end, so an edge face is
            // added.
            nextCheck = px * _texture.width + py;
            if (nextCheck >= c.Length || (nextCheck < c.Length && c[nextCheck].a <= 0))
            {
                CreateQuad(new Vector3(px - 1, py, -1), _texture.width, _texture.height, false, 2, new Vector3(0, 0));
            }
            px -= 1;
        }

        // A new material copy is made on each generation so each mesh gets its own texture.
        Material m = new Material(sourceMaterial);
        m.mainTexture = _texture;

        GetComponent<MeshRenderer>().material = m;

        //rotiert die sprites nach oben / unten
        Vector3 o = Vector3.zero;
        Quaternion rot = new Quaternion();
        rot.eulerAngles = new Vector3(0f, -90f, 90f);
        for (int i = 0; i < verts.Count; i++)
        {
            // Every vertex is rotated by Euler (0, -90, 90) about the origin o.
            verts[i] = rot * (verts[i] - o) + o;

            if (centerSpriteX)
                verts[i] += new Vector3(-0.015625f, 0, sprite.rect.width * 0.5f / 32);
            if (centerSpriteY)
                verts[i] -= new Vector3(0, sprite.rect.height * 0.5f / 32);
        }

        Mesh mesh = new Mesh();
        mesh.vertices = verts.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        _meshFilter.mesh = mesh;
        if(applyToMeshCollider)
            GetComponent<MeshCollider>().sharedMesh = mesh;
    }
}
