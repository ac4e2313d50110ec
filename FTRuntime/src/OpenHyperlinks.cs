/*
 * On click, looks up the first character of a target word in the parsed text, converts its centre
 * to world space, and opens a URL if the pointer is within Screen.width / 10 of it. The second
 * word is checked only if the raw text contains an underline closing tag, and only when the first
 * check did not open the link.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlinks : MonoBehaviour
{
    [SerializeField]
    TMP_Text pTextMeshPro;

    [SerializeField]
    Camera pCamera;

    public void OnPointerClick()
    {
        // Rebuilds the mesh and textInfo so the vertices and character data below match the
        // current text.
        pTextMeshPro.ForceMeshUpdate();

        // GetParsedText omits rich-text tags, keeping the index aligned with characterInfo.
        int discordIndex = pTextMeshPro.GetParsedText().IndexOf("Discord");
        if (discordIndex != -1)
        {
            Vector3[] verts = pTextMeshPro.mesh.vertices;

            TMP_CharacterInfo charInfo = pTextMeshPro.textInfo.characterInfo[discordIndex];

            int vertIndex = charInfo.vertexIndex;

            // Centre of that one glyph: x averages quad vertices 0 and 2, y averages its bottom
            // and top.
            Vector2 charMidBasline = new Vector2((verts[vertIndex + 0].x + verts[vertIndex + 2].x) / 2, (charInfo.bottomLeft.y + charInfo.topLeft.y) / 2);
            Vector3 worldPos = pTextMeshPro.transform.TransformPoint(charMidBasline);



            // Integer division: a 1080-pixel-wide screen allows 108 units.
            if (Vector3.Distance(InputProcessor.instance.GetPointerPosition(), worldPos) < Screen.width / 10)
            {
                Application.OpenURL("https://discord.gg/example-invite");
                return;
            }
        }

        int serverIndex = pTextMeshPro.GetParsedText().IndexOf("server");
        if (pTextMeshPro.text.IndexOf("</u>") != -1 && serverIndex != -1)
        {
            Vector3[] verts = pTextMeshPro.mesh.vertices;

            TMP_CharacterInfo charInfo = pTextMeshPro.textInfo.characterInfo[serverIndex];


            int vertIndex = charInfo.vertexIndex;


            Vector2 charMidBasline = new Vector2((verts[vertIndex + 0].x + verts[vertIndex + 2].x) / 2, (charInfo.bottomLeft.y + charInfo.topLeft.y) / 2);
            Vector3 worldPos = pTextMeshPro.transform.TransformPoint(charMidBasline);



            if (Vector3.Distance(InputProcessor.instance.GetPointerPosition(), worldPos) < Screen.width / 10)
            {
                Application.OpenURL("https://discord.gg/example-invite");

            }

        }
    }
}
