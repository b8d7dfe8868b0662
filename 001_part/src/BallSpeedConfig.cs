/*
 * Maps a ball's strike count to a target speed. GetRightSpeed picks the relation with the highest
 * StrikeCount not above the given count, and falls back to 1 when none qualifies. ModifierSpeed
 * scales every relation in place. Clone builds new relation objects, so scaling a clone leaves the
 * source unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
[Serializable]
public class BallSpeedConfig
{
    public List<BallSpeedRelation> Relations = new List<BallSpeedRelation>();
	public float GetRightSpeed(int strikeCounts)
    {
        // Example: with relations at StrikeCount 1 and 3, a count of 2 selects the first one, and
        // a count of 0 selects none. Among relations with equal counts, the one listed last wins.
        var relation = Relations.Where(x => x.StrikeCount <= strikeCounts).OrderBy(y => y.StrikeCount).LastOrDefault();

        if(relation != null)
        {
            return relation.TargetSpeed;
        }

        return 1f;
    }
    public void ModifierSpeed(float value)
    {
        foreach (var item in Relations)
        {
            item.TargetSpeed*= value;
        }
    }
    public BallSpeedConfig Clone()
    { 
            BallSpeedConfig clon = new BallSpeedConfig();
            clon.Relations = new List<BallSpeedRelation>();
             
            foreach (BallSpeedRelation item in Relations)
            {
            clon.Relations.Add(new BallSpeedRelation() { StrikeCount = item.StrikeCount, TargetSpeed = item.TargetSpeed });
            }
            return clon;
    }
}

[Serializable]
public class BallSpeedRelation
{
    public int StrikeCount = 1;
    public float TargetSpeed = 1f;
}
