using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

/// <summary>
/// The game's topic bus. Topics are strings (usually a TopicNames value's name). There are three
/// families: events (AddListener/Invoke, every listener runs), funcs and predicates
/// (AddFuncListener/InvokeFunc and AddFuncPredListener/InvokeFuncPred, one listener answers). In
/// every Func and FuncPred generic the result type comes first, then the parameter types.
/// A listener whose owner (the delegate's target, or the component a closure captured) has been
/// destroyed is dropped, so scenes that unload leave nothing behind.
/// It is a plain class whose instance exists from the start, so it can be used in any Awake.
/// </summary>
public class EventManager
{
    #region VARIABLES
    public static EventManager instance = new EventManager();

    readonly Dictionary<string, List<Delegate>> events = new Dictionary<string, List<Delegate>>();
    readonly Dictionary<string, List<Delegate>> funcs = new Dictionary<string, List<Delegate>>();
    readonly Dictionary<string, List<Delegate>> funcPreds = new Dictionary<string, List<Delegate>>();
    #endregion

    #region EVENTS
    /// <summary>
    /// Makes the topic. With _overwrite true the topic is made afresh and its listeners are removed.
    /// </summary>
    public void AddEvent<T1>(string _topic, bool _overwrite)
    {
        if (_overwrite || !events.ContainsKey(_topic))
            events[_topic] = new List<Delegate>();
    }

    public void AddListener(string _topic, UnityAction _listener)
    {
        Add(events, _topic, _listener);
    }

    public void AddListener<T1>(string _topic, UnityAction<T1> _listener)
    {
        Add(events, _topic, _listener);
    }

    public void AddListener<T1, T2>(string _topic, UnityAction<T1, T2> _listener)
    {
        Add(events, _topic, _listener);
    }

    public void AddListener<T1, T2, T3>(string _topic, UnityAction<T1, T2, T3> _listener)
    {
        Add(events, _topic, _listener);
    }

    /// <summary>
    /// Runs the topic's listeners in the order they were added. Listeners added or removed while it
    /// runs take part from the next Invoke on. A topic without listeners does nothing.
    /// </summary>
    public void Invoke(string _topic)
    {
        foreach (Delegate listener in Snapshot(events, _topic))
        {
            UnityAction action = listener as UnityAction;
            if (action != null && !IsDestroyed(listener))
                action();
        }
    }

    public void Invoke<T1>(string _topic, T1 _arg1)
    {
        foreach (Delegate listener in Snapshot(events, _topic))
        {
            UnityAction<T1> action = listener as UnityAction<T1>;
            if (action != null && !IsDestroyed(listener))
                action(_arg1);
        }
    }

    public void Invoke<T1, T2>(string _topic, T1 _arg1, T2 _arg2)
    {
        foreach (Delegate listener in Snapshot(events, _topic))
        {
            UnityAction<T1, T2> action = listener as UnityAction<T1, T2>;
            if (action != null && !IsDestroyed(listener))
                action(_arg1, _arg2);
        }
    }

    public void Invoke<T1, T2, T3>(string _topic, T1 _arg1, T2 _arg2, T3 _arg3)
    {
        foreach (Delegate listener in Snapshot(events, _topic))
        {
            UnityAction<T1, T2, T3> action = listener as UnityAction<T1, T2, T3>;
            if (action != null && !IsDestroyed(listener))
                action(_arg1, _arg2, _arg3);
        }
    }
    #endregion

    #region FUNCS
    public void AddFuncListener<TResult>(string _topic, Func<TResult> _listener)
    {
        Add(funcs, _topic, _listener);
    }

    public void AddFuncListener<TResult, T1>(string _topic, Func<T1, TResult> _listener)
    {
        Add(funcs, _topic, _listener);
    }

    /// <summary>
    /// The answer of the most recently added live listener, or default(TResult) when none listens.
    /// Only that listener runs.
    /// </summary>
    public TResult InvokeFunc<TResult>(string _topic)
    {
        Func<TResult> func = Answerer<Func<TResult>>(funcs, _topic);
        return func != null ? func() : default(TResult);
    }

    public TResult InvokeFunc<TResult, T1>(string _topic, T1 _arg1)
    {
        Func<T1, TResult> func = Answerer<Func<T1, TResult>>(funcs, _topic);
        return func != null ? func(_arg1) : default(TResult);
    }
    #endregion

