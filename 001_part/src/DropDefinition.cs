/*
 * A ScriptableObject asset describing what an object drops. CreateDrop rolls how many attempts to
 * make, and on each attempt draws a percentage. It picks randomly among the entries whose
 * DropChance meets the roll, then spawns that entry several times.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "DropDefinition", menuName = "Drops/Definition")]
public class DropDefinition : CustomScriptableObject
{
    [SerializeField]
    protected List<DropEntry> _objs = new List<DropEntry>();
    [SerializeField]
    protected RangeValue _dropCount = new RangeValue(0, 1);
    [SerializeField]
    protected int _maxDropOnCreateDrop = 1;

    public int RandomDropCount { get { return _dropCount.GetRandomIntInclusives(); } }

    /// <summary>
    /// Filters out entries with no Source and entries already in currentDrops. Only entries whose
    /// DropChance is at least the rolled percent remain.
    /// </summary>
    public List<DropEntry> GetDropsByChance(int percent, List<DropEntry> currentDrops)
    {
        return _objs.Where(x => x.Source != null &&
                                x.DropChance >= percent &&
                                !currentDrops.Contains(x)).ToList();
    }

    public void CreateDrop(GameObject caller)
    {
        // This is the number of attempts, not a guaranteed number of drops. An attempt whose roll
        // leaves no eligible entry produces nothing.
        int totalDrops = RandomDropCount;
        var uniqueDrops = new List<DropEntry>();
        int totalDropCreated = 0;

        for (int i = 0; i < totalDrops; i++)
        {
            // Unity's integer Random.Range excludes 100, so rolls fall in 0–99. A DropChance of 30
            // therefore qualifies on 31 of the 100 rolls, and 100 always qualifies.
            int percDrop = Random.Range(0, 100);
            var dropList = GetDropsByChance(percDrop, uniqueDrops);
            if (dropList.Any())
            {
                var drop = dropList.RandomItem();
                if (drop.UniqueDrop)
                {
                    // Only unique entries are excluded from later attempts. Non-unique entries can
                    // be picked again.
                    uniqueDrops.Add(drop);
                }
                int totalSpawn = drop.MaxCount.GetRandomIntInclusives();
                for (int j = 0; j < totalSpawn; j++)
                {
                    drop.Spawn(caller);
                }

                totalDropCreated++;

                // This caps how many distinct picks one call makes, regardless of how many copies
                // each pick spawned.
                if (totalDropCreated >= _maxDropOnCreateDrop)
                {
                    break;
                }
            }
        }
    }
}
