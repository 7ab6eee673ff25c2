/*
 * Revive scope: none, a target, supporters, or supporters with players; None is 0.
 */
namespace Rs2
{
    public enum ReviveType
    {
        None,
        Target,
        Supporters,
        SupportersAndPlayers,
    }
}
