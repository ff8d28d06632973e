/// <summary>
/// Who drives a tank: the local player, another client over the network, or the AI.
/// </summary>
public enum OnlineType
{
    Player,
    Opponent,
    Bot
}
