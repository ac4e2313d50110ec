/*
 * Picks, saves and displays one set of sprites for each of four numbered scroll slots. On Start,
 * GetScrollIndexes reads each slot's saved position in scrollIndexLink through Serializer. If no
 * position is saved, it builds one with GenerateIndex from the slot number, platform, screen size
 * and UTC offset, then saves it. Each scrollIndexLink entry pairs a content type (1 to 4) with a
 * position in that type's table. GetScrollContents turns a slot's entry into a type tag plus a
 * sprite list built from allIcons, boxIcons, blackCubes, whiteCubes and lineIcon. SetScroll hides
 * all three pop-up holders and fills the one matching that type, while SetScrollFloat does the
 * same directly from a raw scrollIndexLink position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using DG.Tweening;

/// <summary>
/// Scene component whose call order matters: Awake publishes the shared instance, and Start reads
/// Serializer.instance, which must already exist by then.
/// </summary>
public class ScrollManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by whichever ScrollManager ran Awake last; it stays null until some Awake
    /// has run, so other scripts should not read it earlier.
    /// </summary>
    public static ScrollManager instance;

    /// <summary>
    /// Flat sprite table used by every content type. Type 1 takes its positions from boxIcons,
    /// types 2 and 3 compute hundreds * 43 + remainder - 1, and type 4 uses the table value
    /// directly. Positions up to 214 occur (boxIcons' last row ends at 214, and 443 gives 4*43 + 43
    /// - 1 = 214), so the list needs at least 215 sprites before every entry can be shown without
    /// an index exception.
    /// </summary>
    [SerializeField]
    List<Sprite> allIcons = new List<Sprite>();
    /// <summary>
    /// Always the second sprite of a type 2 list, so it ends up in type2Images[1].
    /// </summary>
    [SerializeField]
    Sprite blackCube;
    /// <summary>
    /// Always the second sprite of a type 3 list, shown in type2Images[1] in place of blackCube.
    /// </summary>
    [SerializeField]
    Sprite whiteCube;
    /// <summary>
    /// Indexed by the integer value of E_LineDirection (U=0 up to UL=7). Its Inspector order must
    /// follow the enum order, and it needs eight entries before every direction name in lineIcon
    /// can resolve.
    /// </summary>
    [SerializeField]
    List<Sprite> lines;

    /// <summary>
    /// Saved scrollIndexLink positions for slots 1 to 4. The value -1 means not loaded yet, and
    /// GetScrollContents answers such a slot with (-1, null), so nothing is shown.
    /// </summary>
    int scrollIndex1 = -1;
    int scrollIndex2 = -1;
    int scrollIndex3 = -1;
    int scrollIndex4 = -1;

    /// <summary>
    /// Shown only for type 1 content. Both display methods first deactivate all three holders, so
    /// at most one holder is active afterwards.
    /// </summary>
    [SerializeField]
    GameObject popUp1Holder;
    /// <summary>
    /// Shared by types 2 and 3, which differ on screen only in the cube sprite placed in the second
    /// image.
    /// </summary>
    [SerializeField]
    GameObject popUp2Holder;
    /// <summary>
    /// Shown for type 4: an icon plus an optional line sprite that is made transparent when there
    /// is none.
    /// </summary>
    [SerializeField]
    GameObject popUp3Holder;

    /// <summary>
    /// Needs at least nine Images; element i receives the sprite at position i of the chosen
    /// boxIcons row, so this order decides where each of the nine sprites appears.
    /// </summary>
    [SerializeField]
    List<Image> type1Images;
    /// <summary>
    /// Needs at least two Images: [0] gets the computed allIcons sprite and [1] gets blackCube or
    /// whiteCube.
    /// </summary>
    [SerializeField]
    List<Image> type2Images;
    /// <summary>
    /// Needs at least two Images: [0] gets allIcons at the table value and [1] gets the line
    /// sprite, or null when lineIcon has an empty string there.
    /// </summary>
    [SerializeField]
    List<Image> type3Images;

    /// <summary>
    /// Each row lists nine allIcons positions as three runs of three, each run 43 positions after
    /// the previous one; row 0 is 0-2, 43-45 and 86-88. Neighbouring rows share one column (row 1
    /// starts at 2). Rows 0-20 span positions 0-128, and rows 21-41 repeat the pattern starting
    /// from 86. A type 1 value must therefore be 0 to 41.
    /// </summary>
    List<int[]> boxIcons = new List<int[]>() { new int[] { 0, 1, 2, 43, 44, 45, 86, 87, 88 },
                                               new int[] { 2, 3, 4, 45, 46, 47, 88, 89, 90 },
                                               new int[] { 4, 5, 6, 47, 48, 49, 90, 91, 92 },
                                               new int[] { 6, 7, 8, 49, 50, 51, 92, 93, 94 },
                                               new int[] { 8, 9, 10, 51, 52, 53, 94, 95, 96 },
                                               new int[] { 10, 11, 12, 53, 54, 55, 96, 97, 98 },
                                               new int[] { 12, 13, 14, 55, 56, 57, 98, 99, 100 },
                                               new int[] { 14, 15, 16, 57, 58, 59, 100, 101, 102 },
                                               new int[] { 16, 17, 18, 59, 60, 61, 102, 103, 104 },
                                               new int[] { 18, 19, 20, 61, 62, 63, 104, 105, 106 },
                                               new int[] { 20, 21, 22, 63, 64, 65, 106, 107, 108 },
                                               new int[] { 22, 23, 24, 65, 66, 67, 108, 109, 110 },
                                               new int[] { 24, 25, 26, 67, 68, 69, 110, 111, 112 },
                                               new int[] { 26, 27, 28, 69, 70, 71, 112, 113, 114 },
                                               new int[] { 28, 29, 30, 71, 72, 73, 114, 115, 116 },
                                               new int[] { 30, 31, 32, 73, 74, 75, 116, 117, 118 },
                                               new int[] { 32, 33, 34, 75, 76, 77, 118, 119, 120 },
                                               new int[] { 34, 35, 36, 77, 78, 79, 120, 121, 122 },
                                               new int[] { 36, 37, 38, 79, 80, 81, 122, 123, 124 },
                                               new int[] { 38, 39, 40, 81, 82, 83, 124, 125, 126 },
                                               new int[] { 40, 41, 42, 83, 84, 85, 126, 127, 128 },
                                               new int[] { 86, 87, 88, 129, 130, 131, 172, 173, 174 },
                                               new int[] { 88, 89, 90, 131, 132, 133, 174, 175, 176 },
                                               new int[] { 90, 91, 92, 133, 134, 135, 176, 177, 178 },
                                               new int[] { 92, 93, 94, 135, 136, 137, 178, 179, 180 },
                                               new int[] { 94, 95, 96, 137, 138, 139, 180, 181, 182 },
                                               new int[] { 96, 97, 98, 139, 140, 141, 182, 183, 184 },
                                               new int[] { 98, 99, 100, 141, 142, 143, 184, 185, 186 },
                                               new int[] { 100, 101, 102, 143, 144, 145, 186, 187, 188 },
                                               new int[] { 102, 103, 104, 145, 146, 147, 188, 189, 190 },
                                               new int[] { 104, 105, 106, 147, 148, 149, 190, 191, 192 },
                                               new int[] { 106, 107, 108, 149, 150, 151, 192, 193, 194 },
                                               new int[] { 108, 109, 110, 151, 152, 153, 194, 195, 196 },
                                               new int[] { 110, 111, 112, 153, 154, 155, 196, 197, 198 },
                                               new int[] { 112, 113, 114, 155, 156, 157, 198, 199, 200 },
                                               new int[] { 114, 115, 116, 157, 158, 159, 200, 201, 202 },
                                               new int[] { 116, 117, 118, 159, 160, 161, 202, 203, 204 },
                                               new int[] { 118, 119, 120, 161, 162, 163, 204, 205, 206 },
                                               new int[] { 120, 121, 122, 163, 164, 165, 206, 207, 208 },
                                               new int[] { 122, 123, 124, 165, 166, 167, 208, 209, 210 },
                                               new int[] { 124, 125, 126, 167, 168, 169, 210, 211, 212 },
                                               new int[] { 126, 127, 128, 169, 170, 171, 212, 213, 214 }};

    /// <summary>
    /// Type 2 values, picked by list position. Each value is split into hundreds h and remainder r
    /// and mapped to allIcons[h*43 + r - 1]: 1 gives 0, 105 gives 1*43 + 5 - 1 = 47, and 442 gives
    /// 4*43 + 42 - 1 = 213. Remainders must stay in 1..43, or the result leaves its 43-wide block.
    /// </summary>
    int[] blackCubes = new int[] { 1, 2, 3, 5, 9, 10, 13, 14, 15, 17, 18, 21, 22, 23, 27, 31, 33, 35, 37, 38, 39, 42, 43, 101, 103, 105, 109, 111, 113, 117, 119, 122, 127, 131, 133, 135, 137, 141, 201, 202, 203, 205, 209, 210, 213, 214, 217, 218, 222, 227, 231, 233, 235, 237, 238, 242, 243, 301, 303, 305, 309, 311, 313, 317, 319, 322, 327, 331, 333, 335, 337, 343, 401, 403, 405, 406, 407, 409, 410, 413, 414, 415, 417, 419, 422, 427, 428, 429, 431, 434, 437, 438, 439, 441, 442 };
    /// <summary>
    /// Type 3 values, mapped with the same hundreds and remainder formula as blackCubes; for
    /// example 4 gives allIcons[3] and 443 gives 4*43 + 43 - 1 = 214.
    /// </summary>
    int[] whiteCubes = new int[] { 4, 6, 7, 8, 11, 12, 16, 19, 20, 24, 25, 26, 28, 29, 30, 32, 34, 36, 40, 41, 102, 104, 106, 107, 108, 110, 112, 114, 115, 116, 118, 120, 121, 123, 124, 125, 126, 128, 129, 130, 132, 134, 136, 138, 139, 140, 142, 143, 204, 206, 207, 208, 211, 212, 215, 216, 219, 220, 221, 223, 224, 225, 226, 228, 229, 230, 232, 234, 236, 239, 240, 241, 302, 304, 306, 307, 308, 310, 312, 314, 315, 316, 318, 320, 321, 323, 324, 325, 326, 328, 329, 330, 332, 334, 336, 338, 339, 340, 341, 342, 402, 404, 408, 411, 412, 416, 418, 420, 421, 423, 424, 425, 426, 430, 432, 433, 435, 436, 440, 443 };


    /// <summary>
    /// Read by list position, not by Key: a type 4 value v takes lineIcon[v] together with
    /// allIcons[v]. Positions 0-42 hold keys 1-43, 43-85 hold 101-143, 86-128 hold 201-243, 129-171
    /// hold 301-343, and 172-214 hold 401-443. A non-empty string must exactly match an
    /// E_LineDirection name, because Enum.Parse as called here is case-sensitive and throws on
    /// unknown names. An empty string yields no line sprite.
    /// </summary>
    List<KeyValuePair<int, string>> lineIcon = new List<KeyValuePair<int, string>>()
    {
        new KeyValuePair<int, string>(1, "UL"),
        new KeyValuePair<int, string>(2, "UR"),
        new KeyValuePair<int, string>(3, "L"),
        new KeyValuePair<int, string>(4, ""),
        new KeyValuePair<int, string>(5, "U"),
        new KeyValuePair<int, string>(6, "UR"),
        new KeyValuePair<int, string>(7, "L"),
        new KeyValuePair<int, string>(8, "R"),
        new KeyValuePair<int, string>(9, "UL"),
        new KeyValuePair<int, string>(10, "U"),
        new KeyValuePair<int, string>(11, ""),
        new KeyValuePair<int, string>(12, ""),
        new KeyValuePair<int, string>(13, "U"),
        new KeyValuePair<int, string>(14, "UR"),
        new KeyValuePair<int, string>(15, "L"),
        new KeyValuePair<int, string>(16, "R"),
        new KeyValuePair<int, string>(17, "UL"),
        new KeyValuePair<int, string>(18, "UR"),
        new KeyValuePair<int, string>(19, "L"),
        new KeyValuePair<int, string>(20, "R"),
        new KeyValuePair<int, string>(21, "UL"),
        new KeyValuePair<int, string>(22, "U"),
        new KeyValuePair<int, string>(23, ""),
        new KeyValuePair<int, string>(24, "R"),
        new KeyValuePair<int, string>(25, "L"),
        new KeyValuePair<int, string>(26, "R"),
        new KeyValuePair<int, string>(27, "L"),
        new KeyValuePair<int, string>(28, ""),
        new KeyValuePair<int, string>(29, "U"),
        new KeyValuePair<int, string>(30, "UR"),
        new KeyValuePair<int, string>(31, "L"),
        new KeyValuePair<int, string>(32, ""),
        new KeyValuePair<int, string>(33, "U"),
        new KeyValuePair<int, string>(34, "UR"),
        new KeyValuePair<int, string>(35, "L"),
        new KeyValuePair<int, string>(36, "R"),
        new KeyValuePair<int, string>(37, "UL"),
        new KeyValuePair<int, string>(38, "U"),
        new KeyValuePair<int, string>(39, ""),
        new KeyValuePair<int, string>(40, "R"),
        new KeyValuePair<int, string>(41, "L"),
        new KeyValuePair<int, string>(42, "R"),
        new KeyValuePair<int, string>(43, "L"),

        new KeyValuePair<int, string>(101, "DL"),
        new KeyValuePair<int, string>(102, "DR"),
        new KeyValuePair<int, string>(103, "L"),
        new KeyValuePair<int, string>(104, ""),
        new KeyValuePair<int, string>(105, "D"),
        new KeyValuePair<int, string>(106, "DR"),
        new KeyValuePair<int, string>(107, "L"),
        new KeyValuePair<int, string>(108, "R"),
        new KeyValuePair<int, string>(109, "DL"),
        new KeyValuePair<int, string>(110, "D"),
        new KeyValuePair<int, string>(111, ""),
        new KeyValuePair<int, string>(112, ""),
        new KeyValuePair<int, string>(113, "D"),
        new KeyValuePair<int, string>(114, "DR"),
        new KeyValuePair<int, string>(115, "L"),
        new KeyValuePair<int, string>(116, "R"),
        new KeyValuePair<int, string>(117, "L"),
        new KeyValuePair<int, string>(118, "R"),
        new KeyValuePair<int, string>(119, "L"),
        new KeyValuePair<int, string>(120, "R"),
        new KeyValuePair<int, string>(121, "DL"),
        new KeyValuePair<int, string>(122, "D"),
        new KeyValuePair<int, string>(123, ""),
        new KeyValuePair<int, string>(124, "R"),
        new KeyValuePair<int, string>(125, "DL"),
        new KeyValuePair<int, string>(126, "DR"),
        new KeyValuePair<int, string>(127, "L"),
        new KeyValuePair<int, string>(128, ""),
        new KeyValuePair<int, string>(129, "D"),
        new KeyValuePair<int, string>(130, "DR"),
        new KeyValuePair<int, string>(131, "L"),
        new KeyValuePair<int, string>(132, ""),
        new KeyValuePair<int, string>(133, "D"),
        new KeyValuePair<int, string>(134, "DR"),
        new KeyValuePair<int, string>(135, "L"),
        new KeyValuePair<int, string>(136, "R"),
        new KeyValuePair<int, string>(137, "DL"),
        new KeyValuePair<int, string>(138, "D"),
        new KeyValuePair<int, string>(139, ""),
        new KeyValuePair<int, string>(140, "R"),
        new KeyValuePair<int, string>(141, "DL"),
        new KeyValuePair<int, string>(142, "DR"),
        new KeyValuePair<int, string>(143, "L"),

        new KeyValuePair<int, string>(201, "UL"),
        new KeyValuePair<int, string>(202, "UR"),
        new KeyValuePair<int, string>(203, "L"),
        new KeyValuePair<int, string>(204, ""),
        new KeyValuePair<int, string>(205, "U"),
        new KeyValuePair<int, string>(206, "UR"),
        new KeyValuePair<int, string>(207, "L"),
        new KeyValuePair<int, string>(208, "R"),
        new KeyValuePair<int, string>(209, "UL"),
        new KeyValuePair<int, string>(210, "UR"),
        new KeyValuePair<int, string>(211, "L"),
        new KeyValuePair<int, string>(212, "R"),
        new KeyValuePair<int, string>(213, "UL"),
        new KeyValuePair<int, string>(214, "U"),
        new KeyValuePair<int, string>(215, ""),
        new KeyValuePair<int, string>(216, "R"),
        new KeyValuePair<int, string>(217, "L"),
        new KeyValuePair<int, string>(218, "R"),
        new KeyValuePair<int, string>(219, "L"),
        new KeyValuePair<int, string>(220, ""),
        new KeyValuePair<int, string>(221, "U"),
        new KeyValuePair<int, string>(222, "UR"),
        new KeyValuePair<int, string>(223, "L"),
        new KeyValuePair<int, string>(224, ""),
        new KeyValuePair<int, string>(225, "U"),
        new KeyValuePair<int, string>(226, "UR"),
        new KeyValuePair<int, string>(227, "L"),
        new KeyValuePair<int, string>(228, ""),
        new KeyValuePair<int, string>(229, "U"),
        new KeyValuePair<int, string>(230, "UR"),
        new KeyValuePair<int, string>(231, "L"),
        new KeyValuePair<int, string>(232, ""),
        new KeyValuePair<int, string>(233, "U"),
        new KeyValuePair<int, string>(234, "UR"),
        new KeyValuePair<int, string>(235, "L"),
        new KeyValuePair<int, string>(236, ""),
        new KeyValuePair<int, string>(237, "U"),
        new KeyValuePair<int, string>(238, "UR"),
        new KeyValuePair<int, string>(239, "L"),
        new KeyValuePair<int, string>(240, ""),
        new KeyValuePair<int, string>(241, "U"),
        new KeyValuePair<int, string>(242, "UR"),
        new KeyValuePair<int, string>(243, "L"),

        new KeyValuePair<int, string>(301, "DL"),
        new KeyValuePair<int, string>(302, "DR"),
        new KeyValuePair<int, string>(303, "L"),
        new KeyValuePair<int, string>(304, ""),
        new KeyValuePair<int, string>(305, "D"),
        new KeyValuePair<int, string>(306, "DR"),
        new KeyValuePair<int, string>(307, "L"),
        new KeyValuePair<int, string>(308, "R"),
        new KeyValuePair<int, string>(309, "DL"),
        new KeyValuePair<int, string>(310, "DR"),
        new KeyValuePair<int, string>(311, "L"),
        new KeyValuePair<int, string>(312, "R"),
        new KeyValuePair<int, string>(313, "DL"),
        new KeyValuePair<int, string>(314, "D"),
        new KeyValuePair<int, string>(315, ""),
        new KeyValuePair<int, string>(316, "R"),
        new KeyValuePair<int, string>(317, "DL"),
        new KeyValuePair<int, string>(318, "DR"),
        new KeyValuePair<int, string>(319, "L"),
        new KeyValuePair<int, string>(320, ""),
        new KeyValuePair<int, string>(321, "D"),
        new KeyValuePair<int, string>(322, "DR"),
        new KeyValuePair<int, string>(323, "L"),
        new KeyValuePair<int, string>(324, ""),
        new KeyValuePair<int, string>(325, ""),
        new KeyValuePair<int, string>(326, "R"),
        new KeyValuePair<int, string>(327, "L"),
        new KeyValuePair<int, string>(328, ""),
        new KeyValuePair<int, string>(329, "D"),
        new KeyValuePair<int, string>(330, "DR"),
        new KeyValuePair<int, string>(331, "L"),
        new KeyValuePair<int, string>(332, ""),
        new KeyValuePair<int, string>(333, "D"),
        new KeyValuePair<int, string>(334, "DR"),
        new KeyValuePair<int, string>(335, "L"),
        new KeyValuePair<int, string>(336, ""),
        new KeyValuePair<int, string>(337, "D"),
        new KeyValuePair<int, string>(338, "DR"),
        new KeyValuePair<int, string>(339, "L"),
        new KeyValuePair<int, string>(340, ""),
        new KeyValuePair<int, string>(341, ""),
        new KeyValuePair<int, string>(342, "R"),
        new KeyValuePair<int, string>(343, "L"),

        new KeyValuePair<int, string>(401, "U"),
        new KeyValuePair<int, string>(402, "U"),
        new KeyValuePair<int, string>(403, ""),
        new KeyValuePair<int, string>(404, ""),
        new KeyValuePair<int, string>(405, "U"),
        new KeyValuePair<int, string>(406, "U"),
        new KeyValuePair<int, string>(407, ""),
        new KeyValuePair<int, string>(408, ""),
        new KeyValuePair<int, string>(409, "U"),
        new KeyValuePair<int, string>(410, "U"),
        new KeyValuePair<int, string>(411, ""),
        new KeyValuePair<int, string>(412, ""),
        new KeyValuePair<int, string>(413, "U"),
        new KeyValuePair<int, string>(414, "U"),
        new KeyValuePair<int, string>(415, ""),
        new KeyValuePair<int, string>(416, ""),
        new KeyValuePair<int, string>(417, "U"),
        new KeyValuePair<int, string>(418, "U"),
        new KeyValuePair<int, string>(419, ""),
        new KeyValuePair<int, string>(420, ""),
        new KeyValuePair<int, string>(421, "U"),
        new KeyValuePair<int, string>(422, "U"),
        new KeyValuePair<int, string>(423, ""),
        new KeyValuePair<int, string>(424, ""),
        new KeyValuePair<int, string>(425, ""),
        new KeyValuePair<int, string>(426, ""),
        new KeyValuePair<int, string>(427, ""),
        new KeyValuePair<int, string>(428, ""),
        new KeyValuePair<int, string>(429, "U"),
        new KeyValuePair<int, string>(430, "U"),
        new KeyValuePair<int, string>(431, ""),
        new KeyValuePair<int, string>(432, ""),
        new KeyValuePair<int, string>(433, "U"),
        new KeyValuePair<int, string>(434, "U"),
        new KeyValuePair<int, string>(435, ""),
        new KeyValuePair<int, string>(436, ""),
        new KeyValuePair<int, string>(437, "U"),
        new KeyValuePair<int, string>(438, "U"),
        new KeyValuePair<int, string>(439, ""),
        new KeyValuePair<int, string>(440, ""),
        new KeyValuePair<int, string>(441, ""),
        new KeyValuePair<int, string>(442, ""),
        new KeyValuePair<int, string>(443, "")
    };

    /// <summary>
    /// Table that the saved slot positions point into. Key is the content type: 1 reads boxIcons, 2
    /// reads blackCubes with blackCube, 3 reads whiteCubes with whiteCube, and 4 reads allIcons
    /// with lineIcon. Value is the position in that type's table. Entries repeat, so different
    /// slots or devices can show the same content. GenerateIndex clamps to 0..471, and inserting or
    /// removing entries changes what every already saved position refers to.
    /// </summary>
    List<KeyValuePair<int, int>> scrollIndexLink = new List<KeyValuePair<int, int>>()
    {
        new KeyValuePair<int, int>(2, 39), //39
        new KeyValuePair<int, int>(3, 61), //61
        new KeyValuePair<int, int>(1, 23), //23
        new KeyValuePair<int, int>(2, 73), //73
        new KeyValuePair<int, int>(3, 111), //111
        new KeyValuePair<int, int>(2, 47), //47
        new KeyValuePair<int, int>(1, 27), //27
        new KeyValuePair<int, int>(4, 105), //105
        new KeyValuePair<int, int>(3, 34), //34
        new KeyValuePair<int, int>(2, 57), //57
        new KeyValuePair<int, int>(3, 28), //28
        new KeyValuePair<int, int>(2, 27), //27
        new KeyValuePair<int, int>(4, 165), //165
        new KeyValuePair<int, int>(1, 31), //31
        new KeyValuePair<int, int>(4, 117), //117
        new KeyValuePair<int, int>(4, 139), //139
        new KeyValuePair<int, int>(4, 210), //210
        new KeyValuePair<int, int>(2, 23), //23
        new KeyValuePair<int, int>(1, 18), //18
        new KeyValuePair<int, int>(2, 10), //10
        new KeyValuePair<int, int>(2, 62), //62
        new KeyValuePair<int, int>(3, 49), //49
        new KeyValuePair<int, int>(4, 73), //73
        new KeyValuePair<int, int>(4, 59), //59
        new KeyValuePair<int, int>(4, 93), //93
        new KeyValuePair<int, int>(4, 159), // 159
        new KeyValuePair<int, int>(4, 159), //159
        new KeyValuePair<int, int>(2, 42), //42
        new KeyValuePair<int, int>(1, 9), //9

        new KeyValuePair<int, int>(2, 38), //38
        new KeyValuePair<int, int>(3, 40), //40
        new KeyValuePair<int, int>(4, 106), //106
        new KeyValuePair<int, int>(2, 78), //78
        new KeyValuePair<int, int>(4, 176), //176
        new KeyValuePair<int, int>(4, 105), //105
        new KeyValuePair<int, int>(3, 61), //61
        new KeyValuePair<int, int>(1, 32), //32
        new KeyValuePair<int, int>(4, 197), //197
        new KeyValuePair<int, int>(4, 54), //54
        new KeyValuePair<int, int>(4, 57), //57
        new KeyValuePair<int, int>(3, 70), //70
        new KeyValuePair<int, int>(3, 36), //36
        new KeyValuePair<int, int>(4, 68), //68
        new KeyValuePair<int, int>(4, 70), //70
        new KeyValuePair<int, int>(4, 22), //22
        new KeyValuePair<int, int>(4, 74), //74
        new KeyValuePair<int, int>(4, 4), //4
        new KeyValuePair<int, int>(3, 23), //23
        new KeyValuePair<int, int>(4, 161), //161
        new KeyValuePair<int, int>(3, 80), //80
        new KeyValuePair<int, int>(3, 52), //52
        new KeyValuePair<int, int>(2, 38), //38
        new KeyValuePair<int, int>(2, 51), //51
        new KeyValuePair<int, int>(2, 62), //62
        new KeyValuePair<int, int>(3, 7), //7
        new KeyValuePair<int, int>(4, 19), //19
        new KeyValuePair<int, int>(3, 86), //86
        new KeyValuePair<int, int>(2, 29), //29
        new KeyValuePair<int, int>(4, 81), //81
        new KeyValuePair<int, int>(3, 35), //35
        new KeyValuePair<int, int>(2, 50), //50
        new KeyValuePair<int, int>(3, 86), //86
        new KeyValuePair<int, int>(4, 171), //171
        new KeyValuePair<int, int>(2, 61), //61
        new KeyValuePair<int, int>(4, 81), //81
        new KeyValuePair<int, int>(3, 80), //80
        new KeyValuePair<int, int>(4, 12), //12
        new KeyValuePair<int, int>(3, 29), //29
        new KeyValuePair<int, int>(4, 55), //55
        new KeyValuePair<int, int>(4, 108), //108
        new KeyValuePair<int, int>(4, 96), //96
        new KeyValuePair<int, int>(1, 6), //6
        new KeyValuePair<int, int>(4, 17), //17
        new KeyValuePair<int, int>(1, 9), //9
        new KeyValuePair<int, int>(4, 43), //43
        new KeyValuePair<int, int>(4, 17), //17
        new KeyValuePair<int, int>(2, 19), //19
        new KeyValuePair<int, int>(4, 78), //78
        new KeyValuePair<int, int>(4, 88), //88
        new KeyValuePair<int, int>(3, 56), //56
        new KeyValuePair<int, int>(2, 66), //66
        new KeyValuePair<int, int>(3, 99), //99
        new KeyValuePair<int, int>(4, 47), //47
        new KeyValuePair<int, int>(2, 6), //6
        new KeyValuePair<int, int>(3, 63), //63
        new KeyValuePair<int, int>(4, 76), //76
        new KeyValuePair<int, int>(4, 96), //96
        new KeyValuePair<int, int>(4, 9), //9
        new KeyValuePair<int, int>(2, 36), //36
        new KeyValuePair<int, int>(4, 177), //177
        new KeyValuePair<int, int>(4, 114), //114
        new KeyValuePair<int, int>(3, 2), //2
        new KeyValuePair<int, int>(4, 96), //96
        new KeyValuePair<int, int>(2, 24), //24
        new KeyValuePair<int, int>(4, 116), //116
        new KeyValuePair<int, int>(1, 3), //3
        new KeyValuePair<int, int>(4, 107), //107
        new KeyValuePair<int, int>(3, 52), //52
        new KeyValuePair<int, int>(4, 146), //146
        new KeyValuePair<int, int>(4, 97), //97
        new KeyValuePair<int, int>(4, 48), //48
        new KeyValuePair<int, int>(1, 7), //7
        new KeyValuePair<int, int>(3, 63), //63
        new KeyValuePair<int, int>(4, 59), //59
        new KeyValuePair<int, int>(3, 0), //0
        new KeyValuePair<int, int>(4, 42), //42
        new KeyValuePair<int, int>(4, 4), //4
        new KeyValuePair<int, int>(4, 120), //120
        new KeyValuePair<int, int>(4, 106), //106
        new KeyValuePair<int, int>(4, 42), //42
        new KeyValuePair<int, int>(3, 53), //53
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(4, 109), //109
        new KeyValuePair<int, int>(4, 159), //159
        new KeyValuePair<int, int>(3, 38), //38
        new KeyValuePair<int, int>(3, 57), //57
        new KeyValuePair<int, int>(4, 111), //111
        new KeyValuePair<int, int>(3, 12), //12
        new KeyValuePair<int, int>(4, 8), //8
        new KeyValuePair<int, int>(3, 65), //65
        new KeyValuePair<int, int>(4, 73), //73
        new KeyValuePair<int, int>(4, 128), //128
        new KeyValuePair<int, int>(4, 29), //29
        new KeyValuePair<int, int>(4, 119), //119
        new KeyValuePair<int, int>(1, 11), //11
        new KeyValuePair<int, int>(2, 7), //7
        new KeyValuePair<int, int>(4, 156), //156
        new KeyValuePair<int, int>(2, 16), //16
        new KeyValuePair<int, int>(3, 86), //86
        new KeyValuePair<int, int>(1, 20), //20
        new KeyValuePair<int, int>(4, 106), //106
        new KeyValuePair<int, int>(2, 71), //71
        new KeyValuePair<int, int>(4, 44), //44
        new KeyValuePair<int, int>(2, 0), //0
        new KeyValuePair<int, int>(3, 59), //59
        new KeyValuePair<int, int>(4, 1), //1
        new KeyValuePair<int, int>(4, 45), //45
        new KeyValuePair<int, int>(4, 63), //63
        new KeyValuePair<int, int>(3, 39), //39
        new KeyValuePair<int, int>(3, 75), //75
        new KeyValuePair<int, int>(3, 38), //38
        new KeyValuePair<int, int>(4, 44), //44
        new KeyValuePair<int, int>(4, 16), //16
        new KeyValuePair<int, int>(4, 51), //51
        new KeyValuePair<int, int>(4, 134), //134
        new KeyValuePair<int, int>(3, 51), //51
        new KeyValuePair<int, int>(4, 108), //108
        new KeyValuePair<int, int>(4, 78), //78
        new KeyValuePair<int, int>(3, 79), //79
        new KeyValuePair<int, int>(2, 68), //68
        new KeyValuePair<int, int>(4, 106), //106
        new KeyValuePair<int, int>(4, 48), //48
        new KeyValuePair<int, int>(3, 49), //49
        new KeyValuePair<int, int>(4, 93), //93
        new KeyValuePair<int, int>(3, 68), //68
        new KeyValuePair<int, int>(2, 34), //34
        new KeyValuePair<int, int>(3, 58), //58
        new KeyValuePair<int, int>(2, 29), //29
        new KeyValuePair<int, int>(4, 114), //114
        new KeyValuePair<int, int>(1, 21), //21
        new KeyValuePair<int, int>(4, 29), //29
        new KeyValuePair<int, int>(2, 50), //50
        new KeyValuePair<int, int>(1, 9), //9
        new KeyValuePair<int, int>(3, 65), //65
        new KeyValuePair<int, int>(4, 64), //64
        new KeyValuePair<int, int>(1, 7), //7
        new KeyValuePair<int, int>(4, 38), //38
        new KeyValuePair<int, int>(4, 89), //89
        new KeyValuePair<int, int>(4, 118), //118
        new KeyValuePair<int, int>(2, 5), //5
        new KeyValuePair<int, int>(4, 81), //81
        new KeyValuePair<int, int>(4, 145), //145
        new KeyValuePair<int, int>(4, 26), //26
        new KeyValuePair<int, int>(4, 60), //60
        new KeyValuePair<int, int>(4, 20), //20
        new KeyValuePair<int, int>(4, 10), //10
        new KeyValuePair<int, int>(2, 67), //67
        new KeyValuePair<int, int>(2, 7), //7
        new KeyValuePair<int, int>(3, 10), //10
        new KeyValuePair<int, int>(4, 32), //32
        new KeyValuePair<int, int>(4, 122), //122
        new KeyValuePair<int, int>(4, 126), //126
        new KeyValuePair<int, int>(1, 16), //16
        new KeyValuePair<int, int>(3, 23), //23
        new KeyValuePair<int, int>(2, 12), //12
        new KeyValuePair<int, int>(2, 36), //36
        new KeyValuePair<int, int>(4, 84), //84
        new KeyValuePair<int, int>(4, 0), //0
        new KeyValuePair<int, int>(4, 5), //5
        new KeyValuePair<int, int>(3, 46), //46
        new KeyValuePair<int, int>(1, 15), //15
        new KeyValuePair<int, int>(4, 67), //67
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(4, 47), //47
        new KeyValuePair<int, int>(4, 13), //13
        new KeyValuePair<int, int>(3, 36), //36
        new KeyValuePair<int, int>(3, 83), //83
        new KeyValuePair<int, int>(4, 42), //42
        new KeyValuePair<int, int>(2, 18), //18
        new KeyValuePair<int, int>(4, 124), //124
        new KeyValuePair<int, int>(3, 56), //56
        new KeyValuePair<int, int>(3, 7), //7
        new KeyValuePair<int, int>(2, 14), //14
        new KeyValuePair<int, int>(2, 4), //4
        new KeyValuePair<int, int>(4, 4), //4
        new KeyValuePair<int, int>(4, 40), //40
        new KeyValuePair<int, int>(4, 55), //55
        new KeyValuePair<int, int>(2, 52), //52
        new KeyValuePair<int, int>(4, 34), //34
        new KeyValuePair<int, int>(4, 94), //94
        new KeyValuePair<int, int>(4, 75), //75
        new KeyValuePair<int, int>(3, 59), //59
        new KeyValuePair<int, int>(2, 11), //11
        new KeyValuePair<int, int>(3, 41), //41
        new KeyValuePair<int, int>(4, 115), //115
        new KeyValuePair<int, int>(2, 51), //51
        new KeyValuePair<int, int>(3, 14), //14
        new KeyValuePair<int, int>(2, 4), //4
        new KeyValuePair<int, int>(3, 60), //60
        new KeyValuePair<int, int>(4, 121), //121
        new KeyValuePair<int, int>(3, 55), //55
        new KeyValuePair<int, int>(4, 36), //36
        new KeyValuePair<int, int>(2, 37), //37
        new KeyValuePair<int, int>(3, 17), //17
        new KeyValuePair<int, int>(3, 13), //13
        new KeyValuePair<int, int>(4, 77), //77
        new KeyValuePair<int, int>(4, 65), //65
        new KeyValuePair<int, int>(4, 123), //123
        new KeyValuePair<int, int>(4, 45), //45
        new KeyValuePair<int, int>(4, 70), //70
        new KeyValuePair<int, int>(3, 57), //57
        new KeyValuePair<int, int>(3, 51), //51
        new KeyValuePair<int, int>(4, 102), //102
        new KeyValuePair<int, int>(2, 13), //13
        new KeyValuePair<int, int>(4, 66), //66
        new KeyValuePair<int, int>(2, 47), //47
        new KeyValuePair<int, int>(2, 13), //13
        new KeyValuePair<int, int>(4, 69), //69
        new KeyValuePair<int, int>(2, 56), //56
        new KeyValuePair<int, int>(4, 29), //29
        new KeyValuePair<int, int>(4, 91), //91
        new KeyValuePair<int, int>(2, 54), //54
        new KeyValuePair<int, int>(3, 77), //77
        new KeyValuePair<int, int>(2, 44), //44
        new KeyValuePair<int, int>(4, 101), //101
        new KeyValuePair<int, int>(3, 19), //19
        new KeyValuePair<int, int>(4, 32), //32
        new KeyValuePair<int, int>(1, 17), //17
        new KeyValuePair<int, int>(3, 26), //26
        new KeyValuePair<int, int>(3, 50), //50
        new KeyValuePair<int, int>(4, 37), //37
        new KeyValuePair<int, int>(4, 20), //20
        new KeyValuePair<int, int>(1, 4), //4
        new KeyValuePair<int, int>(3, 71), //71
        new KeyValuePair<int, int>(2, 17), //17
        new KeyValuePair<int, int>(1, 13), //13
        new KeyValuePair<int, int>(4, 14), //14
        new KeyValuePair<int, int>(4, 121), //121
        new KeyValuePair<int, int>(2, 6), //6
        new KeyValuePair<int, int>(4, 51), //51
        new KeyValuePair<int, int>(4, 54), //54
        new KeyValuePair<int, int>(4, 24), //24
        new KeyValuePair<int, int>(4, 23), //23
        new KeyValuePair<int, int>(4, 70), //70
        new KeyValuePair<int, int>(4, 36), //36
        new KeyValuePair<int, int>(3, 41), //41
        new KeyValuePair<int, int>(1, 19), //19
        new KeyValuePair<int, int>(4, 85), //85
        new KeyValuePair<int, int>(4, 44), //44
        new KeyValuePair<int, int>(3, 16), //16
        new KeyValuePair<int, int>(2, 41), //41
        new KeyValuePair<int, int>(4, 12), //12
        new KeyValuePair<int, int>(4, 37), //37
        new KeyValuePair<int, int>(4, 80), //80
        new KeyValuePair<int, int>(4, 105), //105
        new KeyValuePair<int, int>(4, 29), //29
        new KeyValuePair<int, int>(4, 0), //0
        new KeyValuePair<int, int>(4, 68), //68
        new KeyValuePair<int, int>(3, 26), //26
        new KeyValuePair<int, int>(4, 103), //103
        new KeyValuePair<int, int>(2, 15), //15
        new KeyValuePair<int, int>(3, 16), //16
        new KeyValuePair<int, int>(4, 67), //67
        new KeyValuePair<int, int>(4, 109), //109
        new KeyValuePair<int, int>(4, 8), //8
        new KeyValuePair<int, int>(4, 17), //17
        new KeyValuePair<int, int>(3, 28), //28
        new KeyValuePair<int, int>(4, 55), //55
        new KeyValuePair<int, int>(2, 39), //39
        new KeyValuePair<int, int>(3, 20), //20
        new KeyValuePair<int, int>(2, 10), //10
        new KeyValuePair<int, int>(3, 71), //71
        new KeyValuePair<int, int>(3, 53), //53
        new KeyValuePair<int, int>(1, 20), //20
        new KeyValuePair<int, int>(4, 61), //61
        new KeyValuePair<int, int>(2, 4), //4
        new KeyValuePair<int, int>(3, 15), //15
        new KeyValuePair<int, int>(4, 15), //15
        new KeyValuePair<int, int>(2, 33), //33
        new KeyValuePair<int, int>(2, 9), //9
        new KeyValuePair<int, int>(3, 38), //38
        new KeyValuePair<int, int>(2, 24), //24
        new KeyValuePair<int, int>(2, 41), //41
        new KeyValuePair<int, int>(1, 14), //14
        new KeyValuePair<int, int>(4, 46), //46
        new KeyValuePair<int, int>(3, 61), //61
        new KeyValuePair<int, int>(4, 33), //33
        new KeyValuePair<int, int>(4, 17), //17
        new KeyValuePair<int, int>(4, 107), //107
        new KeyValuePair<int, int>(3, 22), //22
        new KeyValuePair<int, int>(4, 82), //82
        new KeyValuePair<int, int>(2, 17), //17
        new KeyValuePair<int, int>(4, 99), //99
        new KeyValuePair<int, int>(1, 10), //10
        new KeyValuePair<int, int>(3, 16), //16
        new KeyValuePair<int, int>(4, 65), //65
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(2, 2), //2
        new KeyValuePair<int, int>(1, 3), //3
        new KeyValuePair<int, int>(3, 45), //45
        new KeyValuePair<int, int>(3, 22), //22
        new KeyValuePair<int, int>(4, 74), //74
        new KeyValuePair<int, int>(4, 39), //39
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(1, 15), //15
        new KeyValuePair<int, int>(4, 21), //21
        new KeyValuePair<int, int>(2, 13), //13
        new KeyValuePair<int, int>(1, 17), //17
        new KeyValuePair<int, int>(4, 61), //61
        new KeyValuePair<int, int>(3, 20), //20
        new KeyValuePair<int, int>(4, 52), //52
        new KeyValuePair<int, int>(3, 24), //24
        new KeyValuePair<int, int>(2, 15), //15
        new KeyValuePair<int, int>(4, 23), //23
        new KeyValuePair<int, int>(1, 15), //15
        new KeyValuePair<int, int>(4, 9), //9
        new KeyValuePair<int, int>(4, 93), //93
        new KeyValuePair<int, int>(3, 34), //34
        new KeyValuePair<int, int>(3, 39), //39
        new KeyValuePair<int, int>(4, 43), //43
        new KeyValuePair<int, int>(3, 42), //42
        new KeyValuePair<int, int>(4, 67), //67
        new KeyValuePair<int, int>(3, 21), //21
        new KeyValuePair<int, int>(2, 22), //22
        new KeyValuePair<int, int>(4, 47), //47
        new KeyValuePair<int, int>(4, 99), //99
        new KeyValuePair<int, int>(2, 27), //27
        new KeyValuePair<int, int>(4, 8), //8
        new KeyValuePair<int, int>(2, 27), //27
        new KeyValuePair<int, int>(3, 41), //41
        new KeyValuePair<int, int>(3, 55), //55
        new KeyValuePair<int, int>(3, 18), //18
        new KeyValuePair<int, int>(3, 19), //19
        new KeyValuePair<int, int>(2, 2), //2
        new KeyValuePair<int, int>(4, 10), //10
        new KeyValuePair<int, int>(4, 79), //79
        new KeyValuePair<int, int>(3, 47), //47
        new KeyValuePair<int, int>(3, 27), //27
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(1, 11), //11
        new KeyValuePair<int, int>(3, 10), //10
        new KeyValuePair<int, int>(2, 33), //33
        new KeyValuePair<int, int>(2, 26), //26
        new KeyValuePair<int, int>(4, 30), //30
        new KeyValuePair<int, int>(3, 33), //33
        new KeyValuePair<int, int>(4, 61), //61
        new KeyValuePair<int, int>(4, 89), //89
        new KeyValuePair<int, int>(2, 17), //17
        new KeyValuePair<int, int>(2, 17), //17
        new KeyValuePair<int, int>(4, 65), //65
        new KeyValuePair<int, int>(2, 45), //45
        new KeyValuePair<int, int>(3, 12), //12
        new KeyValuePair<int, int>(4, 101), //101
        new KeyValuePair<int, int>(2, 20), //20
        new KeyValuePair<int, int>(2, 31), //31
        new KeyValuePair<int, int>(3, 53), //53
        new KeyValuePair<int, int>(4, 15), //15
        new KeyValuePair<int, int>(4, 64), //64
        new KeyValuePair<int, int>(4, 7), //7
        new KeyValuePair<int, int>(3, 9), //9
        new KeyValuePair<int, int>(2, 16), //16
        new KeyValuePair<int, int>(4, 23), //23
        new KeyValuePair<int, int>(4, 98), //98
        new KeyValuePair<int, int>(4, 9), //9
        new KeyValuePair<int, int>(4, 44), //44
        new KeyValuePair<int, int>(4, 74), //74
        new KeyValuePair<int, int>(2, 21), //21
        new KeyValuePair<int, int>(3, 52), //52
        new KeyValuePair<int, int>(4, 11), //11
        new KeyValuePair<int, int>(1, 18), //18
        new KeyValuePair<int, int>(1, 11), //11
        new KeyValuePair<int, int>(3, 27), //27
        new KeyValuePair<int, int>(2, 21), //21
        new KeyValuePair<int, int>(1, 10), //10
        new KeyValuePair<int, int>(3, 24), //24
        new KeyValuePair<int, int>(4, 88), //88
        new KeyValuePair<int, int>(1, 11), //11
        new KeyValuePair<int, int>(1, 21), //21
        new KeyValuePair<int, int>(4, 83), //83
        new KeyValuePair<int, int>(1, 17), //17
        new KeyValuePair<int, int>(4, 47), //47
        new KeyValuePair<int, int>(2, 38), //38
        new KeyValuePair<int, int>(1, 1), //1
        new KeyValuePair<int, int>(3, 25), //25
        new KeyValuePair<int, int>(3, 42), //42
        new KeyValuePair<int, int>(4, 17), //17
        new KeyValuePair<int, int>(4, 68), //68
        new KeyValuePair<int, int>(2, 36), //36
        new KeyValuePair<int, int>(3, 18), //18
        new KeyValuePair<int, int>(3, 54), //54
        new KeyValuePair<int, int>(1, 18), //18
        new KeyValuePair<int, int>(4, 67), //67
        new KeyValuePair<int, int>(3, 34), //34
        new KeyValuePair<int, int>(3, 37), //37
        new KeyValuePair<int, int>(2, 0), //0
        new KeyValuePair<int, int>(2, 6), //6
        new KeyValuePair<int, int>(2, 25), //25
        new KeyValuePair<int, int>(3, 45), //45
        new KeyValuePair<int, int>(4, 10), //10
        new KeyValuePair<int, int>(1, 2), //2
        new KeyValuePair<int, int>(4, 60), //60
        new KeyValuePair<int, int>(2, 6), //6
        new KeyValuePair<int, int>(3, 40), //40
        new KeyValuePair<int, int>(3, 5), //5
        new KeyValuePair<int, int>(3, 40), //40
        new KeyValuePair<int, int>(4, 44), //44
        new KeyValuePair<int, int>(4, 62), //62
        new KeyValuePair<int, int>(3, 26), //26
        new KeyValuePair<int, int>(4, 100), //100
        new KeyValuePair<int, int>(3, 43), //43
        new KeyValuePair<int, int>(4, 91), //91
        new KeyValuePair<int, int>(4, 95), //95
        new KeyValuePair<int, int>(1, 11), //11
        new KeyValuePair<int, int>(3, 24), //24
        new KeyValuePair<int, int>(3, 39), //39
        new KeyValuePair<int, int>(3, 7), //7
        new KeyValuePair<int, int>(1, 17), //17
        new KeyValuePair<int, int>(4, 52), //52
        new KeyValuePair<int, int>(4, 24), //24
        new KeyValuePair<int, int>(2, 14), //14
        new KeyValuePair<int, int>(4, 35), //35
        new KeyValuePair<int, int>(4, 80), //80
        new KeyValuePair<int, int>(2, 26), // 26
        new KeyValuePair<int, int>(3, 21), // 21
        new KeyValuePair<int, int>(2, 40), // 40
        new KeyValuePair<int, int>(4, 79), // 79
        new KeyValuePair<int, int>(3, 6), // 6
        new KeyValuePair<int, int>(4, 46), // 46
        new KeyValuePair<int, int>(4, 21), // 21
        new KeyValuePair<int, int>(3, 42), // 42
        new KeyValuePair<int, int>(4, 8), // 8
        new KeyValuePair<int, int>(2, 0), // 0
        new KeyValuePair<int, int>(1, 18), // 18
        new KeyValuePair<int, int>(4, 66), // 66
        new KeyValuePair<int, int>(4, 45), // 45
        new KeyValuePair<int, int>(3, 54), // 54
        new KeyValuePair<int, int>(4, 57), // 57
        new KeyValuePair<int, int>(4, 67), // 67
        new KeyValuePair<int, int>(4, 93), // 93
        new KeyValuePair<int, int>(4, 13), // 13
        new KeyValuePair<int, int>(2, 26), // 26
        new KeyValuePair<int, int>(4, 85), // 85
        new KeyValuePair<int, int>(2, 23), // 23
        new KeyValuePair<int, int>(1, 2), // 2
        new KeyValuePair<int, int>(4, 6), // 6
        new KeyValuePair<int, int>(2, 11), // 11
        new KeyValuePair<int, int>(3, 53), // 53
        new KeyValuePair<int, int>(1, 6), // 6
        new KeyValuePair<int, int>(3, 25), // 25
        new KeyValuePair<int, int>(3, 3), // 3
        new KeyValuePair<int, int>(1, 8), // 8
        new KeyValuePair<int, int>(4, 0), // 0
    };


    /// <summary>
    /// Publishes the singleton in Awake, which Unity runs before any Start in the scene, so other
    /// components can use instance from their own Start.
    /// </summary>
    void Awake()
    {
        instance = this;
    }


    /// <summary>
    /// Loads or creates the four slot positions once per scene load. Nothing here checks
    /// Serializer.instance for null, so it must be set up before this runs.
    /// </summary>
    void Start()
    {
        GetScrollIndexes();
    }


    /// <summary>
    /// Member names must match the strings in lineIcon exactly. The declared order supplies the
    /// integers used to index lines, so reordering members changes which sprite each direction
    /// shows.
    /// </summary>
    enum E_LineDirection
    {
        U, UR, R, DR, D, DL, L, UL
    }


    /// <summary>
    /// Shows the content of a raw scrollIndexLink position, bypassing the saved slot positions. The
    /// int cast truncates toward zero, so 12.9 shows entry 12 and -0.5 shows entry 0. The switch
    /// below builds contents case by case in the same way as GetScrollContents, so a change to one
    /// must be made in the other too.
    /// </summary>
    void SetScrollFloat(float index)
    {
        // Hide every holder first, so only the one chosen below ends up visible, or none for an
        // unknown type.
        popUp1Holder.SetActive(false);
        popUp2Holder.SetActive(false);
        popUp3Holder.SetActive(false);

        // No range check: a position below 0 or past the end of scrollIndexLink throws
        // ArgumentOutOfRangeException before anything is shown.
        KeyValuePair<int, int> pack = scrollIndexLink[(int)index];

        // The default (0, null) pair never survives, because every branch of the switch, default
        // included, assigns cont.
        KeyValuePair<int, List<Sprite>> cont = new KeyValuePair<int, List<Sprite>>();
        switch (pack.Key)
        {
            // Nine sprites in boxIcons row order; pack.Value must be a row index from 0 to 41.
            case 1:
                cont = new KeyValuePair<int, List<Sprite>>(1, new List<Sprite> { allIcons[boxIcons[pack.Value][0]], allIcons[boxIcons[pack.Value][1]], allIcons[boxIcons[pack.Value][2]], allIcons[boxIcons[pack.Value][3]], allIcons[boxIcons[pack.Value][4]], allIcons[boxIcons[pack.Value][5]], allIcons[boxIcons[pack.Value][6]], allIcons[boxIcons[pack.Value][7]], allIcons[boxIcons[pack.Value][8]] });
                break;
            // For example, (2, 3) takes blackCubes[3] = 5, which maps to 0*43 + 5 - 1 = 4, so
            // allIcons[4] is paired with blackCube.
            case 2:
                var blackVal = blackCubes[pack.Value];
                // blackVal - blackVal / 100 * 100 is the remainder after removing whole hundreds,
                // the same as blackVal % 100 for these non-negative values.
                cont = new KeyValuePair<int, List<Sprite>>(2, new List<Sprite> { allIcons[blackVal / 100 * 43 + (blackVal - blackVal / 100 * 100) - 1], blackCube });
                break;
            // For example, (3, 0) takes whiteCubes[0] = 4, which maps to allIcons[3], paired with
            // whiteCube.
            case 3:
                var whiteVal = whiteCubes[pack.Value];
                cont = new KeyValuePair<int, List<Sprite>>(3, new List<Sprite> { allIcons[whiteVal / 100 * 43 + (whiteVal - whiteVal / 100 * 100) - 1], whiteCube });
                break;
            // For example, value 0 reads lineIcon[0] = (1, "UL"), Enum.Parse gives UL = 7, and the
            // list becomes allIcons[0] and lines[7]. An empty string skips the parse and stores
            // null as the second sprite.
            case 4:
                if (lineIcon[pack.Value].Value != "")
                {
                    cont = new KeyValuePair<int, List<Sprite>>(4, new List<Sprite> { allIcons[pack.Value], lines[(int)(Enum.Parse(typeof(E_LineDirection), lineIcon[pack.Value].Value))] });
                }
                else
                {
                    cont = new KeyValuePair<int, List<Sprite>>(4, new List<Sprite> { allIcons[pack.Value], null });
                }
                break;
            // Any type outside 1-4 yields (-1, null), which the check just below turns into all
            // holders staying hidden.
            default:
                cont = new KeyValuePair<int, List<Sprite>>(-1, null);
                break;
        }

        if (cont.Key == -1)
        {
            return;
        }
        if (cont.Key == 1)
        {
            popUp1Holder.SetActive(true);
            // Exactly nine images are filled from a nine-sprite list; fewer than nine entries in
            // type1Images throws partway through.
            for (int i = 0; i < 9; i++)
            {
                type1Images[i].sprite = cont.Value[i];
            }
        }
        // Types 2 and 3 share one holder, and only the second sprite (blackCube or whiteCube)
        // tells them apart on screen.
        if (cont.Key == 2 || cont.Key == 3)
        {
            popUp2Holder.SetActive(true);
            for (int i = 0; i < 2; i++)
            {
                type2Images[i].sprite = cont.Value[i];
            }
        }
        // Image 0 gets allIcons at the table value, and image 1 gets the line sprite or null.
        if (cont.Key == 4)
        {
            popUp3Holder.SetActive(true);
            // Restore full opacity before assigning, because an earlier call may have left this
            // image transparent.
            type3Images[1].color = Color.white;
            for (int i = 0; i < 2; i++)
            {
                type3Images[i].sprite = cont.Value[i];
            }
            // An Image with no sprite still draws a solid rectangle in its colour. Setting colour
            // (0,0,0,0) hides it instead. Only image 1 is adjusted; image 0 keeps whatever colour
            // it already has.
            if (type3Images[1].sprite == null)
            {
                type3Images[1].color = new Color(0, 0, 0, 0);
            }
        }
    }


    /// <summary>
    /// Public entry point, where index is a slot number 1-4, not a table position. It fetches that
    /// slot's contents through GetScrollContents and fills the matching holder. Any other index, or
    /// a slot whose saved position is still -1, leaves every holder hidden. Unlike SetScrollFloat,
    /// this sets the type 4 opacity for both images.
    /// </summary>
    public void SetScroll(int index)
    {
        popUp1Holder.SetActive(false);
        popUp2Holder.SetActive(false);
        popUp3Holder.SetActive(false);

        // Key is the content type and Value holds the sprites in display order; Key -1 means there
        // is nothing to show.
        KeyValuePair<int, List<Sprite>> cont = GetScrollContents(index);

        // Reached for an unknown content type, for a slot number outside 1-4, and for a slot whose
        // position was never loaded.
        if (cont.Key == -1)
        {
            return;
        }
        if (cont.Key == 1)
        {
            popUp1Holder.SetActive(true);
            // A type 1 list always holds nine sprites, in the order of the chosen boxIcons row.
            for (int i = 0; i < 9; i++)
            {
                type1Images[i].sprite = cont.Value[i];
            }
        }
        // A type 2 or 3 list always holds two sprites: the computed allIcons sprite first, then
        // the cube sprite.
        if (cont.Key == 2 || cont.Key == 3)
        {
            popUp2Holder.SetActive(true);
            for (int i = 0; i < 2; i++)
            {
                type2Images[i].sprite = cont.Value[i];
            }
        }
        if (cont.Key == 4)
        {
            popUp3Holder.SetActive(true);
            for (int i = 0; i < 2; i++)
            {
                // A real sprite gets opaque white and a missing one gets white with zero alpha.
                // Both images are set each time, so transparency from an earlier call never
                // carries over.
                if (cont.Value[i] != null)
                {
                    type3Images[i].sprite = cont.Value[i];
                    type3Images[i].color = new Color(1, 1, 1, 1);
                }
                else
                {
                    // Assigning the null still clears any sprite left from a previous call, while
                    // the zero alpha keeps the empty image from drawing.
                    type3Images[i].sprite = cont.Value[i];
                    type3Images[i].color = new Color(1, 1, 1, 0);
                }
            }
        }
    }


    /// <summary>
    /// For each of the four slots, reads the saved position under scroll1Index to scroll4Index.
    /// When the setting is null, it generates one with GenerateIndex and stores it with
    /// ChangeSetting, so later calls reuse it instead of recomputing. Slots are handled separately,
    /// so a missing key regenerates only that slot. A saved value whose text is not an integer
    /// makes int.Parse throw FormatException, and the slots after it are then left unloaded.
    /// </summary>
    void GetScrollIndexes()
    {
        if (Serializer.instance.GetSetting("scroll1Index") != null)
        {
            // The returned object is turned into text before parsing, so a stored number and a
            // stored numeric string both work; GetSetting is called twice for the same key.
            scrollIndex1 = int.Parse(Serializer.instance.GetSetting("scroll1Index").ToString());
        }
        else
        {
            // Example: on an iPhone in UTC-5, GenerateIndex(1) returns 0 + 36 + 1 = 37, and that
            // number is saved.
            scrollIndex1 = GenerateIndex(1);
            Serializer.instance.ChangeSetting("scroll1Index", scrollIndex1);
        }
        if (Serializer.instance.GetSetting("scroll2Index") != null)
        {
            scrollIndex2 = int.Parse(Serializer.instance.GetSetting("scroll2Index").ToString());
        }
        else
        {
            // Slot 2 draws from the band 120..239.
            scrollIndex2 = GenerateIndex(2);
            Serializer.instance.ChangeSetting("scroll2Index", scrollIndex2);
        }
        if (Serializer.instance.GetSetting("scroll3Index") != null)
        {
            scrollIndex3 = int.Parse(Serializer.instance.GetSetting("scroll3Index").ToString());
        }
        else
        {
            // Slot 3 draws from the band 240..359.
            scrollIndex3 = GenerateIndex(3);
            Serializer.instance.ChangeSetting("scroll3Index", scrollIndex3);
        }
        if (Serializer.instance.GetSetting("scroll4Index") != null)
        {
            scrollIndex4 = int.Parse(Serializer.instance.GetSetting("scroll4Index").ToString());
        }
        else
        {
            // Slot 4 draws from 360..479 before GenerateIndex clamps the result to 471.
            scrollIndex4 = GenerateIndex(4);
            Serializer.instance.ChangeSetting("scroll4Index", scrollIndex4);
        }
    }


    /// <summary>
    /// Turns a slot number into a (type, sprites) pair. Slots 1-4 pick the matching saved position,
    /// which is looked up in scrollIndexLink, and the entry's type decides which tables build the
    /// sprite list. Any other number, or a slot still at -1, returns (-1, null).
    /// </summary>
    KeyValuePair<int, List<Sprite>> GetScrollContents(int scrollIndex)
    {
        // Passing -1 reloads all four slot positions from the settings. Because -1 matches none of
        // the slot branches below, this call itself still returns (-1, null).
        if (scrollIndex == -1)
        {
            GetScrollIndexes();
        }

        int prioIndex = -1;
        if (scrollIndex == 1)
        {
            prioIndex = scrollIndex1;
        }
        else if (scrollIndex == 2)
        {
            prioIndex = scrollIndex2;
        }
        else if (scrollIndex == 3)
        {
            prioIndex = scrollIndex3;
        }
        else if (scrollIndex == 4)
        {
            prioIndex = scrollIndex4;
        }

        // Only -1 is treated as missing. A saved position outside scrollIndexLink, such as 500,
        // throws on the lookup below instead of returning (-1, null).
        if (prioIndex != -1)
        {
            KeyValuePair<int, int> pack = scrollIndexLink[prioIndex];
            // Writes the chosen entry's type and table value to the Unity console on every call.
            Debug.Log(pack.Key);
            Debug.Log(pack.Value);

            KeyValuePair<int, List<Sprite>> cont = new KeyValuePair<int, List<Sprite>>();
            switch (pack.Key)
            {
                // These cases build the same lists as the switch in SetScrollFloat and must be
                // kept identical to it.
                case 1:
                    // For example, scrollIndexLink[2] is (1, 23), which selects boxIcons[23]:
                    // positions 90-92, 133-135 and 176-178.
                    cont = new KeyValuePair<int, List<Sprite>>(1, new List<Sprite> { allIcons[boxIcons[pack.Value][0]], allIcons[boxIcons[pack.Value][1]], allIcons[boxIcons[pack.Value][2]], allIcons[boxIcons[pack.Value][3]], allIcons[boxIcons[pack.Value][4]], allIcons[boxIcons[pack.Value][5]], allIcons[boxIcons[pack.Value][6]], allIcons[boxIcons[pack.Value][7]], allIcons[boxIcons[pack.Value][8]] });
                    break;
                case 2:
                    var blackVal = blackCubes[pack.Value];
                    // For example, scrollIndexLink[0] is (2, 39). blackCubes[39] is 202, giving
                    // 2*43 + 2 - 1 = 87, so the list is allIcons[87] and blackCube.
                    cont = new KeyValuePair<int, List<Sprite>>(2, new List<Sprite> { allIcons[blackVal / 100 * 43 + (blackVal - blackVal / 100 * 100) - 1], blackCube });
                    break;
                case 3:
                    var whiteVal = whiteCubes[pack.Value];
                    // For example, scrollIndexLink[1] is (3, 61). whiteCubes[61] is 225, giving
                    // 2*43 + 25 - 1 = 110, so the list is allIcons[110] and whiteCube.
                    cont = new KeyValuePair<int, List<Sprite>>(3, new List<Sprite> { allIcons[whiteVal / 100 * 43 + (whiteVal - whiteVal / 100 * 100) - 1], whiteCube });
                    break;
                case 4:
                    // For example, scrollIndexLink[7] is (4, 105). lineIcon[105] is the entry
                    // keyed 220, whose string is empty, so the list becomes allIcons[105] and
                    // null.
                    if (lineIcon[pack.Value].Value != "")
                    {
                        cont = new KeyValuePair<int, List<Sprite>>(4, new List<Sprite> { allIcons[pack.Value], lines[(int)(Enum.Parse(typeof(E_LineDirection), lineIcon[pack.Value].Value))] });
                    }
                    else
                    {
                        cont = new KeyValuePair<int, List<Sprite>>(4, new List<Sprite> { allIcons[pack.Value], null });
                    }
                    break;
                default:
                    cont = new KeyValuePair<int, List<Sprite>>(-1, null);
                    break;
            }

            return cont;
        }
        else
        {
            // Slot numbers other than 1-4, including the -1 reload case, end here.
            return new KeyValuePair<int, List<Sprite>>(-1, null);
        }
    }


    /// <summary>
    /// Builds a slot's scrollIndexLink position from the slot number, platform, screen size and UTC
    /// offset, with no randomness. (slot - 1) * 120 picks a 120-wide band, a platform bucket adds a
    /// multiple of 12 from 0 to 108, and the offset bucket adds 0 to 11. Example: slot 3 on a
    /// Windows player exactly 1920 pixels wide in UTC+1 gives 240 + 84 + 5 = 329.
    /// </summary>
    int GenerateIndex(int index)
    {
        int generatedIndex = (index - 1) * 120;

        // Only the iPad and iPhone branches read this, and they are reached only on non-Android
        // platforms.
        var deviceModel = SystemInfo.deviceModel;

        // Android is tested first, so an Android device never reaches the model-name checks
        // whatever it reports.
        if (Application.platform == RuntimePlatform.Android)
        {
            // A diagonal of 6.5 inches or more adds 0 and a smaller one adds 12; a device
            // reporting no dpi counts as the smaller kind.
            if (IsDeviceTablet())
            {
                generatedIndex += 0;
            }
            else
            {
                generatedIndex += 12;
            }
        }
        else if (deviceModel.StartsWith("iPad"))
        {
            // StartsWith here is case-sensitive, so only model strings that begin exactly with
            // "iPad" match.
            generatedIndex += 24;
        }
        else if (deviceModel.StartsWith("iPhone"))
        {
            generatedIndex += 36;
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Screen.width is the current width in pixels, so a Mac player at 1920 or less adds 48
            // and a wider one adds 60.
            if (Screen.width <= 1920)
            {
                generatedIndex += 48;
            }
            else
            {
                generatedIndex += 60;
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Windows uses three width buckets: narrower than 1920 adds 72, exactly 1920 adds 84,
            // and wider adds 96. Resizing the window matters only while the slot has no saved
            // position yet.
            if (Screen.width < 1920)
            {
                generatedIndex += 72;
            }
            else if (Screen.width == 1920)
            {
                generatedIndex += 84;
            }
            else
            {
                generatedIndex += 96;
            }
        }
        else
        {
            // Every other platform lands here, including Unity Editor platforms, which are neither
            // OSXPlayer nor WindowsPlayer, unless the model name began with iPad or iPhone.
            generatedIndex += 108;
        }

        // The offset is taken for the current moment, so daylight saving counts: a zone at UTC-6
        // that shifts to UTC-5 moves from bucket 0 to bucket 1, depending on when the slot is
        // first generated.
        TimeSpan localOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

        // Only the whole-hours part is compared, so UTC-3:30 has Hours -3 and gets bucket 2, while
        // UTC+5:30 has Hours 5 and falls through to bucket 11.
        if (localOffset.Hours == -6)
        {
            generatedIndex += 0;
        }
        else if (localOffset.Hours == -5)
        {
            generatedIndex += 1;
        }
        else if (localOffset.Hours == -3)
        {
            // Buckets follow the order written, not the numeric offset: -3 gets 2 while -4 gets 3.
            generatedIndex += 2;
        }
        else if (localOffset.Hours == -4)
        {
            generatedIndex += 3;
        }
        else if (localOffset.Hours == 0)
        {
            generatedIndex += 4;
        }
        else if (localOffset.Hours == 1)
        {
            generatedIndex += 5;
        }
        else if (localOffset.Hours == 2)
        {
            generatedIndex += 6;
        }
        else if (localOffset.Hours == 3)
        {
            generatedIndex += 7;
        }
        else if (localOffset.Hours == 7)
        {
            generatedIndex += 8;
        }
        else if (localOffset.Hours == 8)
        {
            generatedIndex += 9;
        }
        else if (localOffset.Hours == 9)
        {
            generatedIndex += 10;
        }
        else
        {
            // Every offset not listed above, such as +4, +10 or -8, shares this last bucket.
            generatedIndex += 11;
        }

        // The calls in this class pass slots 1-4, so every part is non-negative and the lower
        // bound never applies. The upper bound only affects slot 4 with the 108 platform bucket:
        // 360 + 108 + 3 = 471, so offset buckets 3 through 11 (471 to 479) all collapse to 471 and
        // those devices share one entry.
        return Mathf.Clamp(generatedIndex, 0, 471);
    }


    /// <summary>
    /// Estimates the physical diagonal in inches from the pixel size and dpi, and reports 6.5
    /// inches or more as a tablet. Example: 1080 x 1920 at 400 dpi is 2.7 x 4.8 inches, a diagonal
    /// of about 5.5, so false. 1600 x 2560 at 320 dpi is 5 x 8 inches, about 9.4, so true.
    /// </summary>
    public bool IsDeviceTablet()
    {
        // With a dpi of zero or less the divisions below give no usable size, so the device is
        // reported as not a tablet, which GenerateIndex turns into the +12 bucket on Android.
        if (Screen.dpi <= 0f)
            return false;

        // An int width divided by the float dpi gives a float, so the size keeps its fraction
        // instead of being cut to whole inches.
        var screenWidthInch = Screen.width / Screen.dpi;
        var screenHeightInch = Screen.height / Screen.dpi;
        // Pythagoras on the two sides: for 2.7 by 4.8 inches this is sqrt(7.29 + 23.04), about
        // 5.51.
        var screenDiagonal = Mathf.Sqrt(Mathf.Pow(screenWidthInch, 2) + Mathf.Pow(screenHeightInch, 2));

        if (screenDiagonal >= 6.5)
            return true;

        return false;
    }
}
