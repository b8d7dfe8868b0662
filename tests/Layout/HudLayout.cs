/*
 * Builds the HUD parts besides the bars and panels: the power-up item prefab HUDPlayer uses per
 * hero, the enemy HP bar and the timeline info text, each as a RectTransform object whose private
 * fields are set by name. LevelLayout's HUD calls Parts with its HUDPlayer and HUD root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Loader;

/// <summary>
/// The level HUD's parts besides the bars, prompts, missions, score and boss panel that LevelLayout lays out: the
/// power-up slot HUDPlayer creates per hero, the enemy HP bar and the timeline info text.
/// </summary>
public static class HudLayout
{
    /// <summary>
    /// GetComponent comes first because the object already has a RectTransform, so asking for
    /// RectTransform returns that one instead of adding a second.
    /// </summary>
    public static T Part<T>(string name, Transform parent) where T : Component
    {
        var part = new GameObject(name, typeof(RectTransform));
        part.transform.SetParent(parent, false);
        return part.GetComponent<T>() ?? part.AddComponent<T>();
    }

    public static void Parts(HUDPlayer players, Transform hud)
    {
        // The item is turned into a prefab so HUDPlayer copies it instead of using a scene object.
        var item = LevelLayout.Prefab(new GameObject("Item", typeof(RectTransform)));
        var slot = item.AddComponent<HUDItem>();
        Set(slot, "_bgImage", Part<Image>("Bg", item.transform));
        Set(slot, "_fillImage", Part<Image>("Icon", item.transform));
        Set(slot, "_slider", Part<Slider>("Time", item.transform));
        Set(players, "_playerItemPrefab", item);
        Set(players, "_playersItemBgSprites", new List<Sprite> { Sprite.Create(null, default, default), Sprite.Create(null, default, default) });
        Set(players, "_playersItemGroup", Part<RectTransform>("Items", hud));

        var enemy = Part<HUDEnemyHp>("EnemyHp", hud);
        Set(enemy, "_enemyHpInfoGroup", Part<RectTransform>("EnemyInfo", enemy.transform).gameObject);
        Set(enemy, "_lifeSlider", Part<Slider>("EnemyLife", enemy.transform));
        Set(enemy, "_enemyName", Part<Text>("EnemyName", enemy.transform));
        Set(enemy, "_enemyIcon", Part<Image>("EnemyIcon", enemy.transform));

        // The timeline writes the info string into this asset and TextStringRSC shows it on the
        // text, which starts inactive.
        var info = Asset<StringReactiveScriptable>();
        var text = Part<Text>("TimelineInfo", hud);
        text.gameObject.SetActive(false);
        Set(text.gameObject.AddComponent<TextStringRSC>(), "_reactiveScriptable", info);
        var timeline = Part<HUDGameTimeProgress>("Timeline", hud);
        Set(timeline, "_stringReactiveScriptable", info);
        Set(timeline, "_infoText", text);
    }
}
