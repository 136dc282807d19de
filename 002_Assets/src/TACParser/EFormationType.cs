/// <summary>
/// The formation shapes, in the order FormationData.GetTypeFromName names them. Stored in the database as numbers.
/// </summary>
public enum EFormationType
{
    T352,
    T343,
    T3412,
    T442,
    T442D,
    T433,
    T451,
    T424,
    T4231,
    T532,
    T523,
    T541,
    T1531,
    T2314,
    /// <summary>
    /// The count of shapes. New shapes go just before it, since reordering changes the stored
    /// numbers.
    /// </summary>
    NUM_TYPES,
    NumTypes = NUM_TYPES
}
