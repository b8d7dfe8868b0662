/*
 * Pairs a lookup key with the path of a level.
 */
using System;
using UnityEngine;
using IxvoTec;
using UnityEngine.SceneManagement;

[Serializable]
public class LevelEntry
{
    public string Key;
    public string LevelPath;
}
