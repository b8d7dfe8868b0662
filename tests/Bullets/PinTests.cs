/*
 * Checks PinBehaviour. With a lerp time of 0, the pinned object lands on the target plus its
 * anchor offset with the offset's z dropped, giving (2, 1, 0). With a lerp time of 0.2 it glides
 * from x -4 and settles at x 1. After UnPin it stays where it is when the target moves.
 */
using UnityEngine;
using Xunit;

public class PinTests : Host
{
    [Fact]
    public void PinnedObjectSnapsToItsAnchorOrGlidesUpToItsDistanceUntilUnpinned()
    {
        var target = new GameObject("Hero").transform;
        var snap = Set(Make<PinBehaviour>(), "_pinPositionLerpTime", 0f);
        snap.PinTo(target);
        snap.SetAnchorOffset(new Vector3(0f, 1f, 5f));
        var glide = Set(Make<PinBehaviour>(), "_pinPositionLerpTime", 0.2f);
        glide.transform.position = new Vector3(-4f, 0f, 0f);
        glide.PinTo(target);
        glide.SetAnchorOffset(new Vector3(1f, 0f, 0f));

        target.position = new Vector3(2f, 0f, 0f);
        EngineLoop.Run(2f);
        Assert.Equal(new Vector3(2f, 1f, 0f), snap.transform.position);
        Assert.Equal(1f, glide.transform.position.x, 2);

        snap.UnPin();
        target.position = Vector3.zero;
        EngineLoop.Step();
        Assert.Equal(new Vector3(2f, 1f, 0f), snap.transform.position);
    }
}
