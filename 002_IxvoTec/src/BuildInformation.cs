/*
 * Stores a build version string in a ScriptableObject asset that Instance loads from Resources on
 * every access, so each read or write goes through that loaded asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuildInformation", menuName = "BuildInformation", order = 42)]
public class BuildInformation : ScriptableObject
{
    [SerializeField] private string _buildVersion;

    public static BuildInformation Instance => (BuildInformation) Resources.Load("BuildInformation", typeof(BuildInformation));
    public static string BuildInfo => Instance._buildVersion;

    public static void SetBuildInfo(string buildVersion)
    {
        Instance._buildVersion = buildVersion;
    }
}
