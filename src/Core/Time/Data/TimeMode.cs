namespace ElleLia.Core.Time.Data
{
    /// <summary>How game time runs; None stops what follows it, such as the player's look.</summary>
    public enum TimeMode
    {
        None,
        Normal
    }
}
