/*
 * Type-keyed publish/subscribe where each event type maps to a list of (target, handler) pairs,
 * each handler being an Action or an Action<T>. Trigger<T> looks up the static type T and calls
 * the handlers in registration order, passing the value only to Action<T> ones. The stored target
 * lets UnregisterListenerAll drop every handler registered for one object.
 */
using System;
using System.Collections.Generic;

public class EventSystem
{
  class EventData
  {
    public List<KeyValuePair<object, object>> Handlers;
  }

  readonly Dictionary<Type, EventData> _eventMap
    = new Dictionary<Type, EventData>();

  public EventSystem()
  {}

  /// <summary>
  /// Target is the delegate's instance, which is null for a static method.
  /// </summary>
  public void RegisterListener<T>(Action eventHandler)
  {
    RegisterListener(typeof (T), eventHandler.Target, eventHandler);
  }

  public void RegisterListener<T>(object target, Action eventHandler)
  {
    RegisterListener(typeof (T), target, eventHandler);
  }

  public void RegisterListener<T>(Action<T> eventHandler)
  {
    RegisterListener(typeof (T), eventHandler.Target, eventHandler);
  }

  public void RegisterListener<T>(object target, Action<T> eventHandler)
  {
    RegisterListener(typeof (T), target, eventHandler);
  }

  void RegisterListener(Type type, object target, object eventHandler)
  {
    EventData eventData;
    if (!_eventMap.TryGetValue(type, out eventData))
    {
      eventData = new EventData()
      {
        Handlers = new List<KeyValuePair<object, object>>(),
      };
      _eventMap.Add(type, eventData);
    }
    // Duplicates are not checked, so a handler registered twice is called twice.
    eventData.Handlers.Add(new KeyValuePair<object, object>(target, eventHandler));
  }

  public void UnregisterListener<T>(Action<T> eventHandler)
  {
    var type = typeof (T);
    EventData eventData;
    if (!_eventMap.TryGetValue(type, out eventData))
      throw new InvalidOperationException("No listener: " + eventHandler);

    // Delegate equality compares method and target, and all matching copies are removed.
    // Parameterless Action handlers never match here. An exception is thrown if the type is
    // unknown or nothing was removed.
    if (eventData.Handlers.RemoveAll(x => x.Value as Action<T> == eventHandler) == 0)
      throw new InvalidOperationException("No listener: " + eventHandler);
  }

  public void UnregisterListenerAll(object target)
  {
    foreach (var e in _eventMap)
    {
      // Keys are compared by reference.
      e.Value.Handlers.RemoveAll(x => x.Key == target);
    }
  }

  public void Trigger<T>(T value)
  {
    // typeof(T) is the compile-time type, so a derived value triggered as its base type reaches
    // only listeners of the base type.
    var type = typeof (T);
    EventData eventData;
    if (!_eventMap.TryGetValue(type, out eventData))
      return;

    // Copying to an array lets handlers register or unregister during dispatch without breaking
    // the loop.
    foreach (var handler in eventData.Handlers.ToArray())
    {
      var action = handler.Value as Action;
      if (action != null)
      {
        action();
        continue;
      }
      var action2 = handler.Value as Action<T>;
      if (action2 != null)
      {
        action2(value);
        continue;
      }
    }
  }
}
