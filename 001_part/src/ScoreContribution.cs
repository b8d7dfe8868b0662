using UnityEngine;

[CreateAssetMenu(fileName ="ScoreContribution", menuName ="Score/Contribution")]
public class ScoreContribution : CustomScriptableObject
{
    public int ContributionValue;
    public string FromId;
    public Vector3? Position;
    public GlobalEvent Event;

    //Quando é instanciado um ScoreContribution e logo em seguida adicionado o score, instâncias do mesmo score ficam no estado custom.
    //Desta forma, é resetado para ficar possível reutilizar o mesmo consforme a mesma instância do ScriptableObject
    public void ResetCustomValues()
    {
        // Instances are reused as assets, so per-call position and source must be cleared or they
        // leak into the next contribution.
        Position = null;
        FromId = null;
    }    
}
