namespace Rs2
{
    /// <summary>
    /// An avatar's select-screen record: avatars with a higher priority are listed first.
    /// </summary>
    public class AvatarDatabase
    {
        public int priority;
    }
}
