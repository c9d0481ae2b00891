/*
 * Runs callbacks when an Animator's layers change state. Listen registers handlers for entering,
 * leaving or staying in a state on a layer. AddEvent registers callbacks that fire once at a time
 * offset inside a state. Update compares each layer's current state hash with the hash from the
 * previous frame to decide which handlers fire, then records the new hashes. One-off handlers and
 * all timed events are removed after firing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MecanimStates : MonoBehaviour {
    public bool debug = false;
    public Animator animator;
    
    /// <summary>
    /// A registration for Enter, Exit or Update of one state hash on one layer; persistent handlers
    /// stay registered after firing.
    /// </summary>
    public struct StateHandler
    {
        public int hash;
        public int layer;
        public Boolean persistent;
        public Action<Animator> callback;
        public MecanimStateEvent stateEvent;

        public StateHandler(int hash, int layer, Boolean persistent, MecanimStateEvent stateEvent, Action<Animator> callback)
        {
            this.hash = hash;
            this.layer = layer;
            this.persistent = persistent;
            this.callback = callback;
            this.stateEvent = stateEvent;
        }
    }

    /// <summary>
    /// Here time is seconds into the state, and lastTime starts at -1 so the first check is never
    /// blocked.
    /// </summary>
    [Serializable]
    public class StateEvent
    {
        public int hash;
        public int layer;
        public float time;
        public Action callback;
        public float lastTime;
        
        public StateEvent(int hash, int layer, float time, Action callback )
        {
            this.hash = hash;
            this.layer = layer;
            this.time = time;
            this.callback = callback;
            lastTime = -1f;
        }

    }

    List<StateHandler> stateHandlers;
    List<StateEvent> stateEvents;

    /// <summary>
    /// One entry per animator layer, holding the state hash seen on the previous frame.
    /// </summary>
    List<int> lastHash;

    void Reset()
    {
        animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        if(animator == null)
        {
            // if we don't have an animator assigned, we can't do our thing
            Debug.LogWarning(String.Format("The 'animator' field needs to be assigned in the inspector. Disabling MecanimStates. ({0})", name));
            enabled = false;
            return;
        }

        if(stateHandlers == null)
        {
            stateHandlers = new List<StateHandler>();
        }

        if(stateEvents == null)
        {
            stateEvents = new List<StateEvent>();
        }

        if(lastHash == null)
        {
            lastHash = new List<int>();
            // Sized only when first created; Listen pads it if the layer count later grows.
            while (lastHash.Count < animator.layerCount)
            {
                lastHash.Add(0);
            }
        }

        // Taking a snapshot here keeps Update from treating the state already playing at enable
        // time as newly entered.
        for(int i = 0; i < animator.layerCount; i++)
        {
            lastHash[i] = animator.GetCurrentAnimatorStateInfo(i).nameHash;
        }
    }

    /// <summary>
    /// Events fire once, and they may be added before the component is enabled.
    /// </summary>
    public void AddEvent(int stateHash, int layer, float time, Action callback)
    {
        if(stateEvents == null)
        {
            stateEvents = new List<StateEvent>();
        }

        stateEvents.Add(new StateEvent(stateHash, layer, time, callback));
    }

    public void Listen(int stateHash, int layer, Action<Animator> callback)
    {
        Listen(stateHash, layer, false, MecanimStateEvent.Enter, callback);
    }

    public void ListenPersistent(int stateHash, int layer, Action<Animator> callback)
    {
        Listen(stateHash, layer, true, MecanimStateEvent.Enter, callback);
    }

    public void Listen(int stateHash, int layer, Boolean persistent, MecanimStateEvent stateEvent, Action<Animator> callback)
    {
        if (stateHandlers == null)
        {
            stateHandlers = new List<StateHandler>();
        }

        // Pads with zeros so that any layer validated below can be looked up in Update.
        if (lastHash == null || lastHash.Count < animator.layerCount)
        {
            if (lastHash == null)
            {
                lastHash = new List<int>();
            }

            while (lastHash.Count < animator.layerCount)
            {
                lastHash.Add(0);
            }
        }

        if (layer < 0 || layer >= animator.layerCount)
        {
            Debug.LogWarning(String.Format(
                "Layer {0} out of range. [0,{1}] (base 0)",
                layer,
                animator.layerCount));
            return;
        }

        // Duplicates are judged only by hash, layer and delegate equality. So one callback cannot
        // be registered for both Enter and Exit of the same state, nor as both persistent and
        // one-off.
        if (stateHandlers.FindAll(s => s.hash == stateHash && s.layer == layer && s.callback == callback).Count != 0)
        {
            Debug.LogWarning(String.Format(
                "The callback {0} {1} {2} already exists, cancelling Listener addition. Are you trying to add multiple persistent listeners with the same parameters?",
                animator.GetLayerName(layer),
                stateHash,
                callback.Method.Name));
            return;
        }

        if (debug)
        {
            // A static method has no Target, so the anonymous label names the method's declaring
            // type instead.
            MonoBehaviour monoBehaviour = callback.Target as MonoBehaviour;
            String s = null;
            if (monoBehaviour != null)
            {
                s =
                    String.Format("{0} ({1}::{2})", monoBehaviour.name,
                                  callback.Target.GetType().ToString(),
                                  callback.Method.Name);
            }

            else
            {
                s = String.Format("Anonymous target ({0}::{1})",
                                  callback.Method.DeclaringType.ToString(),
                                  callback.Method.Name);
            }

            Debug.Log(String.Format(
                "Added {4} callback to layer '{0}:{1}' for hash '{2}' [Target: {3}]",
                layer,
                animator.GetLayerName(layer),
                stateHash,
                s,
                persistent ? "persistent" : "one off"
                ));
        }
        stateHandlers.Add(new StateHandler(stateHash, layer, persistent, stateEvent, callback));
    }

    /// <summary>
    /// The name goes through Animator.StringToHash and becomes a one-off Enter handler.
    /// </summary>
    public void Listen(String stateName, int layer, Action<Animator> callback)
    {
        Listen(Animator.StringToHash(stateName), layer, callback);
    }

    /// <summary>
    /// Checks the state of the current animator and calls handlers optionally
    /// </summary>
    void Update()
    {

        // Timed events are checked every frame against the state each layer is currently in.
        if (stateEvents != null && stateEvents.Count > 0)
        {
            for (int layer = 0; layer < animator.layerCount; layer++)
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layer);

                List<StateEvent> filteredStateEvents =
                    stateEvents.FindAll(l => l.hash == stateInfo.nameHash && l.layer == layer);
                for (int i = 0; i < filteredStateEvents.Count; i++)
                {
                    // Seconds into the state, including loops: a 2-second state at normalizedTime
                    // 1.5 gives 3. An event fires once evalTime passes both its time and the value
                    // seen last frame, and it is then removed.
                    float evalTime = (stateInfo.length * stateInfo.normalizedTime);
                    if (filteredStateEvents[i].lastTime < evalTime && filteredStateEvents[i].time < evalTime)
                    {
                        filteredStateEvents[i].callback();
                        stateEvents.Remove(filteredStateEvents[i]);
                    }
                    else
                    {
                        // StateEvent is a class, so this finds the same object and updates its
                        // lastTime in place.
                        stateEvents.Find(e => e == filteredStateEvents[i]).lastTime = evalTime;
                    }
                }
            }
        }
        if (stateHandlers != null && stateHandlers.Count > 0)
        {
            for (int layer = 0; layer < animator.layerCount; layer++)
            {
                // On the frame the hash changes, Enter handlers of the new state run before Exit
                // handlers of the old one.
                int hash = animator.GetCurrentAnimatorStateInfo(layer).nameHash;

                // event on change
                if (hash != lastHash[layer])
                {
                    // the new state (on Enter)
                    List<StateHandler> filteredHandlers =
                        stateHandlers.FindAll(l => l.hash == hash && l.layer == layer && l.stateEvent == MecanimStateEvent.Enter);
                    // The loop walks a FindAll copy, so handlers can be removed from stateHandlers
                    // while it runs; Remove matches the struct by its field values.
                    for (int i = 0; i < filteredHandlers.Count; i++)
                    {
                        filteredHandlers[i].callback(animator);
                        if (!filteredHandlers[i].persistent)
                        {
                            stateHandlers.Remove(filteredHandlers[i]);
                        }
                    }
                    // the old state (on Exit)
                    filteredHandlers = stateHandlers.FindAll(l => l.hash == lastHash[layer] && l.layer == layer && l.stateEvent == MecanimStateEvent.Exit);
                    for (int i = 0; i < filteredHandlers.Count; i++)
                    {
                        filteredHandlers[i].callback(animator);
                        if (!filteredHandlers[i].persistent)
                        {
                            stateHandlers.Remove(filteredHandlers[i]);
                        }
                    }
                }
                // event while in state
                else
                {
                    // Update handlers fire on every frame the state is unchanged, but not on the
                    // frame of the change itself.
                    List<StateHandler> filteredHandlers = stateHandlers.FindAll(l => l.hash == hash && l.layer == layer && l.stateEvent == MecanimStateEvent.Update);
                    for (int i = 0; i < filteredHandlers.Count; i++)
                    {
                        filteredHandlers[i].callback(animator);
                        if (!filteredHandlers[i].persistent)
                        {
                            stateHandlers.Remove(filteredHandlers[i]);
                        }
                    }
                }
            }
        }
        // Refreshed even when nothing is registered, so later listeners compare against the
        // current state rather than a stale one. A state change caused inside a callback is seen
        // on the next frame.
        for (int layer = 0; layer < animator.layerCount; layer++)
        {
            lastHash[layer] = animator.GetCurrentAnimatorStateInfo(layer).nameHash;
        }
    }

}
