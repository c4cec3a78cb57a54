using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for components updated in FixedUpdate. Every instance registers itself in one static
/// list sorted by Priority().
/// </summary>
public abstract class PhysicsHandler : MonoBehaviour 
{
    // ========================================================================
    #region Subsystem

    abstract public void FixedUpdateImpl();
    
    static List<PhysicsHandler> _physicsHandlers = new List<PhysicsHandler>();
    /// <summary>
    /// When set, every handler skips its FixedUpdate, including the lazy Init.
    /// </summary>
    static bool _emptyFixedUpdate = false;

    /// <summary>
    /// Зарегистрированные обработчики физики в порядке приоритета
    /// </summary>
    public static List<PhysicsHandler> PhysicsHandlers
    {
        get { return _physicsHandlers; }
    }

    public static bool EmptyFixedUpdate {
        get {
            return _emptyFixedUpdate;
        }
        set {
            _emptyFixedUpdate = value;
        }
    }

    #endregion
    
    // ========================================================================================
    #region Data

    /// <summary>
    /// Была вызвана фаза Start()
    /// </summary>
    public bool Started {
        get; private set;
    }
    /// <summary>
    /// Была вызвана фаза Init() - для обработчиков следует проверить статус в FixedUpdateImpl()
    /// </summary>
    public bool Inited {
        get; private set;
    }

    #endregion

    // ========================================================================================
    #region Handling mechanics

    /// <summary>
    /// Priority of calling in FUpdate loop (pre-update handlers must have negative priority)
    /// </summary>
    /// <returns>less priority makes sooner call</returns>
    protected virtual float Priority() { return 0f; }


    /// <summary>
    /// Обязательно вызывать из потомка
    /// </summary>
    public virtual void Awake() {
        Add();
    }

    void Add() {
        // insert according to priority
        float priority = Priority();
        // Scans from the end past null slots and higher priorities, so equal priorities keep their
        // registration order.
        int i = _physicsHandlers.Count - 1;
        while (i >= 0 && (_physicsHandlers[i] == null || priority < _physicsHandlers[i].Priority())) --i;
        _physicsHandlers.Insert(i+1, this);
    }

    /// <summary>
    /// Обязательно вызывать из потомка
    /// </summary>
    public virtual void Start() {
        Started = true;
        
    }

    /// <summary>
    /// Вызывается перед первым вызовом FixedUpdateImpl
    /// </summary>
    public virtual void Init() {
        // at this time derived object has been fully initialized and ready to place itself in physics loop
    }

    /// <summary>
    /// Обязательно вызывать из потомка
    /// </summary>
    public virtual void OnEnable()
    {
        if (!_physicsHandlers.Contains(this))
        {
            // Handlers nulled by OnDisable are added again here, but their old null slot stays in
            // the list, so the list keeps growing.
            Add();
        }
    }

    /// <summary>
    /// Обязательно вызывать из потомка
    /// </summary>
    public virtual void OnDisable()
    {
        // remove from FUpdate this mb
        int i = _physicsHandlers.IndexOf(this);
        if (i != -1)
            _physicsHandlers[i] = null; // don't remove from list to fix up traversing iterators
        // Resets Inited so that Init runs again on the next FixedUpdate after the handler is
        // re-enabled.
        Inited = false;
    }

    /// <summary>
    /// Обязательно вызывать из потомка
    /// </summary>
    public virtual void OnDestroy() {
        // remove from FUpdate this mb
        int i = _physicsHandlers.IndexOf(this);
        if (i != -1) 
            _physicsHandlers[i] = null;
    }


    /// <summary>
    /// Don't change name - it re traceable by Unity stack!
    /// </summary>
    public void FixedUpdate() {   
        if (_emptyFixedUpdate) return;

        // Init runs lazily right before the first FixedUpdateImpl, by which point Awake and Start
        // of derived objects have already run.
        if (!Inited) {
            Inited = true;
            Init();
        }
        FixedUpdateImpl();
    }

    #endregion
}
