/*
 * Dialogue data: an asset holding an ordered list of lines, each paired with an expression sprite.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExpressionLinePair
{
    public Sprite Expression;

    [TextArea(2,4)]
    public string Line;
}

[CreateAssetMenu(menuName = "Dialogue")]
public class DialogueObject : ScriptableObject
{
    public List<ExpressionLinePair> Message;
}
