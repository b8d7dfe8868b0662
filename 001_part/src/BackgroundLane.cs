using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IxvoTec;

/// <summary>
/// Objeto responsable de instanciar los objetos desde una position dada
/// </summary>
public class BackgroundLane : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Fuente de objetos. Si está asignada se usa en lugar de los objetos posibles
    /// </summary>
    [SerializeField]
    protected SpawnSource _objectsSpawn = null;
    /// <summary>
    /// Indica si se puede tener un mismo objeto aparecer más de una vez
    /// </summary>
    [SerializeField]
    protected bool _canSortRepeatObject = false;
    /// <summary>
    /// Indica si el carril spawneara cuando se habilite
    /// </summary>
    [SerializeField]
    protected bool _spawnFirstOnEnable = false;
    /// <summary>
    /// Objetos posibles a instanciar
    /// </summary>
    [SerializeField]
    protected List<BackgroundObject> _possibleObjects = new List<BackgroundObject>();
    /// <summary>
    /// Indica el indice del último objeto sorteado. Sirve en caso de condición 'No repetir'
    /// </summary>
    private int _lastSortIndex = -1;
    /// <summary>
    /// Vector dos que contiene los límites laterales en cámara
    /// </summary>
    protected Vector2 LimitsX = new Vector2();
    /// <summary>
    /// Indica por cuanto tiempo es que aproximadamente aparecerá un objeto
    /// </summary>
    [SerializeField]
    protected RangeValue TimeToPutObject = new RangeValue();
    /// <summary>
    /// Limite de objetos en una linea
    /// </summary>
    [SerializeField]
    protected int _maxObjects = 2;
    /// <summary>
    /// Velocidad de la linea
    /// </summary>
    public Vector2 LaneSpeed = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Lista de objetos actuales
    /// </summary>
    protected List<BackgroundObject> _currentObjects = new List<BackgroundObject>();
    /// <summary>
    /// Lista de modificaciones que hacen los responsables de disparar eventos al objeto creado.
    /// Son estas acciones de modificación las que se ejecutaran sobre cada nuevo BGObject.
    /// </summary>
    protected List<System.Action<BackgroundObject>> _currentModifications = new List<System.Action<BackgroundObject>>();

    /// <summary>
    /// Posibles posiciones en donde puede aparecer el objeto. 
    /// 'Right' = Derecha. 
    /// 'Left' = Izquierda.
    /// </summary>
    public enum LaneSpawnPosition
    {
        Right, Left
    }

    /// <summary>
    /// Posición del spawn. Punto donde aparecen los BGObjects
    /// </summary>
    public LaneSpawnPosition SpawnPosition = LaneSpawnPosition.Right;
    /// <summary>
    /// Vector que modifica la escala de los objetos spawneados
    /// </summary>
    public Vector3 SpawnObjectsModifyScale = new Vector3(1f, 1f, 1f);
    #endregion

    #region UnityCalls
    /// <summary>
    /// Camera limits are read on every enable, so a lane re-enabled after the camera moved spawns
    /// at the new edges. Coroutines are stopped first so a pending DisableLaneRoutine or an older
    /// spawn loop cannot keep running next to the new one.
    /// </summary>
    protected void OnEnable()
    {
        var limits = CameraTool.GetCameraLimitsInWorld();

        LimitsX = new Vector2(limits[0].x, limits[1].x);
        StopAllCoroutines();
        if (_spawnFirstOnEnable)
            SpawnObject();
        // Started by name, so StopAllCoroutines and the name must stay in sync with the method
        // BackgroundRoutine.
        StartCoroutine("BackgroundRoutine");
    }

    #endregion
    /// <summary>
    /// Deshabilita el carril de objetos
    /// </summary>
    public void DisableLane()
    {
        // Stops the spawn loop so no new objects arrive, then waits for the current ones to leave
        // before deactivating.
        StopAllCoroutines();
        StartCoroutine(DisableLaneRoutine());
    }

    /// <summary>
    /// Rutina que se dedica a desabilitar el carril
    /// </summary>
    private System.Collections.IEnumerator DisableLaneRoutine()
    {
        // Objects leave the list through their OnDestroy callback; if one never becomes visible,
        // the count never reaches zero and the lane stays active.
        yield return new WaitWhile(() => _currentObjects.Count > 0);
        gameObject.SetActive(false);
    }

    #region Modifiers

    /// <summary>
    /// Cambia la velocidad en X del carril
    /// </summary>
    public void SetXSpeed(float laneXSpeed)
    {
        LaneSpeed = LaneSpeed.WithX(laneXSpeed);
    }

    /// <summary>
    /// Cambia la velocidad en Y del carril
    /// </summary>
    public void SetYSpeed(float laneYSpeed)
    {
        LaneSpeed = LaneSpeed.WithY(laneYSpeed);
    }

    /// <summary>
    /// Rutina que spawnea objetos continuamente.
    /// </summary>
    public System.Collections.IEnumerator BackgroundRoutine()
    {
        // The wait comes before the spawn, so the first object appears one random interval after
        // enable unless _spawnFirstOnEnable is set.
        while (isActiveAndEnabled)
        {
            yield return new WaitForSeconds(TimeToPutObject.GetRandomValue());
            SpawnObject();
        }
    }

    private void SpawnObject()
    {
        // When the lane is at _maxObjects the spawn is skipped, not queued; the next try comes
        // after another random interval.
        if (_currentObjects.Count < _maxObjects)
        {
            // A SpawnSource takes precedence over _possibleObjects, and its result skips the
            // no-repeat bookkeeping.
            if (_objectsSpawn != null)
            {
                BackgroundObject obj = _objectsSpawn.Spawn().GetComponent<BackgroundObject>();
                SetupObjectLane(obj);
                return;
            }
            // Random.Range with ints excludes the upper bound, so index is in [0, Count-1]; with
            // an empty list it returns 0, which the check below rejects.
            int index = UnityEngine.Random.Range(0, _possibleObjects.Count);
            if (!_canSortRepeatObject)
            {
                // With no repeats allowed, a repeated pick moves to the next index and wraps. For
                // example, with 3 objects and last index 2, a draw of 2 becomes 0. With a single
                // object it always repeats.
                if (index == _lastSortIndex && _possibleObjects.Count > 1)
                    index = index + 1 < _possibleObjects.Count ? index + 1 : 0;
                _lastSortIndex = index;
            }
            if (index > _possibleObjects.Count || _possibleObjects.Count == 0)
                return;
            BackgroundObject possibleObject = _possibleObjects[index];
            if (possibleObject == null)
                return;
            // The position given here is set again in SetupObjectLane; both take the side from
            // SpawnPosition.
            BackgroundObject thisObject = Create.Object(reference: possibleObject,
                                                                             position: SpawnPosition == LaneSpawnPosition.Right ? GetRightPivotPosition() : GetLefttPivotPosition(),
                                                                             rotation: transform.rotation,
                                                                             parent: null);
            SetupObjectLane(thisObject);
        }
    }

    /// <summary>
    /// Setea al objeto que aparece
    /// </summary>
    private void SetupObjectLane(BackgroundObject bgObjectInstance)
    {
        // Position and rotation are reset here so objects from a SpawnSource start at the lane
        // edge as well.
        bgObjectInstance.transform.position = SpawnPosition == LaneSpawnPosition.Right ? GetRightPivotPosition() :
                                                                                                                      GetLefttPivotPosition();
        bgObjectInstance.transform.rotation = transform.rotation;

        //Modifico la escala
        var trans = bgObjectInstance.transform.localScale;
        // Only a non-positive factor is applied, so a factor of -1 mirrors that axis. Positive
        // factors, including values like 2, leave the scale unchanged.
        trans = SpawnObjectsModifyScale.x > 0 ? trans : trans.WithX(trans.x * SpawnObjectsModifyScale.x);
        trans = SpawnObjectsModifyScale.y > 0 ? trans : trans.WithY(trans.y * SpawnObjectsModifyScale.y);
        trans = SpawnObjectsModifyScale.z > 0 ? trans : trans.WithZ(trans.z * SpawnObjectsModifyScale.z);
        bgObjectInstance.transform.localScale = trans;

        //Me registro a saber cuando me destruyo
        bgObjectInstance.OnDestroy.Register(o =>
        {
            // Removing the object here keeps _maxObjects counting only live objects and lets
            // DisableLaneRoutine finish.
            _currentObjects.Remove(o);
            if (o.DisableLane)
                gameObject.SetActive(false);
        });

        //Lo envio a su parent y lo registro en la referencia de los creados.
        bgObjectInstance.transform.SetParent(transform);
        // SetParent runs before RegisterOnLane, which offsets the world position with the X and Y
        // variation.
        _currentObjects.Add(bgObjectInstance);

        //Lo registro para que reciba las actualizaciones que hacen
        //los objetos que tenia referenciados
        bgObjectInstance.RegisterOnLane(this);

        // Queued Enter* modifications run on every new object in the order they were added, until
        // ResetCreateEvents clears them.
        foreach (var command in _currentModifications)
            command(bgObjectInstance);
    }

    private Vector3 GetRightPivotPosition()
    {
        Vector3 pivotPoint = transform.position;
        pivotPoint.x = LimitsX[1];
        return pivotPoint;
    }
    private Vector3 GetLefttPivotPosition()
    {
        Vector3 pivotPoint = transform.position;
        pivotPoint.x = LimitsX[0];
        return pivotPoint;
    }

    /// <summary>
    /// Envía al trigger indicado a todos los objetos actuales
    /// </summary>
    public void SetCurrentObjectsTrigger(string parameterValue)
    {
        SetTriggerOnList(_currentObjects, parameterValue);
    }
    /// <summary>
    /// Setea un trigger en el listado
    /// </summary>
    private void SetTriggerOnList(List<BackgroundObject> list, string triggerName)
    {
        // The list is iterated as a copy, so an object whose animation destroys it and removes it
        // from _currentObjects does not break the loop.
        list = list.ToList();
        foreach (var bgObject in list)
        {
            if (bgObject == null) continue;
            bgObject.SetTrigger(triggerName);
        }
    }
    /// <summary>
    /// Envía el parametro bool at parameterName indicado a todos los objetos actuales
    /// </summary>
    /// <param name="parameterName"></param>
    public void SetCurrentObjectsBool(string parameterName, bool paramaterBoolValue)
    {
        SetBoolOnList(_currentObjects, parameterName, paramaterBoolValue);
    }
    /// <summary>
    /// Setea un parameterName bool en el listado
    /// </summary>
    private void SetBoolOnList(List<BackgroundObject> list, string parameterName, bool paramaterBoolValue)
    {
        list = list.ToList();
        foreach (var bgObject in list)
        {
            if (bgObject == null) continue;
            bgObject.SetBool(parameterName, paramaterBoolValue);
        }
    }
    /// <summary>
    /// Envía el parametro float at parameterName indicado a todos los objetos actuales
    /// </summary>
    public void SetCurrentObjectsFloat(string parameterName, float paramaterFloatValue)
    {
        SetFloatOnList(_currentObjects, parameterName, paramaterFloatValue);
    }
    /// <summary>
    /// Setea un parameterName float en el listado
    /// </summary>
    private void SetFloatOnList(List<BackgroundObject> list, string parameterName, float paramaterFloatValue)
    {
        list = list.ToList();
        foreach (var bgObject in list)
        {
            if (bgObject == null) continue;
            bgObject.SetFloat(parameterName, paramaterFloatValue);
        }
    }
    /// <summary>
    /// Envía el parametro int at parameterName indicado a todos los objetos actuales
    /// </summary>
    public void SetCurrentObjectsInt(string parameterName, int parameterIntValue)
    {
        SetIntOnList(_currentObjects, parameterName, parameterIntValue);
    }
    /// <summary>
    /// Setea un parameterName int en el listado
    /// </summary>
    private void SetIntOnList(List<BackgroundObject> list, string parameterName, int parameterIntValue)
    {
        list = list.ToList();
        foreach (var bgObject in list)
        {
            if (bgObject == null) continue;
            bgObject.SetInt(parameterName, parameterIntValue);
        }
    }
    /// <summary>
    /// Envía el trigger parameterName indicado a todos los objetos siguientes que aparecerán en el carril
    /// </summary>
    /// <param name="parameterName"></param>
    public void SetEnterObjectsTrigger(string parameterName)
    {
        // Every call adds another delegate and nothing removes duplicates, so repeated calls send
        // the same parameter several times per new object.
        _currentModifications.Add(delegate (BackgroundObject bgObjec)
        {
            bgObjec.SetTrigger(parameterName);
        });
    }
    /// <summary>
    /// Envía el parametro bool at parameterName indicado a todos los objetos siguientes que aparecerán en el carril
    /// </summary>
    /// <param name="parameterName"></param>
    public void SetEnterObjectsBool(string parameterName, bool paramaterBoolValue)
    {
        _currentModifications.Add(delegate (BackgroundObject bgObjec)
        {
            bgObjec.SetBool(parameterName, paramaterBoolValue);
        });
    }
    /// <summary>
    /// Envía el parametro float at parameterName indicado a todos los objetos siguientes que aparecerán en el carril
    /// </summary>
    public void SetEnterObjectsFloat(string parameterName, float paramaterFloatValue)
    {
        _currentModifications.Add(delegate (BackgroundObject bgObjec)
        {
            bgObjec.SetFloat(parameterName, paramaterFloatValue);
        });
    }
    /// <summary>
    /// Envía el parametro int at parameterName indicado a todos los objetos siguientes que aparecerán en el carril
    /// </summary>
    public void SetEnterObjectsInt(string parameterName, int parameterIntValue)
    {
        _currentModifications.Add(delegate (BackgroundObject bgObjec)
        {
            bgObjec.SetInt(parameterName, parameterIntValue);
        });
    }
    /// <summary>
    /// Limpia las modificaciones que harán los creados después
    /// </summary>
    public void ResetCreateEvents()
    {
        _currentModifications.Clear();
    }
    /// <summary>
    /// Método encargado de llamar a todos los objetos activos y ejecutar su logica fisica customizada
    /// </summary>
    private void FixedUpdate()
    {
        // The loop runs backwards because CustomFixedUpdate can destroy an object, which removes
        // it from _currentObjects during the loop.
        for (int i = _currentObjects.Count() - 1; i >= 0; i--)
        {
            BackgroundObject obj = _currentObjects[i];
            if (obj == null)
                continue;
            obj.CustomFixedUpdate();
        }
    }
    #endregion
}
