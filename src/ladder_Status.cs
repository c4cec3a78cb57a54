/// <summary>
/// Holds no fields or behavior; it only declares an empty public constructor.
/// </summary>
internal class ladder_Status
{
    public ladder_Status()
    {
    }
}
