/// <summary>
/// Save counters for played time, buddies obtained and total deaths.
/// </summary>
public class SaveAnalytics
{
   public float CurrentPlayedTime;
   public int CurrentBuddiesGet;
   public float TotalDeath;
}
