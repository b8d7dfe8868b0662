/*
 * Covers a background lane that spawns objects and a pointer that shows localized text. The lane
 * is built inside an inactive parent so its fields are all set before it is enabled. The test then
 * checks the spawn point, a speed change made through LanesManager, and the trigger applied to
 * newly spawned objects. The pointer test checks which parts are shown, the localized text and its
 * removal when hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BulletsLayout;

public class LaneTests : Host
{
    [Fact]
    public void LaneSpawnsCappedObjectsAtTheCameraEdgeMovingAtTheSpeedItsManagerSets()
    {
        GameLayout.MainCamera();
        var cloud = EngineLoop.NewPrefab("Cloud", typeof(SpriteRenderer), typeof(Animator), typeof(BackgroundObject));
        var lanes = new GameObject("Lanes");
        lanes.SetActive(false);
        var lane = Part<BackgroundLane>(lanes.transform, "Clouds");
        lane.transform.position = new Vector3(0f, 2f, 0f);
        lane.LaneSpeed = new Vector2(-4f, 0f);
        Set(lane, "_spawnFirstOnEnable", true);
        Set(lane, "_possibleObjects", new List<BackgroundObject> { cloud.GetComponent<BackgroundObject>() });
        // New objects are put out every 0.5 s.
        Set(lane, "TimeToPutObject", new RangeValue(0.5f, 0.5f));
        var manager = lanes.AddComponent<LanesManager>();
        lanes.SetActive(true);

        var first = Object.FindObjectOfType<BackgroundObject>();
        // The first cloud appears on enable at x 8.89, the camera's right edge, and at the lane's
        // y of 2.
        Assert.Equal(8.89f, first.transform.position.x, 2);
        Assert.Equal(2f, first.transform.position.y);
        // The manager finds the lane as "CLOUDS" although the lane is named "Clouds".
        manager.SetLaneName("CLOUDS");
        manager.SetLaneXSpeed(-8f);
        lane.SetEnterObjectsTrigger("Night");
        EngineLoop.Run(1.2f);

        var clouds = Object.FindObjectsOfType<BackgroundObject>().OrderBy(c => c.transform.position.x).ToList();
        Assert.Equal(2, clouds.Count);
        // The first cloud keeps -4 for the whole 1.2 s, ending near 8.89 - 4.8 = 4.09. The cloud
        // spawned at 0.5 s moves at -8 for 0.7 s, ending near 3.29.
        Assert.Equal(8.89f - 4f * 1.2f, first.transform.position.x, 1);
        Assert.Equal(8.89f - 8f * 0.7f, clouds[0].transform.position.x, 1);
        // Only the cloud spawned after the trigger was set gets "Night".
        Assert.True(clouds[0].GetComponent<Animator>().GetBool("Night"));
        Assert.False(first.GetComponent<Animator>().GetBool("Night"));
    }

    [Fact]
    public void PointerShowsItsPartsAndTextAndGoesWhenHidden()
    {
        var pointer = new GameObject("Pointer");
        pointer.SetActive(false);
        var pointing = pointer.AddComponent<PointingObject>();
        var label = Part<I2.Loc.Localize>(pointer.transform, "Label");
        label.gameObject.AddComponent<Text>();
        var shadow = Part<I2.Loc.Localize>(pointer.transform, "Shadow");
        shadow.gameObject.AddComponent<Text>();
        Set(pointing, "_localize", label);
        Set(pointing, "_shadowLocalize", shadow);
        Set(pointing, "_btnIndication", new GameObject("Button"));
        pointer.SetActive(true);

        // With these arguments the label is shown and the button indication is hidden.
        pointing.Setup(true, false);
        // One key fills both the label and its shadow with the same localized line.
        pointing.SetLocalizeKey("MAP/BUDDY02_HELLO");
        Assert.True(label.gameObject.activeSelf);
        Assert.False(((GameObject)Get(pointing, "_btnIndication")).activeSelf);
        Assert.Equal("Hi! I am Bolt.", label.GetComponent<Text>().text);
        Assert.Equal("Hi! I am Bolt.", shadow.GetComponent<Text>().text);

        // Hiding the pointer destroys it within one frame.
        pointer.SetActive(false);
        EngineLoop.Step();
        Assert.True(pointing == null);
    }
}
