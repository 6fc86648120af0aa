/// <summary>
/// Per-cell grid states; MoveTo only accepts WalkableGround as a jump target.
/// </summary>
public enum FieldType
{
    OutOfBounds = -1,
    EmptySpot = 0,
    WalkableGround = 1,
    NotWalkableGround = 2,
    EmptySpotWithoutRandomSpawns = 3
}