    #region FUNC PREDICATES
    public void AddFuncPredListener<TResult>(string _topic, Func<TResult> _listener)
    {
        Add(funcPreds, _topic, _listener);
    }

    public void AddFuncPredListener<TResult, T1>(string _topic, Func<T1, TResult> _listener)
    {
        Add(funcPreds, _topic, _listener);
    }

    public void AddFuncPredListener<TResult, T1, T2>(string _topic, Func<T1, T2, TResult> _listener)
    {
        Add(funcPreds, _topic, _listener);
    }

    /// <summary>
    /// Same rule as InvokeFunc: the most recently added live listener answers, default(TResult)
    /// when none listens.
    /// </summary>
    public TResult InvokeFuncPred<TResult>(string _topic)
    {
        Func<TResult> func = Answerer<Func<TResult>>(funcPreds, _topic);
        return func != null ? func() : default(TResult);
    }

    public TResult InvokeFuncPred<TResult, T1>(string _topic, T1 _arg1)
    {
        Func<T1, TResult> func = Answerer<Func<T1, TResult>>(funcPreds, _topic);
        return func != null ? func(_arg1) : default(TResult);
    }

    public TResult InvokeFuncPred<TResult, T1, T2>(string _topic, T1 _arg1, T2 _arg2)
    {
        Func<T1, T2, TResult> func = Answerer<Func<T1, T2, TResult>>(funcPreds, _topic);
        return func != null ? func(_arg1, _arg2) : default(TResult);
    }
    #endregion

    #region LISTENER LISTS
    void Add(Dictionary<string, List<Delegate>> _family, string _topic, Delegate _listener)
    {
        if (_listener == null)
            return;
        List<Delegate> listeners;
        if (!_family.TryGetValue(_topic, out listeners))
        {
            listeners = new List<Delegate>();
            _family[_topic] = listeners;
        }
        listeners.RemoveAll(IsDestroyed);
        listeners.Add(_listener);
    }

    /// <summary>
    /// Drops the destroyed listeners of the topic and returns a copy of the rest.
    /// </summary>
    Delegate[] Snapshot(Dictionary<string, List<Delegate>> _family, string _topic)
    {
        List<Delegate> listeners;
        if (!_family.TryGetValue(_topic, out listeners))
            return Array.Empty<Delegate>();
        listeners.RemoveAll(IsDestroyed);
        return listeners.ToArray();
    }

    /// <summary>
    /// The most recently added live listener of the wanted delegate type, or null.
    /// </summary>
    TDelegate Answerer<TDelegate>(Dictionary<string, List<Delegate>> _family, string _topic) where TDelegate : class
    {
        Delegate[] listeners = Snapshot(_family, _topic);
        for (int i = listeners.Length - 1; i >= 0; i--)
        {
            TDelegate func = listeners[i] as TDelegate;
            if (func != null)
                return func;
        }
        return null;
    }

    /// <summary>
    /// True when the listener belongs to a UnityEngine.Object that has been destroyed: its target,
    /// or, for a lambda that captured locals, the component the closure captured as "this". A
    /// lambda that captured nothing, or only other values, is never dropped.
    /// </summary>
    static bool IsDestroyed(Delegate _listener)
    {
        object target = _listener.Target;
        UnityEngine.Object owner = target as UnityEngine.Object;
        if (owner is null && target != null)
            owner = ClosureOwner(target, 0);
        return !(owner is null) && owner == null;
    }

    /// <summary>
    /// The "this" a compiler-made closure captured (looked up through enclosing closures), or null.
    /// </summary>
    static UnityEngine.Object ClosureOwner(object _closure, int _depth)
    {
        if (_closure == null || _depth > 4)
            return null;
        Type type = _closure.GetType();
        if (!type.Name.Contains("<>"))
            return null;
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.Name == "<>4__this")
                return field.GetValue(_closure) as UnityEngine.Object;
            if (field.Name.StartsWith("<>8__"))
            {
                UnityEngine.Object owner = ClosureOwner(field.GetValue(_closure), _depth + 1);
                if (!(owner is null))
                    return owner;
            }
        }
        return null;
    }
    #endregion
}
