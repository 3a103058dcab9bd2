/*
 * Maps an artist type and a consulted flag to a UV quad in a 512-pixel icon atlas. The atlas holds
 * six large cells in two rows of three, then a row of four small cells below them.
 */
using UnityEngine;

public class NodeIconUVs
{
    public const float TextureSize = 512;
    public const float LargeSize = 158.0f / TextureSize;
    public const float SmallSize = 128.0f / TextureSize;
    
    private static readonly Vector2[][] IconUVs =
    {
        GetUVs(0 * LargeSize, 0 * LargeSize, LargeSize, LargeSize),
        GetUVs(1 * LargeSize, 0 * LargeSize, LargeSize, LargeSize),
        GetUVs(2 * LargeSize, 0 * LargeSize, LargeSize, LargeSize),

        GetUVs(0 * LargeSize, 1 * LargeSize, LargeSize, LargeSize),
        GetUVs(1 * LargeSize, 1 * LargeSize, LargeSize, LargeSize),
        GetUVs(2 * LargeSize, 1 * LargeSize, LargeSize, LargeSize),
        
        GetUVs(0 * SmallSize, 2 * LargeSize + 0 * SmallSize, SmallSize, SmallSize),
        GetUVs(1 * SmallSize, 2 * LargeSize + 0 * SmallSize, SmallSize, SmallSize),
        GetUVs(2 * SmallSize, 2 * LargeSize + 0 * SmallSize, SmallSize, SmallSize),
        GetUVs(3 * SmallSize, 2 * LargeSize + 0 * SmallSize, SmallSize, SmallSize),
    };

    /// <summary>
    /// The inputs are measured from the top, so y is flipped with 1 − y. Corners come in the order
    /// bottom-left, top-right, bottom-right, top-left.
    /// </summary>
    private static Vector2[] GetUVs(float x, float y, float width, float height) =>
        new[]
        {
            new Vector2(x,         1 - (y + height)),
            new Vector2(x + width, 1 - (y)),
            new Vector2(x + width, 1 - (y + height)),
            new Vector2(x,         1 - (y))
        };

    /// <summary>
    /// Row 0 is unconsulted and row 1 consulted; the column is type.Id, which must be 0 to 4. For
    /// example, Id 2 consulted picks cell 5, the third large cell of the second row.
    /// </summary>
    private static readonly int[,] Indices =
    {
        {8, 6, 1, 0, 2},
        {9, 7, 4, 3, 5},
    };

    public static Vector2[] GetUVs(ArtistType type, bool isConsulted)
    {
        var index = Indices[isConsulted ? 1 : 0, type.Id];
        return IconUVs[index];
    }
}
