/// <summary>
/// What an ad click in GameController grants.
/// </summary>
public enum RewardType
{
    AutoFire,
    RestoreHealth,
    Revive
}
