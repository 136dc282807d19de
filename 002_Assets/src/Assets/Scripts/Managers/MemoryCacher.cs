/// <summary>
/// A cache of database data kept in memory while a career runs: Prepare makes it the one in use, FreeMemory drops it.
/// </summary>
public abstract class MemoryCacher
{
    public abstract void Prepare();

    public abstract void FreeMemory();
}
