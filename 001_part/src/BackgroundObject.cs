using UnityEngine;
using IxvoTec;

/// <summary>
/// Clase base de los objetos de fondo. 
/// Son instanciados desde los objetos 'BackgroundLane', que los ubica en posición de aparición y los configura con su velocidad acorde a los que estén en su mismo carril.
/// Son destruidos cuando salen de cámara tras haber aparecido en ella.
/// </summary>
public class BackgroundObject : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Representación generica del evento que informa que necesita ser destruido
    /// </summary>
    protected EventSlot<BackgroundObject> _onDestroy = new EventSlot<BackgroundObject>();
    /// <summary>
    /// Representación genérica de los animadors asociados al objeto
    /// </summary>
    protected Animator _animator = null;
    /// <summary>
    /// Carril en el que se encuentra
    /// </summary>
    protected BackgroundLane _currentLane = null;
    /// <summary>
    /// Objeto intial del mundo si lo provocó
    /// </summary>
    public WorldObject _worldObject = null;
    /// <summary>
    /// velocidad del objeto
    /// </summary>
    [SerializeField]
    protected Vector2 _speed = Vector2.zero;
    /// <summary>
    /// Indica cuán lejos del punto de spawn se ubicará el objeto en el eje Y
    /// </summary>
    [SerializeField]
    protected RangeValue _YVariation = new RangeValue();
    /// <summary>
    /// Indica cuán lejos del punto de spawn se ubicará el objeto en el eje X 
    /// </summary>
    [SerializeField]
    protected RangeValue _XVariation = new RangeValue();
    /// <summary>
    /// Referencia para posicionarme en pantalla (Viene de muchos bichos, cero efíciente pero bueno)
    /// </summary>
    [SerializeField]
    protected SpriteRenderer _render = null;
    /// <summary>
    /// Indica si el carril se debe desactivar cuando este objeto sea destruido
    /// </summary>
    public bool DisableLane = false;
    /// <summary>
    /// Indica si tras haber aparecido en la cámara puede destruirse cuando no esté viéndose
    /// </summary>
    protected bool _canDestroy = false;

    /// <summary>
    /// Identificador de 'Destrucción'
    /// </summary>
    public IEventRegister<BackgroundObject> OnDestroy { get => _onDestroy; }
    #endregion

    #region Unity calls
    /// <summary>
    /// Awake
    /// </summary>
    protected void Awake()
    {
        //Ajusto los valores de velocidad según el Deltatime basico
        _speed *= Time.fixedDeltaTime;
        // The renderer is looked up on this object first, then on its children; with none found
        // the object moves but is never destroyed by visibility.
        if (_render == null)
        {
            //Lo obtengo por componente
            _render = GetComponent<SpriteRenderer>();
            //Sino lo agarro por hijos
            if (_render == null)
                _render = GetComponentInChildren<SpriteRenderer>();
        }
        // A missing Animator makes the Set* methods below do nothing.
        _animator = GetComponent<Animator>();
        _canDestroy = false;
    }
    #endregion

    #region CustomPhysics
    /// <summary>
    /// Inicializa el elemento indicando su Carril en su vienen
    /// </summary>
    public void RegisterOnLane(BackgroundLane backgroundLane)
    {
        // The lane speed is added on top of the object's own speed; calling this twice adds it
        // twice.
        _currentLane = backgroundLane;
        //Le indico que me sume la velocidad del carril
        _speed += _currentLane.LaneSpeed * Time.fixedDeltaTime;

        //Aplico alguna variación en el spawn
        Vector3 aux = transform.position;
        // The Y offset is truncated to one decimal. For example, 1.37 becomes 1.3 and -1.37
        // becomes -1.3.
        aux.y += ((int)(_YVariation.GetRandomValue() * 10) / 10f);
        aux.x += _XVariation.GetRandomValue();
        transform.position = aux;
    }
    /// <summary>
    /// Método responsable de estar corriendo la física de los objetos
    /// </summary>
    public void CustomFixedUpdate()
    {
        //Los muevo en dirección a la velocidad
        Vector3 aux = transform.position;
        // _speed is already scaled by fixedDeltaTime, so this is a per-physics-step displacement
        // in world units.
        aux += new Vector3(_speed.x, _speed.y, 0);
        transform.position = aux;

        if (_render == null)
            return;

        //Si estoy fuera de cámara
        if (!CameraTool.IsOnScreen(_render) && _canDestroy)
        {
            //"Me destruyo"
            _onDestroy.Trigger(this);
            // The destroy event fires before destruction and the flag is cleared, so the event
            // fires only once even if destruction is deferred.
            _canDestroy = false;
            //Si tenia un objeto referencia lo destruyo. 
            if (_worldObject != null)
                _worldObject.DestroyThis();
            else
                Destroy(gameObject);
        }
        //Espero a entrar en pantalla para activarme
        else if (!_canDestroy && CameraTool.IsOnScreen(_render))
            _canDestroy = true;
    }
    #endregion
    #region Modifiers
    // Metodos demaciado especificos pero no encontré la forma de que fueran demazaidos genericos
    /// <summary>
    /// Envía el parametro al animator
    /// </summary>
    /// <param name="triggerName"></param>
    public void SetTrigger(string triggerName)
    {
        if (_animator == null)
            return;
        _animator.SetTrigger(triggerName);
    }
    /// <summary>
    /// Envía el parametro al animator
    /// </summary>
    public void SetBool(string parameterName, bool paramaterBoolValue)
    {
        if (_animator == null)
            return;
        _animator.SetBool(parameterName, paramaterBoolValue);
    }
    /// <summary>
    /// Envía el parametro al animator
    /// </summary>
    public void SetFloat(string parameterName, float paramaterFloatValue)
    {
        if (_animator == null)
            return;
        _animator.SetFloat(parameterName, paramaterFloatValue);
    }
    /// <summary>
    /// Envía el parametro al animator
    /// </summary>
    public void SetInt(string parameterName, int parameterIntValue)
    {
        if (_animator == null)
            return;
        _animator.SetInteger(parameterName, parameterIntValue);
    }
    #endregion
}
